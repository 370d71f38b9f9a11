/*
 * Declares every notice and request a battle back end must handle, split by region into Sc methods
 * that take incoming notices and Cs methods that carry the screen's requests. Many notices come in
 * matching groups. The Start*Event methods share one argument shape. Select and clear notices for
 * cards, dice and choices each have a Success and a Failure form. The Cs select, clear and finish
 * requests follow the same split.
 */
using Unlight.Models;

/// <summary>
/// 対戦サーバ (通信の対戦サーバとチュートリアル)。BattleCommandは受け取った知らせをこれに渡し、
/// 対戦画面は要求 (Cs*) をこれに出す
/// </summary>
public interface IBattleServer
{
    #region 対戦サーバからの知らせ (BattleCommandの受信順)

    /// <summary>
    /// ScNegoCert and ScLoginCert share a two-string shape, and ScLoginFail takes nothing.
    /// </summary>
    void ScNegoCert(string str1, string str2);
    void ScLoginCert(string str1, string str2);
    void ScLoginFail();
    /// <summary>
    /// ScErrorNo and ScMatchStartFailed both carry a single error number.
    /// </summary>
    void ScErrorNo(int errorNo);
    void ScKeepAlive();
    /// <summary>
    /// Its long argument list matches ScRentoryOk's exactly, with paired values per side such as
    /// entrant1 and entrant2, deck1 and deck2, handCapacity1 and handCapacity2, and medals1 and
    /// medals2.
    /// </summary>
    void ScMatchOk(int friend, int[] entrant1, string nickname, int[] entrant2, int[] texEn, int[] texRule, int deckCapacity1, int deckCapacity2, int cardUpdateTime, int stepUpdateTime, int[] deck1, int handCapacity1, int[] deck2, int[] bonus1, int[] bonus2, int[] bonus3, int[] medals1, int optionValue, int handCapacity2, int[] medals2, int[] optionList, int maxPlayerRank, int rankPoint);
    void ScGameStart();
    /// <summary>
    /// Takes entrant indexes as an array, so it can name more than one entrant.
    /// </summary>
    void ScGameFinish(int[] entrantIndexes);
    void ScGameDrawPhase(int[] cards, int[] supplyCards);
    void ScGameTurnStart(int order);
    void ScGameOpenCommonDice(int[] commonDices);
    void ScGameStartPlay(int myOrder);
    void ScGameEndPlay();
    void ScGamePurchaseResult();
    void ScGameBattleResult();
    void ScGameClearEntrantsCards();
    void ScGameDrawEntrantsCards();
    void ScGameFinishTurn();
    void ScTableDrawCardsEvent(int[] ids, int[] tableIndexes, int[] supplyIndexes);
    void ScTableUpdateCardsIndexEvent(int[] cards, int[] indexes);
    void ScTableUpdateDiceEvent(int[] ids, int[] sides, int[] indexes);
    void ScTableChangeDiceEvent(int fromIndex, int toIndex);
    void ScTableAddPileCardEvent(int entrant, int tableIndex);
    void ScTableStartPileCardEvent(int entrant);
    void ScTableOpenPileCardEvent(int entrant, int cardId, int cardIndex, int distIndex);
    void ScTableEndPileCardEvent(int entrant);
    void ScTableDamageCardEvent(int entrant, int cardIndex1, int cardIndex2, int entrant2, int damageValue);
    void ScTableUpdateCardHpEvent(int cardIndex, int cardHp);
    void ScSupplyUpdateCardPriceEvent(int cardId, int cardPrice);
    void ScEntrantBuryFromDeckEvent(int[] oldCardIds, int[] newCardIds);
    /// <summary>
    /// This and the following Start*Event methods share the shape (oldIds, minTurn, maxTurn,
    /// resultId), as do ScEntrantStartTmpSelectFromHandEvent and ScEntrantStartBuryFromHandEvent.
    /// </summary>
    void ScEntrantStartCopyFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartAddNextBackCardEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartGetFromWasteCardsEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartBuryFromHandAndGiveCardOtherEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartDrawAndThrowCardEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartThrowFromDeckEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartAddChosenDiceEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    /// <summary>
    /// These three take no arguments, unlike their Start counterparts.
    /// </summary>
    void ScEntrantCopyFromHandCardsEvent();
    void ScEntrantGetFromWasteCardsEvent();
    void ScEntrantChangeHandCardEvent();
    void ScEntrantAddNextBackCardEvent(int entrant, int cardId);
    void ScEntrantHandToNextBackCardEvent(int entrant, int cardId, int dist);
    void ScEntrantGotCardEvent(int entrant, int cardId, int tableCardCount, int supplyCardCount, int nextBackCardCount);
    void ScEntrantGotCardToDeckEvent(int cardId, int dist);
    void ScEntrantThrowCardsFromDeckEvent(int entrant, int[] cards);
    void ScEntrantAddHandCardsEvent(int entrant, int[] cards);
    void ScEntrantDrawNextBackCardsEvent(int entrant, int[] cards);
    void ScEntrantDeadEvent(int entrant);
    /// <summary>
    /// The mod notices come as on, off and active forms, all taking (entrant, modId).
    /// </summary>
    void ScEntrantOnModEvent(int entrant, int modId);
    void ScEntrantOffModEvent(int entrant, int modId);
    void ScEntrantActiveModEvent(int entrant, int modId);
    /// <summary>
    /// Inc, Dec and Buried all take (entrant, cardId).
    /// </summary>
    void ScEntrantIncCardEvent(int entrant, int cardId);
    void ScEntrantDecCardEvent(int entrant, int cardId);
    void ScEntrantBuriedCardEvent(int entrant, int cardId);
    void ScEntrantVanishCardEvent(int entrant, int beginIndex, int endIndex, int cardId, int resetCardIndex);
    void ScEntrantFinalizeTmpSelect();
    void ScEntrantUntouchableOnEvent();
    void ScEntrantUntouchableOffEvent();
    void ScGameDetermineEntrantStep(string uid);
    void ScEntrantOnCancelAction(int result);
    void ScEntrantFinishTmpAction(int result);
    /// <summary>
    /// Defeat, artifact and action notices come in pairs. Each failed form has the same arguments
    /// as its success form, except that the monster failure lacks artifactId.
    /// </summary>
    void ScEntrantDefeatMonsterEvent(int entrant, int cardId, int artifactId, int score);
    void ScEntrantFailedDefeatMonsterEvent(int entrant, int cardId, int score);
    void ScEntrantGotArtifactEvent(int entrant, int artifactId, int handCoverFlag);
    void ScEntrantFailedGotArtifactEvent(int entrant, int artifactId, int handCoverFlag);
    void ScEntrantGotActionEvent(int entrant, int actionId, int handCoverFlag);
    void ScEntrantFailedGotActionEvent(int entrant, int actionId, int handCoverFlag);
    void ScEntrantUpdateHandEnablementEvent(int[] enablements);
    void ScUpdateGem(int gem);
    /// <summary>
    /// The four point notices all take (entrant, point).
    /// </summary>
    void ScEntrantUpdateAttackPointEvent(int entrant, int point);
    void ScEntrantUpdateActionPointEvent(int entrant, int point);
    void ScEntrantUpdateSherdPointEvent(int entrant, int point);
    void ScEntrantUpdateHitPointEvent(int entrant, int point);
    void ScEntrantDamageEvent(int entrant, int pointTable, int pointHand, int pointNextBackAttack, int pointTmpAttack);
    /// <summary>
    /// The success form repeats the arguments of CsEntrantDropCardAction and adds entrant and
    /// effectFlag.
    /// </summary>
    void ScEntrantDropCardSuccessEvent(int entrant, int cardId, int cardIndex, int distType, int distIndex, int effectFlag);
    void ScEntrantDropCardFailureEvent(int entrant, int cardId, int tableExist);
    /// <summary>
    /// Table and supply enablement arrive as int arrays, as hand enablement does.
    /// </summary>
    void ScEntrantUpdateCanGetTableEvent(int[] enablements);
    void ScEntrantUpdateCanGetSupplyEvent(int[] enablements);
    void ScEntrantStartOtherSelectWaitingEvent();
    void ScEntrantFinishOtherSelectWaitingEvent();
    void ScEntrantStartTmpSelectFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    void ScEntrantStartBuryFromHandEvent(int[] oldIds, int minTurn, int maxTurn, int resultId);
    /// <summary>
    /// Success and failure notices for selecting or clearing a tmp card or die carry (id, index).
    /// Choice notices carry only index.
    /// </summary>
    void ScEntrantSelectTmpCardSuccessEvent(int cardId, int index);
    void ScEntrantSelectTmpCardFailureEvent(int cardId, int index);
    void ScEntrantClearTmpCardSuccessEvent(int cardId, int index);
    void ScEntrantClearTmpCardFailureEvent(int cardId, int index);
    void ScEntrantBuryFromHandCardsEvent(int entrant, int[] oldIds, int[] newIds);
    /// <summary>
    /// The dice selection start has no resultId, unlike the card start events.
    /// </summary>
    void ScEntrantStartSelectDiceEvent(int[] oldIds, int minTurn, int maxTurn);
    void ScEntrantSelectTmpDiceSuccessEvent(int diceId, int index);
    void ScEntrantSelectTmpDiceFailureEvent(int diceId, int index);
    void ScEntrantClearTmpDiceSuccessEvent(int diceId, int index);
    void ScEntrantClearTmpDiceFailureEvent(int diceId, int index);
    void ScEntrantSelectTmpChoiceSuccessEvent(int index);
    void ScEntrantSelectTmpChoiceFailureEvent(int index);
    void ScEntrantClearTmpChoiceSuccessEvent(int index);
    void ScEntrantClearTmpChoiceFailureEvent(int index);
    void ScEntrantDrawCardEvent(int[] cardIds);
    void ScEntrantDrawSupplyCardEvent(int[] newCardIds, int[] newCardClassIds, int[] newCardPrices);
    void ScEntrantClearHandEvent(int entrant, int[] backCards, int[] frontHandCards, int[] backHandCards);
    void ScEntrantThrowCardsFromHandEvent(int entrant, int[] frontCards, int[] backCards);
    void ScEntrantFinishPhaseEvent(int entrant);
    void ScEntrantCardPowerOnEvent(int entrant, int cardId, int cardIndex, int power);
    void ScEntrantCardPowerOffEvent(int entrant, int cardId, int cardIndex);
    void ScTableCardPowerOnEvent(int cardId, int cardIndex, int power);
    void ScMatchStartFailed(int errorNo);
    /// <summary>
    /// ScToAi and ScToPlayer carry only a result number.
    /// </summary>
    void ScToAi(int result);
    void ScToPlayer(int result);
    /// <summary>
    /// Same arguments as ScMatchOk, so one handler can serve both.
    /// </summary>
    void ScRentoryOk(int friend, int[] entrant1, string nickname, int[] entrant2, int[] texEn, int[] texRule, int deckCapacity1, int deckCapacity2, int cardUpdateTime, int stepUpdateTime, int[] deck1, int handCapacity1, int[] deck2, int[] bonus1, int[] bonus2, int[] bonus3, int[] medals1, int optionValue, int handCapacity2, int[] medals2, int[] optionList, int maxPlayerRank, int rankPoint);
    void ScWasteDecCardEvent(int wasteId);
    /// <summary>
    /// idsByte arrives as a string, while ScUpdateAchievementProgress takes progressByte as an int.
    /// </summary>
    void ScUpdateAchievementData(int[] iids, int[] partIds, int[] requireProgresses, string idsByte);
    void ScUpdateAchievementProgress(int partId, int result, int progressByte);
    void ScHandCardsTmpDataUpdate(int[] handCardIds, int[] handCardIndexes, int[] frontHandCardVolatiles, int[] backHandCardVolatiles);

