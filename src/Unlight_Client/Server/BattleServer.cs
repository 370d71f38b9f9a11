/*
 * Client side of a battle session. Each Sc method takes one server notice and applies it to the
 * battle models reached through Game.Instance (the entrants, the table and the player's own
 * entrant), or passes it to BattleController or LobbyServer. Each Cs method sends one request
 * built by BattleCommand. Match builds both entrants and the table and calls Game.Setup. Me and
 * TableIndex read the game that Setup built, so entrant and table notices assume a match notice
 * came first. Several notices are only logged. The selectingDice flag links the start of a dice
 * selection to the finish notice that all selections share.
 */
using System.Linq;
using Unlight.Models;
using Unlight.Network;

/// <summary>
/// 対戦サーバ: 知らせ (Sc*) を対戦のモデル (Game、参加者、場) に反映し、要求 (Cs*) を送る。
/// ScMatchOk (再入室のScRentoryOkも同じ) の項目は次の意味で使う (スタンドインサーバも同じ):
/// friend=自分の参加者番号、entrant1/entrant2=参加者0/1の[アバターID, HP, 最大HP]、nickname=参加者0,1の名前 (','区切り)、
/// texEn=場の最初のカードID、texRule=[場の山札の枚数, 場の枠の数]、deckCapacity1/2=参加者0/1のサプライの山札の枚数、
/// cardUpdateTime=プレイ時間 (秒)、stepUpdateTime=最大ターン数 (0は無制限)、deck1/deck2=参加者0/1のデッキ (全カード)、
/// handCapacity1/2=参加者0/1の手札の山札の枚数、bonus1/bonus2=参加者0/1のサプライのカード (キャラクターごとに1枚)、
/// bonus3/medals1=参加者0/1の最初の手札、optionValue=ステージID。medals2, optionList, maxPlayerRank, rankPointは使わない。
/// </summary>
public class BattleServer : SessionServer, IBattleServer
{
    private static BattleServer instance;
    private readonly BattleCommand command;

    /// <summary>
    /// 開いている選択がダイスの選択か (終わりの知らせ ScEntrantFinishTmpAction はどの選択にも来る)
    /// </summary>
    private bool selectingDice;

    public static new BattleServer Instance
    {
        // Created on first access, and always as this class, never as a subclass.
        get { return instance ?? (instance = new BattleServer()); }
    }

    /// <summary>
    /// Protected, so subclasses can override the virtual Cs methods. The same BattleCommand is
    /// handed to the base as hostCommand.
    /// </summary>
    protected BattleServer()
    {
        serverName = "Battle";
        command = new BattleCommand();
        hostCommand = command;
    }

    /// <summary>
    /// These three overrides supply the bytes the base session sends for negotiation, login and
    /// keep-alive.
    /// </summary>
    protected override byte[] NegotiationCommand(int uid) { return command.CsNegotiation(uid); }
    protected override byte[] LoginCommand(string ok, string sign) { return command.CsLogin(ok, sign); }
    protected override byte[] KeepAliveCommand() { return command.CsKeepAlive(); }

    /// <summary>
    /// このプレイヤーの参加者
    /// </summary>
    private static Unlight.Models.Entrant Me
    {
        // Looked up on every access, so it follows whatever game Game.Setup last built.
        get { return Game.Instance.PlayerEntrant(); }
    }

    /// <summary>
    /// 場のカードの位置 (無ければ-1)。場のカードは組み立て (ScMatchOk) と補充 (ScTableDrawCardsEvent) で覚える
    /// </summary>
    private static int TableIndex(int cardId)
    {
        var cards = Game.Instance.Table.CardSet;
        for (int i = 0; i < cards.Length; i++)
        {
            // Empty slots are skipped and the first matching slot wins, so when the same card sits
            // in two slots the lower index is returned.
            if (cards[i] != null && cards[i].Id == cardId) return i;
        }
        return -1;
    }

    #region Client To Server

