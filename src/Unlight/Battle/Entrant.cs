/*
 * Keeps one battle participant's client-side state and turns incoming battle results into
 * notifications. The state is its card lists (supply, hand, drop, trash, got, every card it owns
 * and piled cards per place), its HP and its point counters. Most public methods only raise one
 * event with their arguments. Some first change a card list, so handlers already see the updated
 * list: DropCardSucsess, BuryFromHandCards, ThrowCardsFromHand, AddNextBackCardFromHand,
 * DrawNextBackCard, ThrowCardsFromDeck, AddDirectHandCard, ClearHand, DrawSupplyCardSet and
 * DrawCardSet. When the entrant is the user, changes to the owned-card and trash counts are also
 * copied into BattleController.Instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Unlight.Models
{
	/// <summary>
	/// このサーバに参加している戦闘参加者
	/// </summary>
	public class Entrant : BaseModel
	{
		/// <summary>
		/// 戦闘参加者の名前
		/// </summary>
		private string name;

		/// <summary>
		/// ID
		/// </summary>
		private int id;

		/// <summary>
		/// 順位（この配列で並べ替え）
		/// </summary>
		private int rank;
		/// <summary>
		/// 生きてるか
		/// </summary>
		public bool IsAlive
		{
			// The constructor sets this to true and Dead sets it to false; no other code shown
			// writes it.
			get;
			private set;
		}

		/// <summary>
		/// 現在のHP
		/// </summary>
		private int hp;

		/// <summary>
		/// 現在の最大HP
		/// </summary>
		private int maxHP;

		/// <summary>
		/// 欠片ポイント
		/// </summary>
		private int sherdPoint;

		/// <summary>
		/// バトルポイント
		/// </summary>
		private int battlePoint;

		/// <summary>
		/// アクションポイント
		/// </summary>
		private int actionPoint;

		/// <summary>
		/// ジェムポイント
		/// </summary>
		private int gemPoint;

		/// <summary>
		/// 参加順番
		/// </summary>
		private int serverIndex;

		/// <summary>
		/// ユーザであるか
		/// </summary>
		private bool user;

		/// <summary>
		/// サプライデッキ
		/// </summary>
		private BaseDeck supplyDeck;
		/// <summary>
		/// 手札デッキ
		/// </summary>
		private BaseDeck handDeck;

		/// <summary>
		/// サプライデッキにあるカードのリスト
		/// </summary>
		private List<Card> supplyList = new List<Card>();

		/// <summary>
		/// 手札にあるカードのリスト
		/// </summary>
		private List<Card> handList = new List<Card>();

		/// <summary>
		/// ディスカードにあるカードのリスト
		/// </summary>
		private List<Card> dropList = new List<Card>();

		/// <summary>
		/// トラッシュにあるカードのリスト
		/// </summary>
		private List<Card> trashList = new List<Card>();

		/// <summary>
		/// 自疎にあるカードのリスト
		/// </summary>
		private List<Card> gotList = new List<Card>();


		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateHpEvent;

		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateMaxHpEvent;

		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateSherdPointEvent;

		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateBattlePointEvent;

		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateActionPointEvent;

		/// <summary>
		/// 所有更新時の通知
		/// </summary>
		public event EventHandler UpdateGemPointEvent;

		/// <summary>
		/// 自分の次のターン回ってくるときに通知
		/// </summary>
		public event EventHandler TurnEndEvent;

		/// <summary>
		/// 手札のカードに有効無効を設定する時に通知（idにNullを指定すると全てenableになる）
		/// </summary>
		public event EventHandler<CardSetEventArgs> UpdateHandEnablementEvent;

		/// <summary>
		/// このカードの&nbsp;enablement&nbsp;を更新する時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> UpdateCanGetTableEvent;

		/// <summary>
		/// このカードの&nbsp;enablement&nbsp;を更新する時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> UpdateCanGetSupplyEvent;

		/// <summary>
		/// サプライにあるカードを補充する時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> DrawSupplyCardSetEvent;

		/// <summary>
		/// 自分の手札にカードを引く時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> DrawCardSetEvent;

		/// <summary>
		/// 山札からCardSetを埋葬する時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> BuryFromDeckCardsEvent;

		/// <summary>
		/// 手札からCardSetを捨てる時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> ThrowCardsFromHandEvent;

		/// <summary>
		/// Raised by DrawNextBackCard after the ids have been appended to the hand list; the
		/// event's index set is empty.
		/// </summary>
		public event EventHandler<CardSetEventArgs> DrawNextBackCardEvent;

		/// <summary>
		/// ドロップしたカードの可否を通知
		/// </summary>
		public event EventHandler<CardEventArgs> DropCardFailureEvent;

		/// <summary>
		/// ドロップしたカードの反下が成功したときに通知
		/// </summary>
		public event EventHandler<DropCardSucsessArgs> DropCardSucsessEvent;

		/// <summary>
		/// カード獲得の通知
		/// </summary>
		public event EventHandler<GotCardEventArgs> GotCardEvent;

		/// <summary>
		/// ダメージ設定の時に通知
		/// </summary>
		public event EventHandler<EntrantDamageArgs> DamageEvent;

		/// <summary>
		/// サプライデッキにあるカードの値段が変動したら通知
		/// </summary>
		public event EventHandler<SupplyUpdateCardPriceArgs> UpdateSupplyCardPriceEvent;

		/// <summary>
		/// Raised by ThrowCardsFromDeck after the ids have been appended to the trash list, with an
		/// empty index set.
		/// </summary>
		public event EventHandler<CardSetEventArgs> ThrowCardsFromDeckEvent;

		/// <summary>
		/// 直接自分の手札にカードを加える時に通知
		/// </summary>
		public event EventHandler<CardSetEventArgs> AddDirectHandCardEvent;

		/// <summary>
		/// 消滅設定の時に通知
		/// </summary>
		public event EventHandler<VanishCardEventArgs> VanishCardEvent;

		/// <summary>
		/// DefeatMonster raises this one when bSelf is true and DefeatMonsterFromOtherEvent
		/// otherwise; handlers must subscribe to both to see every defeat.
		/// </summary>
		public event EventHandler<CardEventArgs> DefeatMonsterEvent;

		public event EventHandler<CardEventArgs> DefeatMonsterFromOtherEvent;

		public event EventHandler<CardEventArgs> FailedDefeatMonsterEvent;

		public event EventHandler<CardEventArgs> GotArtifactEvent;

		/// <summary>
		/// The only self/other variant whose arguments also carry the other entrant's index (eIdx
		/// from GotArtifact).
		/// </summary>
		public event EventHandler<OtherCardEventArgs> GotArtifactFromOtherEvent;

		public event EventHandler<CardEventArgs> FailedGotArtifactEvent;

		public event EventHandler<CardEventArgs> GotActionEvent;

		public event EventHandler<CardEventArgs> FailedGotActionEvent;

		public event EventHandler<SelectCardEventArgs> StartTmpSelectFromHandEvent;

		public event EventHandler<CardEventArgs> SelectTmpCardSuccessEvent;

		public event EventHandler<CardEventArgs> SelectTmpCardFailureEvent;

		public event EventHandler<CardEventArgs> ClearTmpCardSuccessEvent;

		public event EventHandler<CardEventArgs> ClearTmpCardFailureEvent;

		public event EventHandler FinishTmpActionEvent;

		/// <summary>
		/// The four choice events below always carry 0 as the id, so handlers must rely on the
		/// index alone.
		/// </summary>
		public event EventHandler<CardEventArgs> SelectTmpChoiceSuccessEvent;

		public event EventHandler<CardEventArgs> SelectTmpChoiceFailureEvent;

		public event EventHandler<CardEventArgs> ClearTmpChoiceSuccessEvent;

		public event EventHandler<CardEventArgs> ClearTmpChoiceFailureEvent;

		public event EventHandler<CardSetEventArgs> BuryFromHandCardsEvent;

		public event EventHandler<ClearHandArgs> ClearHandEvent;

		public event EventHandler<CardEventArgs> GotCardToDeckEvent;

		public event EventHandler<CardEventArgs> IncCardEvent;

		public event EventHandler<PowerOnEventArgs> PowerOnEvent;

		public event EventHandler<CardEventArgs> PowerOffEvent;

		public event EventHandler<SelectCardEventArgs> StartThrowFromDeckEvent;

		/// <summary>
		/// Raised by both StartBuryFromHand and StartThrowFromHand, so handlers cannot tell those
		/// two calls apart from the event.
		/// </summary>
		public event EventHandler<SelectCardEventArgs> StartBuryFromHandEvent;

		public event EventHandler<SelectCardEventArgs> StartAddChosenDiceEvent;

		public event EventHandler<SelectCardEventArgs> StartSelectDiceEvent;

		public event EventHandler<CardEventArgs> SelectTmpDiceSuccessEvent;

		public event EventHandler<CardEventArgs> SelectTmpDiceFailureEvent;

		public event EventHandler<CardEventArgs> ClearTmpDiceSuccessEvent;

		public event EventHandler<CardEventArgs> ClearTmpDiceFailureEvent;

		public event EventHandler FinishTmpDiceActionEvent;
	
		/// <summary>
		/// Raised by Dead after IsAlive has already become false.
		/// </summary>
		public event EventHandler DeadEvent;
		
		public event EventHandler UpdateCardViewEvent;

		public event EventHandler<CardEventArgs> AddNextBackCardEvent;

		public event EventHandler<CardEventArgs> AddNextBackCardFromHandEvent;

		public event EventHandler FinalizeTmpSelectEvent;

		/// <param name="id_">ID</param>
		/// <param name="name_">名称</param>
		/// <param name="hp_">現在のHP</param>
		/// <param name="mhp_">現在のMaxHP</param>
		/// <param name="si_">接続順番</param>
		/// <param name="u_">ユーザであるか</param>
		/// <param name="supply_">サプライ</param>
		/// <param name="supplyNum_">サプライデッキ枚数</param>
		/// <param name="hand_">手札</param>
		/// <param name="deckNum_">手札デッキ枚数</param>
		/// <param name="allCard_">デッキ</param>
		public Entrant(int id_, string name_, int hp_, int mhp_, int si_, bool u_, int[] supply_, int supplyNum_, int[] hand_, int deckNum_, int[] allCard_)
		{
			// Field initializers, including allCardList further down, run before this body, so
			// every list exists here even though allCardList is declared at the end of the class.
			id = id_;
			name = name_;
			hp = hp_;
			maxHP = mhp_;
			sherdPoint = 0;
			serverIndex = si_;
			user = u_;
			// The null check is part of the loop condition, so a null array leaves the list empty
			// instead of throwing; the hand and all-card loops below work the same way.
			for (int i = 0; supply_ != null && i < supply_.Length; i++)
			{
				supplyList.Add(Card.ID(supply_[i]));
			}
            // supplyNum_ and deckNum_ go only into the BaseDeck objects; the card lists are filled
            // from the id arrays and do not depend on these counts.
            supplyDeck = new BaseDeck(supplyNum_);
            for (int i = 0; hand_ != null && i < hand_.Length; i++)
            {
                handList.Add(Card.ID(hand_[i]));
            }
            handDeck = new BaseDeck(deckNum_);
            for (int i = 0; allCard_ != null && i < allCard_.Length; i++)
            {
                allCardList.Add(Card.ID(allCard_[i]));
                // For the user entrant the shared deck count is rewritten on every pass and ends
                // at the final count. For example, three ids give 1, 2, then 3.
                if (user)
                    BattleController.Instance.DeckCountInfo = allCardList.Count;
            }
			// Set last, after the card lists are filled.
			IsAlive = true;
		}

		/// <summary>
		/// ドロップしたカードの反下が成功したときに呼ぶ
		/// </summary>
		/// <param name="index">対象カードのindex</param>
		public void DropCardSucsess(int id, int index, int distType, int distIndex, int tmpPoint)
		{
			// The card leaves the local hand before the event fires, so handlers see the hand
			// without it. An index past the end is ignored by DeleteHandCard, and the event still
			// fires.
			DeleteHandCard(index);
			DispatchEvent<DropCardSucsessArgs>(DropCardSucsessEvent, new DropCardSucsessArgs(id, index, distType, distIndex, tmpPoint));
		}

		/// <summary>
		/// ドロップしたカードの反下が失敗したときに呼ぶ
		/// </summary>
		/// <param name="index">対象カードのindex</param>
		public void DropCardFailure(int id, int index)
		{
			DispatchEvent<CardEventArgs>(DropCardFailureEvent, new CardEventArgs(id, index));
		}

		/// <summary>
		/// サプライデッキのカードを更新
		/// </summary>
		public void UpdateSupplyCardPrice(int pileIndex, int changedPrice)
		{
			DispatchEvent<SupplyUpdateCardPriceArgs>(UpdateSupplyCardPriceEvent, new SupplyUpdateCardPriceArgs(pileIndex, changedPrice));
		}

		/// <summary>
		/// 指定の山札からいくつかのCardを墓地に送る
		/// </summary>
		public void BuryFromDeck(int[] idSet, int[] indexSet)
		{
			DispatchEvent<CardSetEventArgs>(BuryFromDeckCardsEvent, new CardSetEventArgs(idSet, indexSet));
		}

		public void BuryFromHandCards(int[] idSet, int[] indexSet)
		{
			// The array overload collects cards by their original positions before removing any,
			// so indexes in indexSet need not be sorted or adjusted for earlier removals.
			DeleteHandCard(indexSet);
			DispatchEvent<CardSetEventArgs>(BuryFromHandCardsEvent, new CardSetEventArgs(idSet, indexSet));
		}

		/// <summary>
		/// 指定の山札からいくつかのカードを選択する（手札は見えている）
		/// </summary>
		/// <param name="ids">カードのIDの配列</param>
		public void StartTmpSelectFromHand(int[] ids, int mayNum, int mustNum, int powerID)
		{
			DispatchEvent<SelectCardEventArgs>(StartTmpSelectFromHandEvent, new SelectCardEventArgs(ids, mayNum, mustNum, powerID));
		}

		public void ThrowCardsFromHand(int[] idSet, int[] indexSet)
		{
			DeleteHandCard(indexSet);
			DispatchEvent<CardSetEventArgs>(ThrowCardsFromHandEvent, new CardSetEventArgs(idSet, indexSet));
		}

		/// <summary>
		/// 手札のカードの有効無効を設定します
		/// </summary>
		/// <param name="ids">カードのIDの配列</param>
		public void UpdateHandEnablement(int[] ids)
		{
			// Passes the ids unchanged with an empty index set; the same shape is used by the two
			// UpdateCanGet methods below.
			DispatchEvent<CardSetEventArgs>(UpdateHandEnablementEvent, new CardSetEventArgs(ids, new int[] { }));
		}

		/// <summary>
		/// 盤面上のテーブルにのカードの獲得可不可判定を更新
		/// </summary>
		/// <param name="ids">カード</param>
		public void UpdateCanGetTable(int[] ids)
		{
			DispatchEvent<CardSetEventArgs>(UpdateCanGetTableEvent, new CardSetEventArgs(ids, new int[] { }));
		}

		/// <summary>
		/// 盤面上のサプライにのカードの獲得可不可判定を更新
		/// </summary>
		/// <param name="ids">カード</param>
		public void UpdateCanGetSupply(int[] ids)
		{
			DispatchEvent<CardSetEventArgs>(UpdateCanGetSupplyEvent, new CardSetEventArgs(ids, new int[] { }));
		}

		public void DefeatMonster(int id, int index, bool bSelf)
		{
			// bSelf chooses between the two defeat events; both carry the same id and index.
			if (bSelf)
				DispatchEvent<CardEventArgs>(DefeatMonsterEvent, new CardEventArgs(id, index));
			else
				DispatchEvent<CardEventArgs>(DefeatMonsterFromOtherEvent, new CardEventArgs(id, index));
		}

		public void FailedDefeatMonster(int id, int index)
		{
			DispatchEvent<CardEventArgs>(FailedDefeatMonsterEvent, new CardEventArgs(id, index));
		}

		public void GotArtifact(int id, int index, int eIdx, bool bSelf)
		{
			// The other-entrant branch adds eIdx to the arguments; the self branch drops it.
			if (bSelf)
				DispatchEvent<CardEventArgs>(GotArtifactEvent, new CardEventArgs(id, index));
			else
				DispatchEvent<OtherCardEventArgs>(GotArtifactFromOtherEvent, new OtherCardEventArgs(eIdx, id, index));
		}

		public void FailedGotArtifact(int id, int index)
		{
			DispatchEvent<CardEventArgs>(FailedGotArtifactEvent, new CardEventArgs(id, index));
		}

		public void GotAction(int id, int index)
		{
			DispatchEvent<CardEventArgs>(GotActionEvent, new CardEventArgs(id, index));
		}

		public void FailedGotAction(int id, int index)
		{
			DispatchEvent<CardEventArgs>(FailedGotActionEvent, new CardEventArgs(id, index));
		}

		/// <summary>
		/// 指定の山札からいくつかのCardを捨てる
		/// </summary>
		/// <param name="ids">カードのIDの配列</param>
		public void StartThrowFromDeck(int[] ids, int mayNum, int mustNum, int powerID)
		{
			DispatchEvent<SelectCardEventArgs>(StartThrowFromDeckEvent, new SelectCardEventArgs(ids, mayNum, mustNum, powerID));
		}

		/// <param name="ids">カードのIDの配列</param>
		public void StartBuryFromHand(int[] ids, int mayNum, int mustNum, int powerID)
		{
			DispatchEvent<SelectCardEventArgs>(StartBuryFromHandEvent, new SelectCardEventArgs(ids, mayNum, mustNum, powerID));
		}

		/// <param name="ids">カードのIDの配列</param>
		public void StartThrowFromHand(int[] ids, int mayNum, int mustNum, int powerID)
		{
			// Reuses StartBuryFromHandEvent, so it produces exactly the same notification as
			// StartBuryFromHand.
			DispatchEvent<SelectCardEventArgs>(StartBuryFromHandEvent, new SelectCardEventArgs(ids, mayNum, mustNum, powerID));
		}

		public void StartAddChosenDice(int[] colos, int mayNum, int mustNum, int powerID)
		{
            DispatchEvent<SelectCardEventArgs>(StartAddChosenDiceEvent, new SelectCardEventArgs(colos, mayNum, mustNum, powerID));
		}

		public void SelectTmpChoiceSuccess(int index)
		{
			// 0 fills the id slot of CardEventArgs; index is the only data these choice results
			// pass on.
			DispatchEvent<CardEventArgs>(SelectTmpChoiceSuccessEvent, new CardEventArgs(0, index));
		}

		public void SelectTmpChoiceFailure(int index)
		{
			DispatchEvent<CardEventArgs>(SelectTmpChoiceFailureEvent, new CardEventArgs(0, index));
		}

		public void ClearTmpChoiceSuccess(int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpChoiceSuccessEvent, new CardEventArgs(0, index));
		}

		public void ClearTmpChoiceFailure(int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpChoiceFailureEvent, new CardEventArgs(0, index));
		}

		public void GotCardToDeck(int cardID, int index)
		{
			DispatchEvent<CardEventArgs>(GotCardToDeckEvent, new CardEventArgs(cardID, index));
		}

		public void SelectTmpCardSuccess(int id, int index)
		{
			DispatchEvent<CardEventArgs>(SelectTmpCardSuccessEvent, new CardEventArgs(id, index));
		}

		public void SelectTmpCardFailure(int id, int index)
		{
			DispatchEvent<CardEventArgs>(SelectTmpCardFailureEvent, new CardEventArgs(id, index));
		}

		public void ClearTmpCardSuccess(int id, int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpCardSuccessEvent, new CardEventArgs(id, index));
		}

		public void ClearTmpCardFailure(int id, int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpCardFailureEvent, new CardEventArgs(id, index));
		}

		public void FinishTmpAction()
		{
			DispatchEvent(FinishTmpActionEvent);
		}

		public void StartSelectDice(int[] ids, int mayNum, int mustNum)
		{
			// Dice selection has no power, so -1 fills the powerID slot of the shared argument
			// type.
			DispatchEvent<SelectCardEventArgs>(StartSelectDiceEvent, new SelectCardEventArgs(ids, mayNum, mustNum, -1));
		}

		public void SelectTmpDiceSuccess(int id, int index)
		{
			DispatchEvent<CardEventArgs>(SelectTmpDiceSuccessEvent, new CardEventArgs(id, index));
		}

		public void SelectTmpDiceFailure(int id, int index)
		{
			DispatchEvent<CardEventArgs>(SelectTmpDiceFailureEvent, new CardEventArgs(id, index));
		}

		public void ClearTmpDiceSuccess(int id, int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpDiceSuccessEvent, new CardEventArgs(id, index));
		}

		public void ClearTmpDiceFailure(int id, int index)
		{
			DispatchEvent<CardEventArgs>(ClearTmpDiceFailureEvent, new CardEventArgs(id, index));
		}

		public void FinishTmpDiceAction()
		{
			DispatchEvent(FinishTmpDiceActionEvent);
		}

		public void AddNextBackCard(int cardId)
		{
			// The card does not come from a hand position, so -1 fills the index slot; compare
			// AddNextBackCardFromHand, which passes a real index and removes that card first.
			DispatchEvent<CardEventArgs>(AddNextBackCardEvent, new CardEventArgs(cardId, -1));
		}

		public void AddNextBackCardFromHand(int cardId, int index)
		{
			// Removes the hand card at index before the event, in the same order as
			// DropCardSucsess.
			DeleteHandCard(index);
			DispatchEvent<CardEventArgs>(AddNextBackCardFromHandEvent, new CardEventArgs(cardId, index));
		}

		/// <summary>
		/// カードを引く
		/// </summary>
		/// <param name="cardId">カードのID</param>
		public void GotCard(int cardId, int pileType, int pileIndex, int to)
		{
			DispatchEvent<GotCardEventArgs>(GotCardEvent, new GotCardEventArgs(cardId, pileType, pileIndex, to));
		}

		public void DrawNextBackCard(int[] cardIds)
		{
			// The hand list grows before the event fires, so handlers can read the new cards from
			// HandList.
			AddHandCard(cardIds);
			DispatchEvent<CardSetEventArgs>(DrawNextBackCardEvent, new CardSetEventArgs(cardIds, new int[] { }));
		}

		public void ThrowCardsFromDeck(int[] cardIds)
		{
			// Appending to trash also updates the user's shown discard count before the event
			// fires.
			AddTrashCard(cardIds);
			DispatchEvent<CardSetEventArgs>(ThrowCardsFromDeckEvent, new CardSetEventArgs(cardIds, new int[] { }));
		}

		public void AddDirectHandCard(int[] cardIds)
		{
			AddHandCard(cardIds);
			DispatchEvent<CardSetEventArgs>(AddDirectHandCardEvent, new CardSetEventArgs(cardIds, new int[] { }));
		}

		/// <summary>
		/// Order matters: hand, drop and got are emptied, all three id sets are appended to trash
		/// (trash is not cleared), and piled cards are cleared before handlers run. A null id array
		/// makes AddTrashCard throw before the event is raised.
		/// </summary>
		public void ClearHand(int[] hand_ids, int[] dropped_ids, int[] got_ids)
		{
			handList.Clear();
			dropList.Clear();
			gotList.Clear();
			AddTrashCard(hand_ids);
			AddTrashCard(dropped_ids);
			AddTrashCard(got_ids);
			// Empties each piled list but keeps its key in PiledCardList.
			ClearAllPiledCard();
			DispatchEvent<ClearHandArgs>(ClearHandEvent, new ClearHandArgs(hand_ids, dropped_ids, got_ids));
		}

		/// <summary>
		/// ターンが回ってきたときに通知
		/// </summary>
		public void TurnEnd()
		{
			DispatchEvent(TurnEndEvent);
		}
		
		/// <summary>
		/// 指定枚数のカードをサプライデッキから補充する
		/// </summary>
		/// <param name="idSet">ID（関連付いているindexでdeleteをかけて、最前列に持って来る）</param>
		/// <param name="indexSet">手札インデックス</param>
		public void DrawSupplyCardSet(int[] idSet, int[] indexSet, int[] priceSet)
		{
			// idSet, indexSet and priceSet are parallel arrays read by position, so indexSet and
			// priceSet must be at least as long as idSet or the loops throw.
			int l = idSet.Length;
			Debugger.Log();
			for (int i = 0; i < l; i++)
			{
				// Replaces supply entries in place. For example, idSet {12, 7} with indexSet {0,
				// 3} sets supplyList[0] and supplyList[3]; an index at or past the list's Count is
				// skipped without error.
				ChangeSupplyCard(idSet[i], indexSet[i]);
			}
			// The set event fires after all replacements and before any price event, so price
			// handlers run after the new cards are in place.
			DispatchEvent<CardSetEventArgs>(DrawSupplyCardSetEvent, new CardSetEventArgs(idSet, indexSet));
			for (int i = 0; i < l; i++)
			{
				// One price event per pile. With priceSet {2, 5} this calls
				// UpdateSupplyCardPrice(0, 2) and then UpdateSupplyCardPrice(3, 5).
				UpdateSupplyCardPrice(indexSet[i], priceSet[i]);
			}
		}

		/// <summary>
		/// 指定枚数のカードを山札から補充する
		/// </summary>
		/// <param name="idSet">ID</param>
		public void DrawCardSet(int[] idSet)
		{
			Debugger.LogRed( " DrawCardSet ", idSet);
			// Appends the drawn ids to the local hand list before notifying.
			AddHandCard(idSet);
			DispatchEvent<CardSetEventArgs>(DrawCardSetEvent, new CardSetEventArgs(idSet, new int[] { }));
		}

		/// <summary>
		/// ダメージました時に呼ぶ
		/// </summary>
		/// <param name="damageNum">ダメージ量</param>
		public void Damage(int damageNum, int damageType, int damageFrom, int fromIndex)
		{
			// Only reports the damage; hp does not change here, and the HP setter is the only code
			// shown that writes it.
			DispatchEvent<EntrantDamageArgs>(DamageEvent, new EntrantDamageArgs(damageNum, damageType, damageFrom, fromIndex));
		}

		/// <summary>
		/// hpが0になったので死亡
		/// </summary>
		public void Dead()
		{
			// Clears the flag before dispatching, so handlers already read IsAlive as false.
			IsAlive = false;
			DispatchEvent(DeadEvent);
		}
		

		/// <summary>
		/// 新たに加わったカードのイベント
		/// </summary>
		/// <param name="cardID"></param>
		public void IncCard(int cardID)
		{
			// The event fires before the card is added, so handlers still see the old AllCardList
			// and deck count.
			DispatchEvent<CardEventArgs>(IncCardEvent, new CardEventArgs(cardID, 0));
			allCardList.Add(Card.ID(cardID));
			if (user)
			    BattleController.Instance.DeckCountInfo = allCardList.Count;
		}


		/// <summary>
		/// デッキから削除されたカードのイベント
		/// </summary>
		/// <param name="cardID"></param>
		public void DecCard(int cardID)
		{
		    // No event is raised. List.Remove deletes the first element equal to the Card it is
		    // given and leaves the list unchanged if none matches; the count is rewritten either
		    // way.
		    allCardList.Remove(Card.ID(cardID));
		    if (user)
		        BattleController.Instance.DeckCountInfo = allCardList.Count;
		}

        

		/// <summary>
		/// パワーのON
		/// </summary>
		/// <param name="cardID"></param>
		public void PowerOn(int cardID, int timing, int uid)
		{
			DispatchEvent<PowerOnEventArgs>(PowerOnEvent, new PowerOnEventArgs(cardID, timing, uid));
		}

		/// <summary>
		/// パワーのOFF
		/// </summary>
		/// <param name="cardID"></param>
		public void PowerOff(int cardID)
		{
			DispatchEvent<CardEventArgs>(PowerOffEvent, new CardEventArgs(cardID, 0));
		}

		/// <summary>
		/// AIモードに移行
		/// </summary>
		public void ToAI()
		{
			// true in ChangePlayerEventArgs marks the switch to AI; ToPlayer sends false on the
			// same event.
			DispatchEvent<ChangePlayerEventArgs>(ChangePlayerEvent, new ChangePlayerEventArgs(true));
		}

		/// <summary>
		/// ユーザーモードに移行
		/// </summary>
		public void ToPlayer()
		{
			DispatchEvent<ChangePlayerEventArgs>(ChangePlayerEvent, new ChangePlayerEventArgs(false));
		}

		/// <summary>
		/// Declared after the methods that raise them; in C# declaration order has no effect on
		/// use.
		/// </summary>
		public event EventHandler<ChangePlayerEventArgs> ChangePlayerEvent;
		public event EventHandler<HandCardsTmpDataUpdateEventArgs> HandCardsTmpDataUpdateEvent;

		public void HandCardsTmpDataUpdate(int[] cId, int[] cDropType, int[] cBp, int[] cGp)
		{
			DispatchEvent<HandCardsTmpDataUpdateEventArgs>(HandCardsTmpDataUpdateEvent, new HandCardsTmpDataUpdateEventArgs(cId, cDropType, cBp, cGp));
		}

		#region inner card operations

		/// <summary>
		/// 指定手札に追加する
		/// </summary>
		/// <param name="hand">カードのID</param>
		public void AddHandCard(int[] hand)
		{
			// Appends in array order after any existing cards; a null array throws.
			for (int i = 0; i < hand.Length; i++)
			{
				handList.Add(Card.ID(hand[i]));
			}
		}

		/// <summary>
		/// 手札のカードを削除する
		/// </summary>
		/// <param name="indexSet">削除する対象のindexの配列</param>
		public void DeleteHandCard(int[] indexSet)
		{
			// Two passes: positions are resolved against the unchanged hand, then the collected
			// cards are removed. For example, hand [A, B, C, D] with indexSet {1, 3} collects B
			// and D and leaves [A, C]. Removing by position in a single pass would shift D to
			// index 2 after B was removed.
			var l = new List<Card>();
			for (int i = 0; i < indexSet.Length; i++)
			{
				// Indexes at or past Count are skipped. A negative index still passes this check
				// and makes handList[...] throw.
				if (handList != null && handList.Count > indexSet[i])
				{
					l.Add(handList[indexSet[i]]);
				}
			}
			for (int i = 0; i < l.Count; i++)
			{
				// List.Remove removes the first element equal to the collected card.
				handList.Remove(l[i]);
			}
		}

		/// <summary>
		/// 手札のカードを削除する
		/// </summary>
		/// <param name="index">削除する対象のindex</param>
		public void DeleteHandCard(int index)
		{
			// An index at or past Count is skipped silently; a negative index passes the check and
			// RemoveAt throws.
			if (handList != null && handList.Count > index)
			{
				handList.RemoveAt(index);
			}
		}

		/// <summary>
		/// サプライのカードに追加する
		/// </summary>
		/// <param name="cards">カードのID</param>
		public void AddSupplyCard(int[] cards)
		{
			for (int i = 0; i < cards.Length; i++)
			{
				supplyList.Add(Card.ID(cards[i]));
			}
		}

		/// <summary>
		/// サプライのカードを入れ替える
		/// </summary>
		/// <param name="id">入れ替えるカードのID</param>
		/// <param name="index">入れ替えるcardのindex</param>
		public void ChangeSupplyCard(int id, int index)
		{
			// Replaces only an existing slot; an index at or past Count does not append a card.
			if (supplyList != null && supplyList.Count > index)
			{
				supplyList[index] = Card.ID(id);
			}
		}

		/// <summary>
		/// サプライのカードを削除する
		/// </summary>
		/// <param name="index">削除する対象のindex</param>
		public void DeleteSupplyCard(int index)
		{
			if (supplyList != null && supplyList.Count > index)
			{
				supplyList.RemoveAt(index);
			}
		}

		/// <summary>
		/// ドロップのカードに追加する
		/// </summary>
		/// <param name="cards">カードのID</param>
		public void AddDropCard(int[] cards)
		{
			for (int i = 0; i < cards.Length; i++)
			{
				dropList.Add(Card.ID(cards[i]));
			}
		}

		/// <summary>
		/// ドロップのカードを削除する
		/// </summary>
		/// <param name="index">削除する対象のindex</param>
		public void DeleteDropCard(int index)
		{
			if (dropList != null && dropList.Count > index)
			{
				dropList.RemoveAt(index);
			}
		}

		/// <summary>
		/// トラッシュのカードに追加する
		/// </summary>
		/// <param name="cards">カードのID</param>
		public void AddTrashCard(int[] cards)
		{
			for (int i = 0; i < cards.Length; i++)
			{
				trashList.Add(Card.ID(cards[i]));
				// Like the deck count in the constructor, the user's discard count is rewritten on
				// every pass and ends at trashList.Count.
				if (user)
				    BattleController.Instance.DiscardCountInfo = trashList.Count;
			}
		}

		/// <summary>
		/// トラッシュのカードを削除する
		/// </summary>
		/// <param name="index">削除する対象のindex</param>
		public void DeleteTrashCard(int index)
		{
			if (trashList != null && trashList.Count > index)
			{
				trashList.RemoveAt(index);
				// The shown count is updated only when a card was actually removed.
				if (user)
					BattleController.Instance.DiscardCountInfo = trashList.Count;
			}
		}

		/// <summary>
		/// トラッシュのカードを削除する
		/// </summary>
		public void ClearTrashCard()
		{
			if (trashList != null)
			{
				// For the user this sets the shown discard count to 0.
				trashList.Clear();
				if (user)
					BattleController.Instance.DiscardCountInfo = trashList.Count;
			}
		}

		public void ClearAllPiledCard()
		{
			foreach (var list in PiledCardList.Values)
			{
				// Keys stay in the dictionary, so GetPiledCards for a cleared place returns an
				// empty array.
				if (list != null)
					list.Clear();
			}
		}

		public void ClearPiledCard(int placeIdx, bool table = false)
		{
			// Places share one dictionary: table places are offset by 100, so place 2 uses key 2
			// and table place 2 uses key 102. The two ranges stay apart only while placeIdx is
			// between 0 and 99.
			int add = placeIdx + (table ? 100 : 0);
			if (!PiledCardList.ContainsKey(add))
			{
				// A missing key is created first, so clearing a place that was never used leaves
				// an empty entry.
				PiledCardList.Add(add, new List<int>());
			}
			PiledCardList[add].Clear();
		}
		public void AddPiledCard(int placeIdx, bool table, int cardId)
		{
			// Uses the same key rule as ClearPiledCard; cards are kept in the order added, and
			// duplicate ids are kept.
			int add = placeIdx + (table ? 100 : 0);
			if (!PiledCardList.ContainsKey(add))
			{
				PiledCardList.Add(add, new List<int>());
			}
			PiledCardList[add].Add(cardId);
		}

		public int[] GetPiledCards(int placeIdx, bool table)
		{
			int add = placeIdx + (table ? 100 : 0);
			if (!PiledCardList.ContainsKey(add))
			{
				PiledCardList.Add(add, new List<int>());
			}
			// A miss creates an empty entry and returns an empty array. ToArray returns a copy, so
			// changing the result does not change the stored list.
			return PiledCardList[add].ToArray();
		}

		public void UpdateCardView()
		{
			DispatchEvent(UpdateCardViewEvent);
		}

		public void CsSetReady()
		{
			// Starts the wait below through SteadMonoBehaviour.StartSteadCoroutine instead of
			// running it here.
			SteadMonoBehaviour.StartSteadCoroutine(CsSetReadyCoroutine());
		}

		private System.Collections.IEnumerator CsSetReadyCoroutine()
		{
			// Outside a tutorial, this checks once per frame until the player's state is Battle.
			// In a tutorial the loop is skipped, and the ready call goes out on the coroutine's
			// first step.
			while (!Player.Instance.IsTutorial && Player.Instance.GetState() != PlayerState.Battle)
			{
				yield return 0;
			}
			// Sent only after the wait above ends.
			BattleServerSwitcher.Instance.CsSetReady();
		}

		public Card[] AllCardList
		{
			// ToArray gives a new array on each read, so callers cannot add or remove owned cards
			// through it; the Card objects inside are the same ones the list holds.
			get { return allCardList.ToArray(); }
		}
		private List<Card> allCardList = new List<Card>();

		/// <summary>
		/// Keys follow the place-plus-100 rule in the methods above. Code that writes this public
		/// dictionary directly must use the same keys for GetPiledCards to find its cards.
		/// </summary>
		public Dictionary<int, List<int>> PiledCardList = new Dictionary<int, List<int>>();

		#endregion

		#region properties

		/// <summary>
		/// ID
		/// </summary>
		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// 順位
		/// </summary>
		public int Rank
		{
			get { return rank; }
			set { rank = value; }
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// 手札デッキ
		/// </summary>
		public BaseDeck HandDeck
		{
			get { return handDeck; }
			set { handDeck = value; }
		}

		/// <summary>
		/// サプライデッキ
		/// </summary>
		public BaseDeck SupplyDeck
		{
			get { return supplyDeck; }
			set { supplyDeck = value; }
		}

		/// <summary>
		/// 手札
		/// </summary>
		public List<Card> HandList
		{
			get { return handList; }
			// The list setters replace the list object itself; the other methods of this class
			// then work on the new list.
			set { handList = value; }
		}

		/// <summary>
		/// サプライ
		/// </summary>
		public List<Card> SupplyList
		{
			get { return supplyList; }
			set { supplyList = value; }
		}

		/// <summary>
		/// ドロップ
		/// </summary>
		public List<Card> DropList
		{
			get { return dropList; }
			set { dropList = value; }
		}

		/// <summary>
		/// トラッシュ
		/// </summary>
		public List<Card> TrashList
		{
			get { return trashList; }
			set { trashList = value; }
		}

		/// <summary>
		/// 自疎
		/// </summary>
		public List<Card> GotList
		{
			get { return gotList; }
			set { gotList = value; }
		}

		/// <summary>
		/// 所有しているポイント数
		/// </summary>
		public int SherdPoint
		{
			get { return sherdPoint; }
			// Stores the value, then raises the event on every assignment, even when the value is
			// unchanged; the other point setters below work the same way.
			set { sherdPoint = value; DispatchEvent(UpdateSherdPointEvent); }
		}

		/// <summary>
		/// 所有しているポイント数
		/// </summary>
		public int BattlePoint
		{
			get { return battlePoint; }
			set { battlePoint = value; DispatchEvent(UpdateBattlePointEvent); }
		}

		/// <summary>
		/// 所有しているポイント数
		/// </summary>
		public int ActionPoint
		{
			get { return actionPoint; }
			set { actionPoint = value; DispatchEvent(UpdateActionPointEvent); }
		}

		/// <summary>
		/// 所有しているポイント数
		/// </summary>
		public int GemPoint
		{
			get { return gemPoint; }
			set { gemPoint = value; DispatchEvent(UpdateGemPointEvent); }
		}

		/// <summary>
		/// HP
		/// </summary>
		public int HP
		{
			get
			{
				return hp;
			}
			set
			{
				// No clamping against MaxHP or zero, and no call to Dead; the value is stored as
				// given and UpdateHpEvent is raised on every set.
				hp = value;
				DispatchEvent(UpdateHpEvent);
			}
		}


		/// <summary>
		/// 最大HP
		/// </summary>
		public int MaxHP
		{
			get
			{
				return maxHP;
			}
			set
			{
				// Changing MaxHP does not adjust hp, so hp can end up above the new maximum.
				maxHP = value;
				DispatchEvent(UpdateMaxHpEvent);
			}
		}

		/// <summary>
		/// Unlike the HP and point properties, setting this raises no event.
		/// </summary>
		public int ServerIndex
		{
			get
			{
				return serverIndex;
			}
			set
			{
                serverIndex = value;
			}
		}
		#endregion

		public void VanishCard(int dist, int distIndex, int cardId, int cardIndex)
		{
			// Only reports the vanish; none of the card lists change here.
			DispatchEvent<VanishCardEventArgs>(VanishCardEvent, new VanishCardEventArgs(dist, distIndex, cardId, cardIndex));
		}

		public void FinalizeTmpSelect()
		{
			// Takes no data; handlers run with empty event arguments.
			DispatchEvent(FinalizeTmpSelectEvent);
		}
	}
}