    #endregion

    #region 対戦画面からの要求

    /// <summary>
    /// CsBattleStart carries a room ID, while CsBattleOk and CsSetReady take nothing.
    /// </summary>
    void CsBattleStart(int roomId);
    void CsBattleOk();
    /// <summary>
    /// The supply, table and battle table actions take (cardId, index), and the drop action adds
    /// distType and distIndex.
    /// </summary>
    void CsEntrantDropCardAction(int cardId, int cardIndex, int distType, int distIndex);
    void CsEntrantGetSupplyAction(int cardId, int index);
    void CsEntrantGetTableAction(int cardId, int index);
    void CsEntrantBattleTableAction(int cardId, int index);
    void CsEntrantOnCancelAction();
    /// <summary>
    /// Select and clear requests take (id, index) for cards and dice and only index for choices.
    /// Each kind has its own Finish request.
    /// </summary>
    void CsEntrantSelectTmpCard(int cardId, int index);
    void CsEntrantClearTmpCard(int cardId, int index);
    void CsEntrantFinishTmpSelectCard();
    void CsEntrantSelectTmpDice(int diceId, int index);
    void CsEntrantClearTmpDice(int diceId, int index);
    void CsEntrantFinishTmpSelectDice();
    void CsEntrantSelectTmpChoice(int index);
    void CsEntrantClearTmpChoice(int index);
    void CsEntrantFinishTmpSelectChoice();
    void CsSetReady();
    /// <summary>
    /// CsLogOut takes no arguments.
    /// </summary>
    void CsLogOut();

    #endregion
}