    public void CsKeepAlive() { Send(command.CsKeepAlive()); }
    public virtual void CsBattleStart(int roomId) { Send(command.CsBattleStart(roomId)); }
    public virtual void CsBattleOk() { Send(command.CsBattleOk()); }
    public virtual void CsEntrantDropCardAction(int cardId, int cardIndex, int distType, int distIndex) { Send(command.CsEntrantDropCardAction(cardId, cardIndex, distType, distIndex)); }
    public virtual void CsEntrantGetSupplyAction(int cardId, int index) { Send(command.CsEntrantGetSupplyAction(cardId, index)); }
    public virtual void CsEntrantGetTableAction(int cardId, int index) { Send(command.CsEntrantGetTableAction(cardId, index)); }
    public virtual void CsEntrantBattleTableAction(int cardId, int index) { Send(command.CsEntrantBattleTableAction(cardId, index)); }
    public virtual void CsEntrantOnCancelAction() { Send(command.CsEntrantOnCancelAction()); }
    public virtual void CsEntrantSelectTmpCard(int cardId, int index) { Send(command.CsEntrantSelectTmpCard(cardId, index)); }
    public virtual void CsEntrantClearTmpCard(int cardId, int index) { Send(command.CsEntrantClearTmpCard(cardId, index)); }
    public virtual void CsEntrantFinishTmpSelectCard() { Send(command.CsEntrantFinishTmpSelectCard()); }
    public virtual void CsEntrantSelectTmpDice(int diceId, int index) { Send(command.CsEntrantSelectTmpDice(diceId, index)); }
    public virtual void CsEntrantClearTmpDice(int diceId, int index) { Send(command.CsEntrantClearTmpDice(diceId, index)); }
    public virtual void CsEntrantFinishTmpSelectDice() { Send(command.CsEntrantFinishTmpSelectDice()); }
    public virtual void CsEntrantSelectTmpChoice(int index) { Send(command.CsEntrantSelectTmpChoice(index)); }
    public virtual void CsEntrantClearTmpChoice(int index) { Send(command.CsEntrantClearTmpChoice(index)); }
    public virtual void CsEntrantFinishTmpSelectChoice() { Send(command.CsEntrantFinishTmpSelectChoice()); }
    public virtual void CsSetReady() { Send(command.CsSetReady()); }

    /// <summary>
    /// 対戦を抜けて切断する
    /// </summary>
    public virtual void CsLogOut()
    {
        // The logout request is sent before the connection is closed.
        Send(command.CsLogout());
        Close();
    }

    #endregion

    #region Server To Client

    /// <summary>
    /// 対戦の組み立て (項目の意味はクラスの説明のとおり)
    /// </summary>
    private static void Match(int myIndex, int[] entrant1, string names, int[] entrant2, int[] tableCards, int[] tableRule,
        int supplyNum1, int supplyNum2, int playWaitSec, int maxTurn, int[] deck1, int deckNum1, int[] deck2,
        int[] supply1, int[] supply2, int[] hand1, int[] hand2, int stageId, int deckNum2)
    {
        // Names are split on commas. Entrant 1 gets an empty name when fewer than two names are
        // given.
        string[] name = names.Split(',');
        var entrants = new[]
        {
            new Unlight.Models.Entrant(entrant1[0], name[0], entrant1[1], entrant1[2], 0, myIndex == 0, supply1, supplyNum1, hand1, deckNum1, deck1),
            new Unlight.Models.Entrant(entrant2[0], name.Length > 1 ? name[1] : string.Empty, entrant2[1], entrant2[2], 1, myIndex == 1, supply2, supplyNum2, hand2, deckNum2, deck2),
        };
        // tableRule[0] is the table's deck count and tableRule[1] its slot count. The same
        // tableCards array goes to the constructor and then to AddCard.
        var table = new Unlight.Models.Table(tableCards, tableRule[0], tableRule[1]);
        table.AddCard(tableCards);
        // Game.Setup runs last, once both entrants exist. Each entrant is flagged as the player
        // when its index equals myIndex; for example, myIndex 1 marks the second entrant.
        Game.Instance.Setup(entrants, myIndex, table, stageId, maxTurn, playWaitSec);
    }

