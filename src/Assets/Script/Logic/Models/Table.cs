/*
 * Holds one table's battle state: the dice, a card list, the buried card list, a deck and a max
 * value. Most methods marked Network only wrap their arguments in event args and raise an event
 * for listeners. UpdateDice compares the old and new dice arrays to choose add or remove events
 * before storing the new ones. The methods that change the buried list set
 * BattleController.Instance.GraveCountInfo to its count afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;


namespace Unlight.Models
{
	public class Table : BaseModel
	{
		//event
		public event EventHandler UpdateMaxEvent;
		public event EventHandler<TableCardSetEventArgs> DrawCardSetEvent;
		public event EventHandler<DiceEventArgs> AddBaseDiceEvent;
		public event EventHandler<ChangeDiceEventArgs> ChangeDiceEvent;
		public event EventHandler<AddPileCardArgs> AddPileCardEvent;
		public event EventHandler<OpenPileCardArgs> OpenPileCardEvent;
		public event EventHandler<TableDamageCardArgs> DamageCardEvent;
		public event EventHandler<TableUpdateCardHpArgs> UpdateCardHpEvent;
		public event EventHandler<PileIndexArgs> StartPileCardEvent;
		public event EventHandler<VanishCardEventArgs> VanishCardEvent;
		public event EventHandler<CardEventArgs> BuriedCardEvent;
		public event EventHandler<PowerOnEventArgs> PowerOnEvent;
		public event EventHandler<TableUpdateCardsIndexArgs> UpdateCardsIndexEvent;

		public event EventHandler UpdateCardViewEvent;
		public event EventHandler<DiceEventArgs> RemoveBaseDiceEvent;
		public event EventHandler<DiceEventArgs> AddAdditionalDiceEvent;
		public event EventHandler<DiceEventArgs> RemoveAdditionalDiceEvent;
		public event EventHandler<DiceEventArgs> OpenDiceEvent;
		public event EventHandler<PileIndexArgs> EndPileCardEvent;

		// Constructors
		public Table(int[] idSet, int len, int mx)
		{
			this.deck = new BaseDeck(len);
			this.startingCards = idSet;
			// UpdateMaxEvent is raised here during construction, before any handler can be
			// attached to this new object.
			this.UpdateMax(mx);
		}

		//list
		private List<Card> cardSet = new List<Card>();
		//get arr
		public Card[] CardSet { get { return cardSet.ToArray(); } }

		/// <summary>
		/// Order matters here: VanishCard removes by position, while WasteDecCard removes by card
		/// id.
		/// </summary>
		private List<Card> buryCardList = new List<Card>();
		//get arr
		public Card[] BuryCardList { get { return buryCardList.ToArray(); } }
		public int[] BuryCardIDList { get { return buryCardList.Select(x => { return x.Id; }).ToArray(); } }
		//get count
		public int cardSetCount { get { return this.cardSet.Count; } }

		private int[] startingCards;
		public int[] StartingCards { get { return this.startingCards; } }

		private int max;
		public int Max { get { return this.max; } }

		private BaseDeck deck;
		public BaseDeck Deck
		{
			get { return deck; }
		}

		public int[] _BaseDiceSet = new int[0];
		public int[] _AdditionalDiceSet = new int[0];

		public int[] BaseDiceSet
		{
			get { return this._BaseDiceSet; }
			set { _BaseDiceSet = value; }
		}
		public int[] AdditionalDiceSet
		{
			get { return this._AdditionalDiceSet; }
			set { _AdditionalDiceSet = value; }
		}

		// Send
		public void OpenCommonDice(int[] diceSet)
		{
			BaseDiceSet = diceSet;
			// Only OpenDiceEvent carries the new set; BaseDiceSet is replaced without add or
			// remove events, and the additional dice are left as they are.
			DispatchEvent<DiceEventArgs>(OpenDiceEvent, new DiceEventArgs(diceSet, new int[0]));
		}

		// Network
		public void UpdateDice(int[] diceSet, int[] additionalDiceSet)
		{
			//Dice添加処理
			if (BaseDiceSet.Length < diceSet.Length)
			{
				// Base dice events fire before BaseDiceSet is replaced, so a handler reading the
				// property still sees the old set while the args carry the new one. Equal lengths
				// raise no event.
				DispatchEvent<DiceEventArgs>(AddBaseDiceEvent, new DiceEventArgs(diceSet, AdditionalDiceSet));
			}
			else if (BaseDiceSet.Length > diceSet.Length)
			{
				DispatchEvent<DiceEventArgs>(RemoveBaseDiceEvent, new DiceEventArgs(diceSet, AdditionalDiceSet));
			}
			this.BaseDiceSet = diceSet;

			if (AdditionalDiceSet.Length < additionalDiceSet.Length)
			{
				int[] ds = AdditionalDiceSet;
				int[] td = additionalDiceSet;
				// Sends only the appended values: old [1,2] and new [1,2,3,5] give [3,5].
				int[] rds = new int[td.Length - ds.Length];
				for (int i = 0; i < rds.Length; i++)
				{
					rds[i] = td[i + ds.Length];
				}
				DispatchEvent<DiceEventArgs>(AddAdditionalDiceEvent, new DiceEventArgs(rds, new int[0]));
			}
			else if (AdditionalDiceSet.Length > additionalDiceSet.Length)
			{
				int[] ds = additionalDiceSet;
				int[] td = AdditionalDiceSet;
				int[] rds = new int[td.Length - ds.Length];
				for (int i = 0; i < rds.Length; i++)
				{
					// Here the array holds positions, not dice values: old length 4 and new length
					// 1 give [1,2,3].
					rds[i] = i + ds.Length;
				}
				DispatchEvent<DiceEventArgs>(RemoveAdditionalDiceEvent, new DiceEventArgs(rds, new int[0]));
			}
			this.AdditionalDiceSet = additionalDiceSet;
		}

		// Network
		public void ChangeDice(int i, int n)
		{
			// i indexes base and additional dice as one sequence: with 3 base dice, i = 4 writes
			// AdditionalDiceSet[1]. The stored array is changed in place, and the event is raised
			// even when i is past both sets.
			if (BaseDiceSet.Length > i)
			{
				this.BaseDiceSet[i] = n;
			}
			else if (AdditionalDiceSet.Length > i - BaseDiceSet.Length)
			{
				this.AdditionalDiceSet[i - BaseDiceSet.Length] = n;
			}
			DispatchEvent<ChangeDiceEventArgs>(ChangeDiceEvent, new ChangeDiceEventArgs(i, n));
		}

		//某色のサイコロの数を数えます
		public int CountColor(int color)
		{
			int chain = 0;
			for (int i = 0; i < BaseDiceSet.Length; i++)
			{
				// A die of 0 counts toward every colour: [0,2,3] with color 2 gives 2.
				if (BaseDiceSet[i] == 0 || BaseDiceSet[i] == color)
					chain++;
			}
			for (int i = 0; i < AdditionalDiceSet.Length; i++)
			{
				if (AdditionalDiceSet[i] == 0 || AdditionalDiceSet[i] == color)
					chain++;
			}
			return chain;
		}

		// Network
		public void UpdateMax(int m)
		{
			this.max = m;
			this.DispatchEvent(UpdateMaxEvent);
		}

		// Network
		public void DrawCardSet(int[] idSet, int[] indexSet, int[] boss_flag = null)
		{
			DispatchEvent<TableCardSetEventArgs>(DrawCardSetEvent, new TableCardSetEventArgs(idSet, indexSet, boss_flag));
		}

		// Network
		public void AddPileCard(int pileIndex, int entrantIndex)
		{
			DispatchEvent<AddPileCardArgs>(AddPileCardEvent, new AddPileCardArgs(pileIndex, entrantIndex));
		}

		// Network
		public void StartPileCard(int pileIndex)
		{
			DispatchEvent<PileIndexArgs>(StartPileCardEvent, new PileIndexArgs(pileIndex));
		}

		// Network
		public void OpenPileCard(int pileIndex, int cardId, int entrantIndex, int point)
		{
			DispatchEvent<OpenPileCardArgs>(OpenPileCardEvent, new OpenPileCardArgs(pileIndex, cardId, entrantIndex, point));
		}

		// Network
		public void EndPileCard(int pileIndex)
		{
			DispatchEvent<PileIndexArgs>(EndPileCardEvent, new PileIndexArgs(pileIndex));
		}

		// Network
		public void DamageCard(int targetPileIndex, int damage, int damageType, int fromType, int attackPileIndex)
		{
			DispatchEvent<TableDamageCardArgs>(DamageCardEvent, new TableDamageCardArgs(targetPileIndex, damage, damageType, fromType, attackPileIndex));
		}

		// Network
		public void UpdateCardHp(int pileIndex, int changedHp)
		{
			DispatchEvent<TableUpdateCardHpArgs>(UpdateCardHpEvent, new TableUpdateCardHpArgs(pileIndex, changedHp));
		}

		// Network
		public void UpdateCardsIndex(int[] indexSet, int[] cardIds)
		{
			DispatchEvent<TableUpdateCardsIndexArgs>(UpdateCardsIndexEvent, new TableUpdateCardsIndexArgs(indexSet, cardIds));
		}

		// Network
		public void BuriedCard(int entrantIdx, int cardID)
		{
			buryCardList.Add(Card.ID(cardID));
			// The count is updated before the event, so handlers see the new grave size.
			BattleController.Instance.GraveCountInfo = buryCardList.Count;

			DispatchEvent<CardEventArgs>(BuriedCardEvent, new CardEventArgs(cardID, entrantIdx));
		}

		// Network
		public void WasteDecCard(int cardID)
		{
			var index = -1;
			// The loop keeps the last match, so with ids [5,7,5] removing 5 drops index 2. No
			// match leaves the list alone, but the count is still rewritten.
			for (var i = 0; i < buryCardList.Count; i++)
			{
				if (buryCardList[i].Id == cardID) {
					index = i;
				}
			}
			if (index > -1) {
				buryCardList.RemoveAt(index);
			} 

			BattleController.Instance.GraveCountInfo = buryCardList.Count;
		}

		//カード効果発動処理
		public void PowerOn(int cardID, int timing, int uid)
		{
			DispatchEvent<PowerOnEventArgs>(PowerOnEvent, new PowerOnEventArgs(cardID, timing, uid));
		}

		 // Network
		public void VanishCard(int dist, int distIndex, int cardId, int cardIndex)
		{
			// Only dist 8 touches the buried list, and only when cardIndex lies within it; the
			// event is raised in every case.
			if (dist == 8 && buryCardList.Count > cardIndex)
			{
				//墓地に行った時
				buryCardList.RemoveAt(cardIndex);
				BattleController.Instance.GraveCountInfo = buryCardList.Count;
			}
			DispatchEvent<VanishCardEventArgs>(VanishCardEvent, new VanishCardEventArgs(dist, distIndex, cardId, cardIndex));
		}

		public void UpdateCardView()
		{
			DispatchEvent(UpdateCardViewEvent);
		}

		public void AddCard(int[] cards)
		{
			for (var i = 0; i < cards.Length; i++)
			{
				// Cards are appended in the order given, with no duplicate check.
				cardSet.Add(Card.ID(cards[i]));
			}
		}
		public void ChangeCard(int id, int index)
		{
			// An index past the end is ignored without error.
			if (cardSet != null && cardSet.Count > index)
			{
				cardSet[index] = Card.ID(id);
			}
		}
		public void DeleteCard(int index)
		{
			if (cardSet != null && cardSet.Count > index)
			{
				this.cardSet.RemoveAt(index);
			}
		}
	}
}