    public void ScMatchOk(int friend, int[] entrant1, string nickname, int[] entrant2, int[] texEn, int[] texRule, int deckCapacity1, int deckCapacity2, int cardUpdateTime, int stepUpdateTime, int[] deck1, int handCapacity1, int[] deck2, int[] bonus1, int[] bonus2, int[] bonus3, int[] medals1, int optionValue, int handCapacity2, int[] medals2, int[] optionList, int maxPlayerRank, int rankPoint)
    {
        // Passes the notice's fields to Match in its parameter order. medals2, optionList,
        // maxPlayerRank and rankPoint are dropped. ScRentoryOk does the same on re-entry.
        Match(friend, entrant1, nickname, entrant2, texEn, texRule, deckCapacity1, deckCapacity2, cardUpdateTime, stepUpdateTime,
            deck1, handCapacity1, deck2, bonus1, bonus2, bonus3, medals1, optionValue, handCapacity2);
    }

    public void ScGameStart()
    {
        Game.Instance.GameStart();
    }

    /// <summary>
    /// 対戦の終わり: [自分の結果 (0:勝ち 1:引き分け 2:負け), 参加者ごと (上位から) に 参加者番号, 勝利点, 得たランクポイント,
    /// キャラクターID×3, 各キャラクターの得た経験値×3] (BattleResult.GetBeginResultの読む並び、スタンドインサーバも同じ)
    /// </summary>
    public void ScGameFinish(int[] entrantIndexes)
    {
        // The result array is passed on unread, so its layout must match what BeginResult expects.
        BattleController.Instance.BeginResult(entrantIndexes);
    }

    public void ScGameDrawPhase(int[] cards, int[] supplyCards)
    {
        // supplyCards is ignored; only the player's own entrant draws.
        Me.DrawCardSet(cards);
    }

    public void ScGameTurnStart(int order)
    {
        // Only logged; no model changes at turn start.
        Logging("ScGameTurnStart", order);
    }

    public void ScGameOpenCommonDice(int[] commonDices)
    {
        Game.Instance.Table.OpenCommonDice(commonDices);
    }

    public void ScGameStartPlay(int myOrder)
    {
        // myOrder is not used.
        Game.Instance.StartPlayPhase();
    }

    public void ScGameEndPlay()
    {
        Game.Instance.EndPlayPhase();
    }

    public void ScGamePurchaseResult()
    {
        Logging("ScGamePurchaseResult");
    }

    public void ScGameBattleResult()
    {
        Logging("ScGameBattleResult");
    }

    public void ScGameClearEntrantsCards()
    {
        Logging("ScGameClearEntrantsCards");
    }

    public void ScGameDrawEntrantsCards()
    {
        Logging("ScGameDrawEntrantsCards");
    }

    public void ScGameFinishTurn()
    {
        // Only the player's own entrant is told the turn has finished.
        Me.TurnEnd();
    }

    /// <summary>
    /// 場の補充: カードID、場の位置、ボスか (1:ボス) (スタンドインサーバも同じ)
    /// </summary>
    public void ScTableDrawCardsEvent(int[] ids, int[] tableIndexes, int[] supplyIndexes)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            // Each slot is set to its new card before DrawCardSet runs, so TableIndex finds the
            // new cards afterwards. tableIndexes must be at least as long as ids.
            Game.Instance.Table.ChangeCard(ids[i], tableIndexes[i]);
        }
        Game.Instance.Table.DrawCardSet(ids, tableIndexes, supplyIndexes);
    }

    public void ScTableUpdateCardsIndexEvent(int[] cards, int[] indexes)
    {
        // The table receives the indexes first and the card ids second, the reverse of the
        // notice's order.
        Game.Instance.Table.UpdateCardsIndex(indexes, cards);
    }

    public void ScTableUpdateDiceEvent(int[] ids, int[] sides, int[] indexes)
    {
        // indexes is not forwarded.
        Game.Instance.Table.UpdateDice(ids, sides);
    }

    /// <summary>
    /// ダイスの振り直し: ダイスの番号、新しい色 (スタンドインサーバも同じ)
    /// </summary>
    public void ScTableChangeDiceEvent(int fromIndex, int toIndex)
    {
        Game.Instance.Table.ChangeDice(fromIndex, toIndex);
    }

    public void ScTableAddPileCardEvent(int entrant, int tableIndex)
    {
        // The argument order flips: table slot first, then entrant.
        Game.Instance.Table.AddPileCard(tableIndex, entrant);
    }

    /// <summary>
    /// 場の山の解決: 開始と終了は場の山の番号、カードを開くのは 参加者、カードID、点 (モンスターにはそのカードのダメージ、
    /// アーティファクトにはその参加者の購買の合計)、場の山の番号 (スタンドインサーバも同じ)
    /// </summary>
    public void ScTableStartPileCardEvent(int entrant)
    {
        Game.Instance.Table.StartPileCard(entrant);
    }

    public void ScTableOpenPileCardEvent(int entrant, int cardId, int cardIndex, int distIndex)
    {
        // By the notice's layout, cardIndex carries the points and distIndex the pile number. The
        // table takes the pile number first.
        Game.Instance.Table.OpenPileCard(distIndex, cardId, entrant, cardIndex);
    }

    public void ScTableEndPileCardEvent(int entrant)
    {
        Game.Instance.Table.EndPileCard(entrant);
    }

    /// <summary>
    /// 場のカードへのダメージ: 誰から (0:参加者の攻撃)、受ける場の番号、攻撃した山の番号、ダメージの種類 (0:攻撃)、ダメージ (スタンドインサーバも同じ)
    /// </summary>
    public void ScTableDamageCardEvent(int entrant, int cardIndex1, int cardIndex2, int entrant2, int damageValue)
    {
        // cardIndex1 is the slot that takes the damage and cardIndex2 the attacking pile. The
        // table receives the slot, damage, damage kind, source and pile, in that order.
        Game.Instance.Table.DamageCard(cardIndex1, damageValue, entrant2, entrant, cardIndex2);
    }

    public void ScTableUpdateCardHpEvent(int cardIndex, int cardHp)
    {
        Game.Instance.Table.UpdateCardHp(cardIndex, cardHp);
    }

    /// <summary>
    /// サプライの残り価格: サプライの山の番号、残りの価格 (スタンドインサーバも同じ)
    /// </summary>
    public void ScSupplyUpdateCardPriceEvent(int cardId, int cardPrice)
    {
        // cardId carries the supply pile number and cardPrice the remaining price. Only the
        // player's own supply is updated.
        Me.UpdateSupplyCardPrice(cardId, cardPrice);
    }

    public void ScEntrantBuryFromDeckEvent(int[] oldCardIds, int[] newCardIds)
    {
        Me.BuryFromDeck(oldCardIds, newCardIds);
    }

    /// <summary>
    /// カードの効果の選択を始める: 選べるもの (カードID、ダイスの色)、選んでよい数、選ぶべき数、効果 (パワーID) (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantStartCopyFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        // Copy, next-back and waste selections all open the same hand selection on the player's
        // entrant. The Start notices that follow map in the same way to bury, throw-from-hand,
        // throw-from-deck or dice selections.
        Me.StartTmpSelectFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartAddNextBackCardEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartTmpSelectFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartGetFromWasteCardsEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartTmpSelectFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartBuryFromHandAndGiveCardOtherEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartBuryFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartThrowFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartDrawAndThrowCardEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartThrowFromDeck(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartThrowFromDeckEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartThrowFromDeck(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartAddChosenDiceEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartAddChosenDice(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantCopyFromHandCardsEvent()
    {
        Logging("ScEntrantCopyFromHandCardsEvent");
    }

    public void ScEntrantGetFromWasteCardsEvent()
    {
        Logging("ScEntrantGetFromWasteCardsEvent");
    }

    public void ScEntrantChangeHandCardEvent()
    {
        Logging("ScEntrantChangeHandCardEvent");
    }

    public void ScEntrantAddNextBackCardEvent(int entrant, int cardId)
    {
        // Notices that name an entrant look it up by that number, so they update the opponent as
        // well as the player.
        Game.Instance.Entrant(entrant).AddNextBackCard(cardId);
    }

    public void ScEntrantHandToNextBackCardEvent(int entrant, int cardId, int dist)
    {
        Game.Instance.Entrant(entrant).AddNextBackCardFromHand(cardId, dist);
    }

    public void ScEntrantGotCardEvent(int entrant, int cardId, int tableCardCount, int supplyCardCount, int nextBackCardCount)
    {
        Game.Instance.Entrant(entrant).GotCard(cardId, tableCardCount, supplyCardCount, nextBackCardCount);
    }

    public void ScEntrantGotCardToDeckEvent(int cardId, int dist)
    {
        Me.GotCardToDeck(cardId, dist);
    }

    public void ScEntrantThrowCardsFromDeckEvent(int entrant, int[] cards)
    {
        Game.Instance.Entrant(entrant).ThrowCardsFromDeck(cards);
    }

    public void ScEntrantAddHandCardsEvent(int entrant, int[] cards)
    {
        Game.Instance.Entrant(entrant).AddDirectHandCard(cards);
    }

    public void ScEntrantDrawNextBackCardsEvent(int entrant, int[] cards)
    {
        Game.Instance.Entrant(entrant).DrawNextBackCard(cards);
    }

    public void ScEntrantDeadEvent(int entrant)
    {
        Game.Instance.Entrant(entrant).Dead();
    }

    public void ScEntrantOnModEvent(int entrant, int modId)
    {
        Logging("ScEntrantOnModEvent", entrant, modId);
    }

    public void ScEntrantOffModEvent(int entrant, int modId)
    {
        Logging("ScEntrantOffModEvent", entrant, modId);
    }

    public void ScEntrantActiveModEvent(int entrant, int modId)
    {
        Logging("ScEntrantActiveModEvent", entrant, modId);
    }

    public void ScEntrantIncCardEvent(int entrant, int cardId)
    {
        Game.Instance.Entrant(entrant).IncCard(cardId);
    }

    public void ScEntrantDecCardEvent(int entrant, int cardId)
    {
        Game.Instance.Entrant(entrant).DecCard(cardId);
    }

    public void ScEntrantBuriedCardEvent(int entrant, int cardId)
    {
        // A buried card is recorded on the table, not on the entrant.
        Game.Instance.Table.BuriedCard(entrant, cardId);
    }

    public void ScEntrantVanishCardEvent(int entrant, int beginIndex, int endIndex, int cardId, int resetCardIndex)
    {
        Game.Instance.Entrant(entrant).VanishCard(beginIndex, endIndex, cardId, resetCardIndex);
    }

    public void ScEntrantFinalizeTmpSelect()
    {
        Me.FinalizeTmpSelect();
    }

    public void ScEntrantUntouchableOnEvent()
    {
        // Untouchable on and off both set the same flag on Game, true here and false in the off
        // notice.
        Game.Instance.SetUntouchable(true);
    }

    public void ScEntrantUntouchableOffEvent()
    {
        Game.Instance.SetUntouchable(false);
    }

    public void ScGameDetermineEntrantStep(string uid)
    {
        Logging("ScGameDetermineEntrantStep", uid);
    }

    public void ScEntrantOnCancelAction(int result)
    {
        Logging("ScEntrantOnCancelAction", result);
    }

    public void ScEntrantFinishTmpAction(int result)
    {
        // All selections share this finish notice. The flag set when a dice selection starts sends
        // it to the dice finish once and is then cleared. Example: StartSelectDice and then this
        // notice calls FinishTmpDiceAction; the next finish notice calls FinishTmpAction.
        if (selectingDice)
        {
            selectingDice = false;
            Me.FinishTmpDiceAction();
        }
        else
        {
            Me.FinishTmpAction();
        }
    }

    /// <summary>
    /// モンスターを倒した: 参加者、モンスターのカードID、場の番号 (同じモンスターが2体いても分かるように)、得た勝利点 (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantDefeatMonsterEvent(int entrant, int cardId, int artifactId, int score)
    {
        // artifactId carries the table slot, and that slot is set to card 0 before the player's
        // entrant records the defeat. The flag tells it whether the defeat was the player's own.
        Game.Instance.Table.ChangeCard(0, artifactId);
        Me.DefeatMonster(cardId, artifactId, entrant == Game.Instance.MyIndex);
    }

    public void ScEntrantFailedDefeatMonsterEvent(int entrant, int cardId, int score)
    {
        // The slot is found by card id, so when two identical monsters are on the table the lower
        // slot is passed.
        Me.FailedDefeatMonster(cardId, TableIndex(cardId));
    }

    /// <summary>
    /// アーティファクトの獲得と失敗: 参加者、カードID、場の番号。行動カード (サプライ) は 自分、カードID、サプライの山の番号 (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantGotArtifactEvent(int entrant, int artifactId, int handCoverFlag)
    {
        // handCoverFlag carries the table slot, which is emptied as for a defeated monster. The
        // entrant number and whether it is the player are passed along.
        Game.Instance.Table.ChangeCard(0, handCoverFlag);
        Me.GotArtifact(artifactId, handCoverFlag, entrant, entrant == Game.Instance.MyIndex);
    }

    public void ScEntrantFailedGotArtifactEvent(int entrant, int artifactId, int handCoverFlag)
    {
        // The failure is passed on, and the table slot is left unchanged.
        Me.FailedGotArtifact(artifactId, handCoverFlag);
    }

    public void ScEntrantGotActionEvent(int entrant, int actionId, int handCoverFlag)
    {
        Me.GotAction(actionId, handCoverFlag);
    }

    public void ScEntrantFailedGotActionEvent(int entrant, int actionId, int handCoverFlag)
    {
        Me.FailedGotAction(actionId, handCoverFlag);
    }

    public void ScEntrantUpdateHandEnablementEvent(int[] enablements)
    {
        Me.UpdateHandEnablement(enablements);
    }

    public void ScUpdateGem(int gem)
    {
        // Gems go to the player's avatar, outside the battle models.
        Player.Instance.Avatar.SetGems(gem);
    }

    public void ScEntrantUpdateAttackPointEvent(int entrant, int point)
    {
        // The attack point is stored as BattlePoint on the named entrant.
        Game.Instance.Entrant(entrant).BattlePoint = point;
    }

    public void ScEntrantUpdateActionPointEvent(int entrant, int point)
    {
        Game.Instance.Entrant(entrant).ActionPoint = point;
    }

    public void ScEntrantUpdateSherdPointEvent(int entrant, int point)
    {
        Game.Instance.Entrant(entrant).SherdPoint = point;
    }

    public void ScEntrantUpdateHitPointEvent(int entrant, int point)
    {
        Game.Instance.Entrant(entrant).HP = point;
    }

    /// <summary>
    /// 参加者へのダメージ: 参加者、ダメージ、残りは使わない (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantDamageEvent(int entrant, int pointTable, int pointHand, int pointNextBackAttack, int pointTmpAttack)
    {
        // All four values are forwarded, although by the notice's layout only the first is the
        // damage.
        Game.Instance.Entrant(entrant).Damage(pointTable, pointHand, pointNextBackAttack, pointTmpAttack);
    }

    /// <summary>
    /// ドロップ成功: 参加者、カードID、手札の位置、置き先 (1:場 2:サプライ)、置き先の番号、そのカードの点 (攻撃か購買) (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantDropCardSuccessEvent(int entrant, int cardId, int cardIndex, int distType, int distIndex, int effectFlag)
    {
        // distType chooses the table (1) or the supply (2), distIndex the pile there, and
        // effectFlag carries the card's points.
        Game.Instance.Entrant(entrant).DropCardSucsess(cardId, cardIndex, distType, distIndex, effectFlag);
    }

    /// <summary>
    /// ドロップ失敗: 参加者、カードID、手札に戻すカードの位置 (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantDropCardFailureEvent(int entrant, int cardId, int tableExist)
    {
        // tableExist carries the hand position the card returns to.
        Game.Instance.Entrant(entrant).DropCardFailure(cardId, tableExist);
    }

    public void ScEntrantUpdateCanGetTableEvent(int[] enablements)
    {
        Me.UpdateCanGetTable(enablements);
    }

    public void ScEntrantUpdateCanGetSupplyEvent(int[] enablements)
    {
        Me.UpdateCanGetSupply(enablements);
    }

    public void ScEntrantStartOtherSelectWaitingEvent()
    {
        Logging("ScEntrantStartOtherSelectWaitingEvent");
    }

    public void ScEntrantFinishOtherSelectWaitingEvent()
    {
        Logging("ScEntrantFinishOtherSelectWaitingEvent");
    }

    public void ScEntrantStartTmpSelectFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartTmpSelectFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantStartBuryFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId)
    {
        Me.StartBuryFromHand(oldIds, minTurn, maxTurn, resultId);
    }

    public void ScEntrantSelectTmpCardSuccessEvent(int cardId, int index)
    {
        Me.SelectTmpCardSuccess(cardId, index);
    }

    public void ScEntrantSelectTmpCardFailureEvent(int cardId, int index)
    {
        Me.SelectTmpCardFailure(cardId, index);
    }

    public void ScEntrantClearTmpCardSuccessEvent(int cardId, int index)
    {
        Me.ClearTmpCardSuccess(cardId, index);
    }

    public void ScEntrantClearTmpCardFailureEvent(int cardId, int index)
    {
        Me.ClearTmpCardFailure(cardId, index);
    }

    public void ScEntrantBuryFromHandCardsEvent(int entrant, int[] oldIds, int[] newIds)
    {
        Game.Instance.Entrant(entrant).BuryFromHandCards(oldIds, newIds);
    }

    public void ScEntrantStartSelectDiceEvent(int[] oldIds, int minTurn, int maxTurn)
    {
        // Set before the selection opens, so the later shared finish notice goes to the dice
        // finish.
        selectingDice = true;
        Me.StartSelectDice(oldIds, minTurn, maxTurn);
    }

    public void ScEntrantSelectTmpDiceSuccessEvent(int diceId, int index)
    {
        Me.SelectTmpDiceSuccess(diceId, index);
    }

    public void ScEntrantSelectTmpDiceFailureEvent(int diceId, int index)
    {
        Me.SelectTmpDiceFailure(diceId, index);
    }

    public void ScEntrantClearTmpDiceSuccessEvent(int diceId, int index)
    {
        Me.ClearTmpDiceSuccess(diceId, index);
    }

    public void ScEntrantClearTmpDiceFailureEvent(int diceId, int index)
    {
        Me.ClearTmpDiceFailure(diceId, index);
    }

    public void ScEntrantSelectTmpChoiceSuccessEvent(int index)
    {
        Me.SelectTmpChoiceSuccess(index);
    }

    public void ScEntrantSelectTmpChoiceFailureEvent(int index)
    {
        Me.SelectTmpChoiceFailure(index);
    }

    public void ScEntrantClearTmpChoiceSuccessEvent(int index)
    {
        Me.ClearTmpChoiceSuccess(index);
    }

    public void ScEntrantClearTmpChoiceFailureEvent(int index)
    {
        Me.ClearTmpChoiceFailure(index);
    }

    public void ScEntrantDrawCardEvent(int[] cardIds)
    {
        Me.DrawCardSet(cardIds);
    }

    /// <summary>
    /// サプライの次のカード: カードID、サプライの山の番号、価格 (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantDrawSupplyCardEvent(int[] newCardIds, int[] newCardClassIds, int[] newCardPrices)
    {
        Me.DrawSupplyCardSet(newCardIds, newCardClassIds, newCardPrices);
    }

    /// <summary>
    /// ターン終わりに捨て札へ: 参加者、手札、山に置いたカード (場の山、サプライの山の順)、このターンに得たカード (スタンドインサーバも同じ)
    /// </summary>
    public void ScEntrantClearHandEvent(int entrant, int[] backCards, int[] frontHandCards, int[] backHandCards)
    {
        // backCards is the hand. By the notice's layout, frontHandCards holds the cards placed on
        // piles and backHandCards the cards gained this turn.
        Game.Instance.Entrant(entrant).ClearHand(backCards, frontHandCards, backHandCards);
    }

    public void ScEntrantThrowCardsFromHandEvent(int entrant, int[] frontCards, int[] backCards)
    {
        Game.Instance.Entrant(entrant).ThrowCardsFromHand(frontCards, backCards);
    }

    public void ScEntrantFinishPhaseEvent(int entrant)
    {
        Logging("ScEntrantFinishPhaseEvent", entrant);
    }

    public void ScEntrantCardPowerOnEvent(int entrant, int cardId, int cardIndex, int power)
    {
        Game.Instance.Entrant(entrant).PowerOn(cardId, cardIndex, power);
    }

    public void ScEntrantCardPowerOffEvent(int entrant, int cardId, int cardIndex)
    {
        // cardIndex is not forwarded; the power is switched off by card id alone.
        Game.Instance.Entrant(entrant).PowerOff(cardId);
    }

    public void ScTableCardPowerOnEvent(int cardId, int cardIndex, int power)
    {
        Game.Instance.Table.PowerOn(cardId, cardIndex, power);
    }

    public void ScMatchStartFailed(int errorNo)
    {
        // A failed match start is treated as a plain error number and handled by ScErrorNo.
        ScErrorNo(errorNo);
    }

    /// <summary>
    /// AIへの交代と戻り: resultは参加者の番号 (スタンドインサーバも同じ。交代するのはこのプレイヤーだけ)
    /// </summary>
    public void ScToAi(int result)
    {
        // result is ignored; the player's own index is switched to AI here and back in ScToPlayer.
        BattleController.Instance.PlayerToAI(Game.Instance.MyIndex);
    }

    public void ScToPlayer(int result)
    {
        BattleController.Instance.AIToPlayer(Game.Instance.MyIndex);
    }

    public void ScRentoryOk(int friend, int[] entrant1, string nickname, int[] entrant2, int[] texEn, int[] texRule, int deckCapacity1, int deckCapacity2, int cardUpdateTime, int stepUpdateTime, int[] deck1, int handCapacity1, int[] deck2, int[] bonus1, int[] bonus2, int[] bonus3, int[] medals1, int optionValue, int handCapacity2, int[] medals2, int[] optionList, int maxPlayerRank, int rankPoint)
    {
        Match(friend, entrant1, nickname, entrant2, texEn, texRule, deckCapacity1, deckCapacity2, cardUpdateTime, stepUpdateTime,
            deck1, handCapacity1, deck2, bonus1, bonus2, bonus3, medals1, optionValue, handCapacity2);
    }

    public void ScWasteDecCardEvent(int wasteId)
    {
        Game.Instance.Table.WasteDecCard(wasteId);
    }

    public void ScUpdateAchievementData(int[] iids, int[] partIds, int[] requireProgresses, string idsByte)
    {
        // Achievement notices received during a battle go to the lobby server's handlers.
        LobbyServer.Instance.ScUpdateAchievementData(iids, partIds, requireProgresses, idsByte);
    }

    public void ScUpdateAchievementProgress(int partId, int result, int progressByte)
    {
        LobbyServer.Instance.ScUpdateAchievementProgress(partId, result, progressByte);
    }

    public void ScHandCardsTmpDataUpdate(int[] handCardIds, int[] handCardIndexes, int[] frontHandCardVolatiles, int[] backHandCardVolatiles)
    {
        // The volatile values for hand cards are applied only to the player's own entrant.
        Me.HandCardsTmpDataUpdate(handCardIds, handCardIndexes, frontHandCardVolatiles, backHandCardVolatiles);
    }

    #endregion
}
