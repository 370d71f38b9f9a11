/*
 * Encodes outgoing battle messages and decodes incoming ones. Every Cs method records its command
 * label through MainController.Instance.SetCommand, then fills an array of byte pieces that starts
 * with a two-byte message number, and joins them with the inherited Combine into the bytes it
 * returns; no method here sends anything. The constructor adds every Sc handler to the inherited
 * receiveCommands list. Each handler reads fields from its byte array at offsets built from
 * lengths it read earlier, then passes the decoded values to the method of the same name on
 * BattleServerSwitcher.Instance. Multi-byte numbers travel most significant byte first in both
 * directions.
 */
using System;

namespace Unlight.Network
{
    /// <summary>
    /// Inherits receiveCommands and Combine from Command. Apart from filling receiveCommands in the
    /// constructor, no method here writes a field of this class, so each Cs builder depends only on
    /// its arguments and each Sc decoder only on the byte array it is given. Builders and decoders
    /// can therefore be called in any order and any number of times without preparing the object in
    /// between.
    /// </summary>
    public class BattleCommand : Command
    {
        /// <summary>
        /// The base constructor runs before these Add calls, so whatever Command prepares for
        /// receiveCommands is in place first. Each private Sc method is passed as a method group,
        /// which the compiler turns into a delegate of the list's element type. Nothing else in
        /// this class calls the handlers, so the list is the only route by which incoming bytes
        /// reach them.
        /// </summary>
        public BattleCommand()
            : base()
        {
            // Handlers are appended in exactly this sequence, one Add per incoming message kind,
            // so each handler's position in receiveCommands follows this listing. Inserting,
            // removing or moving a line here shifts the position of every handler after it, while
            // adding a new decoder without a matching Add leaves it unreachable.
            receiveCommands.Add(ScNegoCert);
            receiveCommands.Add(ScLoginCert);
            receiveCommands.Add(ScLoginFail);
            receiveCommands.Add(ScErrorNo);
            receiveCommands.Add(ScKeepAlive);
            receiveCommands.Add(ScMatchOk);
            receiveCommands.Add(ScGameStart);
            receiveCommands.Add(ScGameFinish);
            receiveCommands.Add(ScGameDrawPhase);
            receiveCommands.Add(ScGameTurnStart);
            receiveCommands.Add(ScGameOpenCommonDice);
            receiveCommands.Add(ScGameStartPlay);
            receiveCommands.Add(ScGameEndPlay);
            receiveCommands.Add(ScGamePurchaseResult);
            receiveCommands.Add(ScGameBattleResult);
            receiveCommands.Add(ScGameClearEntrantsCards);
            receiveCommands.Add(ScGameDrawEntrantsCards);
            receiveCommands.Add(ScGameFinishTurn);
            receiveCommands.Add(ScTableDrawCardsEvent);
            receiveCommands.Add(ScTableUpdateCardsIndexEvent);
            receiveCommands.Add(ScTableUpdateDiceEvent);
            receiveCommands.Add(ScTableChangeDiceEvent);
            receiveCommands.Add(ScTableAddPileCardEvent);
            receiveCommands.Add(ScTableStartPileCardEvent);
            receiveCommands.Add(ScTableOpenPileCardEvent);
            receiveCommands.Add(ScTableEndPileCardEvent);
            receiveCommands.Add(ScTableDamageCardEvent);
            receiveCommands.Add(ScTableUpdateCardHpEvent);
            receiveCommands.Add(ScSupplyUpdateCardPriceEvent);
            receiveCommands.Add(ScEntrantBuryFromDeckEvent);
            receiveCommands.Add(ScEntrantStartCopyFromHandEvent);
            receiveCommands.Add(ScEntrantStartAddNextBackCardEvent);
            receiveCommands.Add(ScEntrantStartGetFromWasteCardsEvent);
            receiveCommands.Add(ScEntrantStartBuryFromHandAndGiveCardOtherEvent);
            receiveCommands.Add(ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent);
            receiveCommands.Add(ScEntrantStartDrawAndThrowCardEvent);
            receiveCommands.Add(ScEntrantStartThrowFromDeckEvent);
            receiveCommands.Add(ScEntrantStartAddChosenDiceEvent);
            receiveCommands.Add(ScEntrantCopyFromHandCardsEvent);
            receiveCommands.Add(ScEntrantGetFromWasteCardsEvent);
            receiveCommands.Add(ScEntrantChangeHandCardEvent);
            receiveCommands.Add(ScEntrantAddNextBackCardEvent);
            receiveCommands.Add(ScEntrantHandToNextBackCardEvent);
            receiveCommands.Add(ScEntrantGotCardEvent);
            receiveCommands.Add(ScEntrantGotCardToDeckEvent);
            receiveCommands.Add(ScEntrantThrowCardsFromDeckEvent);
            receiveCommands.Add(ScEntrantAddHandCardsEvent);
            receiveCommands.Add(ScEntrantDrawNextBackCardsEvent);
            receiveCommands.Add(ScEntrantDeadEvent);
            receiveCommands.Add(ScEntrantOnModEvent);
            receiveCommands.Add(ScEntrantOffModEvent);
            receiveCommands.Add(ScEntrantActiveModEvent);
            receiveCommands.Add(ScEntrantIncCardEvent);
            receiveCommands.Add(ScEntrantDecCardEvent);
            receiveCommands.Add(ScEntrantBuriedCardEvent);
            receiveCommands.Add(ScEntrantVanishCardEvent);
            receiveCommands.Add(ScEntrantFinalizeTmpSelect);
            receiveCommands.Add(ScEntrantUntouchableOnEvent);
            receiveCommands.Add(ScEntrantUntouchableOffEvent);
            receiveCommands.Add(ScGameDetermineEntrantStep);
            receiveCommands.Add(ScEntrantOnCancelAction);
            receiveCommands.Add(ScEntrantFinishTmpAction);
            receiveCommands.Add(ScEntrantDefeatMonsterEvent);
            receiveCommands.Add(ScEntrantFailedDefeatMonsterEvent);
            receiveCommands.Add(ScEntrantGotArtifactEvent);
            receiveCommands.Add(ScEntrantFailedGotArtifactEvent);
            receiveCommands.Add(ScEntrantGotActionEvent);
            receiveCommands.Add(ScEntrantFailedGotActionEvent);
            receiveCommands.Add(ScEntrantUpdateHandEnablementEvent);
            receiveCommands.Add(ScUpdateGem);
            receiveCommands.Add(ScEntrantUpdateAttackPointEvent);
            receiveCommands.Add(ScEntrantUpdateActionPointEvent);
            receiveCommands.Add(ScEntrantUpdateSherdPointEvent);
            receiveCommands.Add(ScEntrantUpdateHitPointEvent);
            receiveCommands.Add(ScEntrantDamageEvent);
            receiveCommands.Add(ScEntrantDropCardSuccessEvent);
            receiveCommands.Add(ScEntrantDropCardFailureEvent);
            receiveCommands.Add(ScEntrantUpdateCanGetTableEvent);
            receiveCommands.Add(ScEntrantUpdateCanGetSupplyEvent);
            receiveCommands.Add(ScEntrantStartOtherSelectWaitingEvent);
            receiveCommands.Add(ScEntrantFinishOtherSelectWaitingEvent);

            // The blank lines and group comments only aid reading. The list itself sees one
            // unbroken sequence, so the tmp-card selection handlers below continue directly after
            // ScEntrantFinishOtherSelectWaitingEvent.
            receiveCommands.Add(ScEntrantStartTmpSelectFromHandEvent);
            receiveCommands.Add(ScEntrantStartBuryFromHandEvent);
            receiveCommands.Add(ScEntrantSelectTmpCardSuccessEvent);
            receiveCommands.Add(ScEntrantSelectTmpCardFailureEvent);
            receiveCommands.Add(ScEntrantClearTmpCardSuccessEvent);
            receiveCommands.Add(ScEntrantClearTmpCardFailureEvent);
            receiveCommands.Add(ScEntrantBuryFromHandCardsEvent);
        
            // Dice selection handlers. Their decoders read the dice id as a single byte, which
            // matches the single byte that CsEntrantSelectTmpDice and CsEntrantClearTmpDice write
            // for diceId.
            receiveCommands.Add(ScEntrantStartSelectDiceEvent);
            receiveCommands.Add(ScEntrantSelectTmpDiceSuccessEvent);
            receiveCommands.Add(ScEntrantSelectTmpDiceFailureEvent);
            receiveCommands.Add(ScEntrantClearTmpDiceSuccessEvent);
            receiveCommands.Add(ScEntrantClearTmpDiceFailureEvent);
        
            // The choice handlers carry only a one-byte index, the same field that
            // CsEntrantSelectTmpChoice and CsEntrantClearTmpChoice send after their message
            // numbers.
            receiveCommands.Add(ScEntrantSelectTmpChoiceSuccessEvent);
            receiveCommands.Add(ScEntrantSelectTmpChoiceFailureEvent);
            receiveCommands.Add(ScEntrantClearTmpChoiceSuccessEvent);
            receiveCommands.Add(ScEntrantClearTmpChoiceFailureEvent);
            receiveCommands.Add(ScEntrantDrawCardEvent);
            receiveCommands.Add(ScEntrantDrawSupplyCardEvent);
            receiveCommands.Add(ScEntrantClearHandEvent);
            receiveCommands.Add(ScEntrantThrowCardsFromHandEvent);
            receiveCommands.Add(ScEntrantFinishPhaseEvent);

            // power
            receiveCommands.Add(ScEntrantCardPowerOnEvent);
            // The entrant power-on decoder reads a card id, a one-byte card index and a four-byte
            // power value, while the power-off decoder stops after the card index. The table
            // variant registered next has no entrant byte, so all of its offsets are one lower.
            receiveCommands.Add(ScEntrantCardPowerOffEvent);
            receiveCommands.Add(ScTableCardPowerOnEvent);

            // matching
            receiveCommands.Add(ScMatchStartFailed);
            // ScToAi and ScToPlayer each pass on only the first byte of their payload as a result
            // value from 0 to 255.
            receiveCommands.Add(ScToAi);
            receiveCommands.Add(ScToPlayer);
            // ScRentoryOk decodes exactly the same field sequence as ScMatchOk, so any change to
            // the order or width of one field has to be made in both decoders.
            receiveCommands.Add(ScRentoryOk);
            receiveCommands.Add(ScWasteDecCardEvent);
            receiveCommands.Add(ScUpdateAchievementData);
            receiveCommands.Add(ScUpdateAchievementProgress);

            // 一時的なデータ更新
            receiveCommands.Add(ScHandCardsTmpDataUpdate);
        }

        /// <summary>
        /// Builds a six-byte message: message number 0 as a two-byte short, then uid as a four-byte
        /// int, both with the most significant byte first.
        /// </summary>
        public byte[] CsNegotiation(int uid)
        {
            // Each builder records a "Battle:" label naming itself before any message bytes exist.
            // The label therefore reflects the last message built, whether or not the caller goes
            // on to send the returned bytes.
            MainController.Instance.SetCommand("Battle:CsNegotiation");

            byte[][] buffers = new byte[2][];

            // BitConverter.GetBytes on a short gives two bytes in host order. For message number 0
            // both bytes are zero, so the result is 00 00 on any host.
            byte[] pno = BitConverter.GetBytes((short)0);
            // On little-endian hosts GetBytes puts the least significant byte first, so reversing
            // gives network order. Big-endian hosts already produce that order and skip the
            // reverse. For message number 6 the little-endian result 06 00 becomes 00 06.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            // uid 258 gives 02 01 00 00 on a little-endian host and 00 00 01 02 after the reverse.
            // Negative uids go out in two's complement, so -1 becomes FF FF FF FF.
            byte[] uidBytes = BitConverter.GetBytes(uid);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(uidBytes);
            buffers[1] = uidBytes;

            // Combine receives the pieces in index order, so buffers[0] must hold the message
            // number for it to lead the result, and each later slot must be filled before this
            // call.
            return Combine(buffers);
        }

        /// <summary>
        /// Builds message number 1 followed by two length-prefixed strings, ok first and then
        /// cryptedSign. Each string is sent as a two-byte big-endian count of its converted bytes,
        /// followed by the bytes that UTF8.StringToByteArray returns.
        /// </summary>
        public byte[] CsLogin(string ok, string cryptedSign)
        {
            MainController.Instance.SetCommand("Battle:CsLogin");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)1);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            // The prefix counts converted bytes, not characters, so it is taken from
            // okBytes.Length after the conversion rather than from ok.Length.
            byte[] okBytes = UTF8.StringToByteArray(ok);
            // The count is cast to short. In an unchecked context any length above 32767 wraps to
            // a negative value, so only strings of up to 32767 converted bytes get a prefix equal
            // to their length. A five-byte string gets the prefix 00 05.
            byte[] okLenBytes = BitConverter.GetBytes((short)okBytes.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(okLenBytes);
            // Prefix and body are joined first so each string fills one slot of buffers. When ok
            // converts to three bytes, the final message starts 00 01 00 03 and those three bytes
            // follow.
            buffers[1] = Combine(new byte[][] { okLenBytes, okBytes });

            // cryptedSign follows the same two-byte prefix rule and comes after the ok string, so
            // a reader must consume the whole ok field before it can find where the sign starts.
            byte[] signBytes = UTF8.StringToByteArray(cryptedSign);
            byte[] signLenBytes = BitConverter.GetBytes((short)signBytes.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(signLenBytes);
            buffers[2] = Combine(new byte[][] { signLenBytes, signBytes });

            return Combine(buffers);
        }

        /// <summary>
        /// Logout takes no arguments, so the message is just the two bytes 00 02.
        /// </summary>
        public byte[] CsLogout()
        {
            MainController.Instance.SetCommand("Battle:CsLogout");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Keep-alive is message number 3 with no body, the two bytes 00 03.
        /// </summary>
        public byte[] CsKeepAlive()
        {
            MainController.Instance.SetCommand("Battle:CsKeepAlive");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)3);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Message number 4 followed by roomId as a four-byte big-endian int, six bytes in total.
        /// CsReentry uses the same shape under number 21.
        /// </summary>
        public byte[] CsBattleStart(int roomId)
        {
            MainController.Instance.SetCommand("Battle:CsBattleStart");

            byte[][] buffers = new byte[2][];

            byte[] pno = BitConverter.GetBytes((short)4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] roomIdBytes = BitConverter.GetBytes(roomId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(roomIdBytes);
            buffers[1] = roomIdBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Message number 5 with no body, the two bytes 00 05.
        /// </summary>
        public byte[] CsBattleOk()
        {
            MainController.Instance.SetCommand("Battle:CsBattleOk");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)5);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Builds a nine-byte message: number 6, cardId as four bytes, then cardIndex, distType and
        /// distIndex as one byte each. Only cardId keeps its full int range. The other three arrive
        /// unchanged only if they lie between 0 and 255.
        /// </summary>
        public byte[] CsEntrantDropCardAction(int cardId, int cardIndex, int distType, int distIndex)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantDropCardAction");

            byte[][] buffers = new byte[5][];

            byte[] pno = BitConverter.GetBytes((short)6);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            // Casting to byte keeps only the low eight bits in an unchecked context, so a
            // cardIndex of 300 goes out as 44 and -1 goes out as 255.
            byte[] cardIndexBytes = new byte[1] { (byte)cardIndex };
            // Array.Reverse on a one-element array leaves it unchanged, so these single bytes are
            // written the same way on every host.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIndexBytes);
            buffers[2] = cardIndexBytes;

            byte[] distTypeBytes = new byte[1] { (byte)distType };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(distTypeBytes);
            buffers[3] = distTypeBytes;

            byte[] distIndexBytes = new byte[1] { (byte)distIndex };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(distIndexBytes);
            buffers[4] = distIndexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Builds a seven-byte message: number 7, cardId as four bytes and index as one byte.
        /// CsEntrantGetTableAction, CsEntrantBattleTableAction, CsEntrantSelectTmpCard and
        /// CsEntrantClearTmpCard share this layout and differ only in their message numbers.
        /// </summary>
        public byte[] CsEntrantGetSupplyAction(int cardId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantGetSupplyAction");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)7);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Same layout as CsEntrantGetSupplyAction under message number 8. An index outside 0 to
        /// 255 is reduced to its low byte before it is sent.
        /// </summary>
        public byte[] CsEntrantGetTableAction(int cardId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantGetTableAction");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)8);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Message number 9 with the card id and one-byte index layout. For cardId 5 and index 2
        /// the bytes are 00 09 00 00 00 05 02.
        /// </summary>
        public byte[] CsEntrantBattleTableAction(int cardId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantBattleTableAction");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)9);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 10 with cardId and index. The incoming ScEntrantSelectTmpCardSuccessEvent and
        /// failure decoders read a four-byte card id followed by a one-byte index, the same order
        /// and widths used here.
        /// </summary>
        public byte[] CsEntrantSelectTmpCard(int cardId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantSelectTmpCard");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)10);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 11 with the same cardId-plus-index body as CsEntrantSelectTmpCard, so the two
        /// messages are told apart only by their message numbers.
        /// </summary>
        public byte[] CsEntrantClearTmpCard(int cardId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantClearTmpCard");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)11);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] cardIdBytes = BitConverter.GetBytes(cardId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            buffers[1] = cardIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 12 with no body, the two bytes 00 0C.
        /// </summary>
        public byte[] CsEntrantFinishTmpSelectCard()
        {
            MainController.Instance.SetCommand("Battle:CsEntrantFinishTmpSelectCard");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)12);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// The whole message is four bytes: number 13, then diceId and index as one byte each.
        /// Unlike card ids, diceId is not sent as four bytes, so only ids from 0 to 255 arrive
        /// intact.
        /// </summary>
        public byte[] CsEntrantSelectTmpDice(int diceId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantSelectTmpDice");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)13);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] diceIdBytes = new byte[1] { (byte)diceId };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(diceIdBytes);
            buffers[1] = diceIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 14 with the same two single-byte fields as CsEntrantSelectTmpDice. diceId 3 and
        /// index 1 give 00 0E 03 01.
        /// </summary>
        public byte[] CsEntrantClearTmpDice(int diceId, int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantClearTmpDice");

            byte[][] buffers = new byte[3][];

            byte[] pno = BitConverter.GetBytes((short)14);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] diceIdBytes = new byte[1] { (byte)diceId };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(diceIdBytes);
            buffers[1] = diceIdBytes;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[2] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 15 with no body, two bytes in all.
        /// </summary>
        public byte[] CsEntrantFinishTmpSelectDice()
        {
            MainController.Instance.SetCommand("Battle:CsEntrantFinishTmpSelectDice");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)15);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 16 followed by one index byte, three bytes in all. For index 2 the message is 00
        /// 10 02.
        /// </summary>
        public byte[] CsEntrantSelectTmpChoice(int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantSelectTmpChoice");

            byte[][] buffers = new byte[2][];

            byte[] pno = BitConverter.GetBytes((short)16);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[1] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 17 with the same single index byte as CsEntrantSelectTmpChoice.
        /// </summary>
        public byte[] CsEntrantClearTmpChoice(int index)
        {
            MainController.Instance.SetCommand("Battle:CsEntrantClearTmpChoice");

            byte[][] buffers = new byte[2][];

            byte[] pno = BitConverter.GetBytes((short)17);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] indexBytes = new byte[1] { (byte)index };
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexBytes);
            buffers[1] = indexBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 18 with no body.
        /// </summary>
        public byte[] CsEntrantFinishTmpSelectChoice()
        {
            MainController.Instance.SetCommand("Battle:CsEntrantFinishTmpSelectChoice");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)18);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 19 with no body. The incoming decoder of the same name, ScEntrantOnCancelAction,
        /// reads a single result byte.
        /// </summary>
        public byte[] CsEntrantOnCancelAction()
        {
            MainController.Instance.SetCommand("Battle:CsEntrantOnCancelAction");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)19);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 20 with no body, the two bytes 00 14.
        /// </summary>
        public byte[] CsSetReady()
        {
            MainController.Instance.SetCommand("Battle:CsSetReady");

            byte[][] buffers = new byte[1][];

            byte[] pno = BitConverter.GetBytes((short)20);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            return Combine(buffers);
        }

        /// <summary>
        /// Number 21 followed by roomId as four big-endian bytes, the same shape as CsBattleStart.
        /// Room 1 gives 00 15 00 00 00 01.
        /// </summary>
        public byte[] CsReentry(int roomId)
        {
            MainController.Instance.SetCommand("Battle:CsReentry");

            byte[][] buffers = new byte[2][];

            byte[] pno = BitConverter.GetBytes((short)21);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pno);
            buffers[0] = pno;

            byte[] roomIdBytes = BitConverter.GetBytes(roomId);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(roomIdBytes);
            buffers[1] = roomIdBytes;

            return Combine(buffers);
        }

        /// <summary>
        /// Checks each length prefix read from incoming data before the decoder allocates an array
        /// or reads a string. length is the element count from the wire, and elementSize is 1 for
        /// string byte counts or 4 for int lists. The count is rejected if that many elements could
        /// not fit in the whole buffer. Because the comparison is unsigned, a prefix such as FF FF
        /// FF FF is refused here and never becomes a negative array size.
        /// </summary>
        private static int CheckedLength(uint length, int elementSize, byte[] ba)
        {
            // ba.Length / elementSize is the largest element count the buffer could hold. A
            // 20-byte buffer allows 5 ints or 20 bytes, so a prefix of 6 with size 4 throws
            // ArgumentOutOfRangeException, while 5 passes. The bound ignores where the elements
            // begin, so a count that passes can still run past the end, and then the later
            // Buffer.BlockCopy or string read is what throws.
            if (length > (uint)(ba.Length / elementSize))
                throw new ArgumentOutOfRangeException("length");
            // After the check, length is no larger than ba.Length, so the cast cannot wrap. A
            // count checked with elementSize 4 and multiplied by 4 for byte offsets also stays
            // within ba.Length.
            return (int)length;
        }

        /// <summary>
        /// Reads two strings, each preceded by a four-byte unsigned big-endian byte count, and
        /// passes them to BattleServerSwitcher.Instance.ScNegoCert. The second count follows the
        /// first string directly, so its position depends on str1Len.
        /// </summary>
        private void ScNegoCert(byte[] ba)
        {
            byte[] str1LenBytes = new byte[4];
            // The four bytes are copied into a scratch array so they can be reversed without
            // changing ba. Every multi-byte field in the handlers below is read the same way.
            Buffer.BlockCopy(ba, 0, str1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(str1LenBytes);
            // Incoming string counts are four bytes wide, while CsLogin writes two-byte counts, so
            // strings do not use the same format in both directions.
            int str1Len = CheckedLength(BitConverter.ToUInt32(str1LenBytes, 0), 1, ba);
            string str1 = UTF8.ByteArrayToString(ba, 4, str1Len);
            byte[] str2LenBytes = new byte[4];
            // The second count starts at 4 + str1Len. When str1Len is 3, the first string fills
            // bytes 4 to 6 and the second count fills bytes 7 to 10.
            Buffer.BlockCopy(ba, 4 + str1Len, str2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(str2LenBytes);
            int str2Len = CheckedLength(BitConverter.ToUInt32(str2LenBytes, 0), 1, ba);
            // str2 starts after both counts and the first string, at 4 + str1Len + 4. With str1Len
            // 3 and str2Len 2 that is bytes 11 and 12, thirteen bytes in all.
            string str2 = UTF8.ByteArrayToString(ba, 4 + str1Len + 4, str2Len);

            BattleServerSwitcher.Instance.ScNegoCert(str1, str2);
        }

        /// <summary>
        /// Uses the same two-string layout as ScNegoCert and passes both strings to ScLoginCert. An
        /// offset change in one of these two decoders has to be matched in the other.
        /// </summary>
        private void ScLoginCert(byte[] ba)
        {
            byte[] str1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, str1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(str1LenBytes);
            int str1Len = CheckedLength(BitConverter.ToUInt32(str1LenBytes, 0), 1, ba);
            string str1 = UTF8.ByteArrayToString(ba, 4, str1Len);
            byte[] str2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + str1Len, str2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(str2LenBytes);
            int str2Len = CheckedLength(BitConverter.ToUInt32(str2LenBytes, 0), 1, ba);
            string str2 = UTF8.ByteArrayToString(ba, 4 + str1Len + 4, str2Len);

            BattleServerSwitcher.Instance.ScLoginCert(str1, str2);
        }

        /// <summary>
        /// The payload is ignored, and the forwarded call takes no arguments.
        /// </summary>
        private void ScLoginFail(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScLoginFail();
        }

        /// <summary>
        /// Reads one signed four-byte big-endian int from offset 0. Bytes after the fourth are
        /// ignored, and a payload shorter than four bytes makes BlockCopy throw.
        /// </summary>
        private void ScErrorNo(byte[] ba)
        {
            byte[] errorNoBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, errorNoBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(errorNoBytes);
            int errorNo = BitConverter.ToInt32(errorNoBytes, 0);

            BattleServerSwitcher.Instance.ScErrorNo(errorNo);
        }

        /// <summary>
        /// Ignores its payload and forwards a keep-alive notice with no arguments.
        /// </summary>
        private void ScKeepAlive(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScKeepAlive();
        }

        /// <summary>
        /// Decodes the longest payload here, a run of variable-length fields with no offsets on the
        /// wire, so each field's position is the sum of all earlier field sizes. The order is: a
        /// friend byte, the entrant1 ints, the nickname string, entrant2, texEn and texRule ints,
        /// four single bytes, deck1 ints, a handCapacity1 byte, deck2, bonus1 to bonus3 and medals1
        /// ints, an optionValue int, a handCapacity2 byte, medals2 and optionList ints, then the
        /// maxPlayerRank and rankPoint ints.
        /// </summary>
        private void ScMatchOk(byte[] ba)
        {
            // friend is one unsigned byte from 0 to 255. It shifts every later field by one, which
            // is why the first count is read at offset 1 and the first list element at offset 5.
            int friend = ba[0];
            byte[] entrant1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, entrant1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(entrant1LenBytes);
            // Each int list is a four-byte count followed by that many four-byte values. The count
            // is checked with element size 4, so it cannot exceed a quarter of the payload length.
            int entrant1Len = CheckedLength(BitConverter.ToUInt32(entrant1LenBytes, 0), 4, ba);
            int[] entrant1 = new int[entrant1Len];
            // One four-byte scratch array is reused by every loop in this method. Each iteration
            // overwrites all four bytes before reversing them, so no value carries over into the
            // next element.
            byte[] intByte = new byte[4];
            for (int i = 0; i < entrant1Len; i++)
            {
                // Element i of entrant1 starts at 5 + i * 4. With two elements they fill bytes 5
                // to 12.
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                entrant1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] nicknameLenBytes = new byte[4];
            // The nickname count follows the last entrant1 element at 5 + entrant1Len * 4, which
            // is offset 13 when entrant1 has two elements.
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4, nicknameLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(nicknameLenBytes);
            int nicknameLen = CheckedLength(BitConverter.ToUInt32(nicknameLenBytes, 0), 1, ba);
            // With nicknameLen 4 the string fills bytes 17 to 20, and the entrant2 count starts at
            // offset 21.
            string nickname = UTF8.ByteArrayToString(ba, 5 + entrant1Len * 4 + 4, nicknameLen);
            byte[] entrant2LenBytes = new byte[4];
            // From here on, every offset repeats the full sum of earlier sizes instead of keeping
            // a running position. Inserting a field therefore means adding its size to each later
            // expression in this method and in ScRentoryOk.
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen, entrant2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(entrant2LenBytes);
            int entrant2Len = CheckedLength(BitConverter.ToUInt32(entrant2LenBytes, 0), 4, ba);
            int[] entrant2 = new int[entrant2Len];
            for (int i = 0; i < entrant2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                entrant2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] texEnLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4, texEnLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(texEnLenBytes);
            // texEn and texRule are ordinary int lists, each a count followed by its values,
            // placed one after the other after entrant2.
            int texEnLen = CheckedLength(BitConverter.ToUInt32(texEnLenBytes, 0), 4, ba);
            int[] texEn = new int[texEnLen];
            for (int i = 0; i < texEnLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                texEn[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] texRuleLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4, texRuleLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(texRuleLenBytes);
            int texRuleLen = CheckedLength(BitConverter.ToUInt32(texRuleLenBytes, 0), 4, ba);
            int[] texRule = new int[texRuleLen];
            for (int i = 0; i < texRuleLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                texRule[i] = BitConverter.ToInt32(intByte, 0);
            }
            // Four single bytes follow texRule: deckCapacity1, deckCapacity2, cardUpdateTime and
            // stepUpdateTime, each from 0 to 255. Reading ba directly by index throws
            // IndexOutOfRangeException if the payload ends early.
            int deckCapacity1 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4];
            int deckCapacity2 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1];
            int cardUpdateTime = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1];
            int stepUpdateTime = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1];
            byte[] deck1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1, deck1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(deck1LenBytes);
            // The deck1 count comes right after those four bytes, four bytes past the end of
            // texRule, and the deck1 elements start four bytes after the count.
            int deck1Len = CheckedLength(BitConverter.ToUInt32(deck1LenBytes, 0), 4, ba);
            int[] deck1 = new int[deck1Len];
            for (int i = 0; i < deck1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                deck1[i] = BitConverter.ToInt32(intByte, 0);
            }
            // handCapacity1 is a single byte between deck1 and deck2, which is why every later
            // offset carries an extra + 1 after deck1Len * 4.
            int handCapacity1 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4];
            byte[] deck2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1, deck2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(deck2LenBytes);
            int deck2Len = CheckedLength(BitConverter.ToUInt32(deck2LenBytes, 0), 4, ba);
            int[] deck2 = new int[deck2Len];
            for (int i = 0; i < deck2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                deck2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4, bonus1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus1LenBytes);
            // bonus1, bonus2 and bonus3 follow deck2 as three separate int lists, each with its
            // own count, so an empty bonus list still takes four bytes for its zero count.
            int bonus1Len = CheckedLength(BitConverter.ToUInt32(bonus1LenBytes, 0), 4, ba);
            int[] bonus1 = new int[bonus1Len];
            for (int i = 0; i < bonus1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4, bonus2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus2LenBytes);
            int bonus2Len = CheckedLength(BitConverter.ToUInt32(bonus2LenBytes, 0), 4, ba);
            int[] bonus2 = new int[bonus2Len];
            for (int i = 0; i < bonus2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus3LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4, bonus3LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus3LenBytes);
            int bonus3Len = CheckedLength(BitConverter.ToUInt32(bonus3LenBytes, 0), 4, ba);
            int[] bonus3 = new int[bonus3Len];
            for (int i = 0; i < bonus3Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus3[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] medals1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4, medals1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(medals1LenBytes);
            int medals1Len = CheckedLength(BitConverter.ToUInt32(medals1LenBytes, 0), 4, ba);
            int[] medals1 = new int[medals1Len];
            for (int i = 0; i < medals1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                medals1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] optionValueBytes = new byte[4];
            // optionValue is a plain signed int with no count, placed right after the last medals1
            // element.
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4, optionValueBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(optionValueBytes);
            int optionValue = BitConverter.ToInt32(optionValueBytes, 0);
            // handCapacity2 is the single byte after optionValue. That explains the + 4 before it
            // here and the + 1 added to every later offset.
            int handCapacity2 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4];
            byte[] medals2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1, medals2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(medals2LenBytes);
            int medals2Len = CheckedLength(BitConverter.ToUInt32(medals2LenBytes, 0), 4, ba);
            int[] medals2 = new int[medals2Len];
            for (int i = 0; i < medals2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                medals2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] optionListLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4, optionListLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(optionListLenBytes);
            // optionList is the last variable-length field. Everything after it has a fixed size,
            // so the payload has to extend exactly eight bytes past its last element for the final
            // reads to succeed.
            int optionListLen = CheckedLength(BitConverter.ToUInt32(optionListLenBytes, 0), 4, ba);
            int[] optionList = new int[optionListLen];
            for (int i = 0; i < optionListLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                optionList[i] = BitConverter.ToInt32(intByte, 0);
            }
            // Both trailing ints have fixed sizes. maxPlayerRank starts where optionList ends, and
            // rankPoint starts four bytes later.
            byte[] maxPlayerRankBytes = new byte[4];
            byte[] rankPointBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + optionListLen * 4, maxPlayerRankBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(maxPlayerRankBytes);
            int maxPlayerRank = BitConverter.ToInt32(maxPlayerRankBytes, 0);
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + optionListLen * 4 + 4, rankPointBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(rankPointBytes);
            int rankPoint = BitConverter.ToInt32(rankPointBytes, 0);

            // All 23 decoded values are passed in wire order. The position of each argument, not
            // its name, ties it to the matching parameter of ScMatchOk.
            BattleServerSwitcher.Instance.ScMatchOk(friend, entrant1, nickname,
                    entrant2,
                    texEn, texRule,
                    deckCapacity1, deckCapacity2,
                    cardUpdateTime, stepUpdateTime,
                    deck1, handCapacity1, deck2,
                    bonus1, bonus2, bonus3,
                    medals1, optionValue, handCapacity2,
                    medals2, optionList,
                    maxPlayerRank,
                    rankPoint);
        }

        /// <summary>
        /// The payload is ignored, and the call takes no arguments.
        /// </summary>
        private void ScGameStart(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameStart();
        }

        /// <summary>
        /// Reads one int list, a four-byte count at offset 0 followed by that many four-byte
        /// values, and forwards it. A count of 0 gives an empty array rather than null.
        /// </summary>
        private void ScGameFinish(byte[] ba)
        {
            byte[] entrantIndexesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, entrantIndexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(entrantIndexesLenBytes);
            int entrantIndexesLen = CheckedLength(BitConverter.ToUInt32(entrantIndexesLenBytes, 0), 4, ba);
            int[] entrantIndexes = new int[entrantIndexesLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < entrantIndexesLen; i++)
            {
                // Element i is read from 4 + i * 4, so the entrant indexes keep the order in which
                // they appear in the payload.
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                entrantIndexes[i] = BitConverter.ToInt32(intByte, 0);
            }
            
            BattleServerSwitcher.Instance.ScGameFinish(entrantIndexes);
        }

        /// <summary>
        /// Reads two int lists back to back. The second count is at 4 + cardsLen * 4, so with three
        /// cards it is read at offset 16, and the supply card values start at offset 20.
        /// </summary>
        private void ScGameDrawPhase(byte[] ba)
        {
            byte[] cardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardsLenBytes);
            int cardsLen = CheckedLength(BitConverter.ToUInt32(cardsLenBytes, 0), 4, ba);
            int[] cards = new int[cardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cards[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] supplyCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + cardsLen * 4, supplyCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(supplyCardsLenBytes);
            int supplyCardsLen = CheckedLength(BitConverter.ToUInt32(supplyCardsLenBytes, 0), 4, ba);
            int[] supplyCards = new int[supplyCardsLen];
            for (int i = 0; i < supplyCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + cardsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                supplyCards[i] = BitConverter.ToInt32(intByte, 0);
            }
            
            BattleServerSwitcher.Instance.ScGameDrawPhase(cards, supplyCards);
        }

        /// <summary>
        /// Only the first byte is read, giving an order value from 0 to 255. Any further bytes are
        /// ignored.
        /// </summary>
        private void ScGameTurnStart(byte[] ba)
        {
            int order = ba[0];

            BattleServerSwitcher.Instance.ScGameTurnStart(order);
        }

        /// <summary>
        /// Reads a single int list of common dice values, decoded the same way as the list in
        /// ScGameFinish.
        /// </summary>
        private void ScGameOpenCommonDice(byte[] ba)
        {
            byte[] commonDicesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, commonDicesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(commonDicesLenBytes);
            int commonDicesLen = CheckedLength(BitConverter.ToUInt32(commonDicesLenBytes, 0), 4, ba);
            int[] commonDices = new int[commonDicesLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < commonDicesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                commonDices[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScGameOpenCommonDice(commonDices);
        }

        /// <summary>
        /// Reads myOrder from the first byte only.
        /// </summary>
        private void ScGameStartPlay(byte[] ba)
        {
            int myOrder = ba[0];

            BattleServerSwitcher.Instance.ScGameStartPlay(myOrder);
        }

        /// <summary>
        /// This handler and the five after it ignore their payloads and forward calls with no
        /// arguments. A payload that is not empty is still accepted.
        /// </summary>
        private void ScGameEndPlay(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameEndPlay();
        }

        private void ScGamePurchaseResult(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGamePurchaseResult();
        }

        private void ScGameBattleResult(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameBattleResult();
        }

        private void ScGameClearEntrantsCards(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameClearEntrantsCards();
        }

        private void ScGameDrawEntrantsCards(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameDrawEntrantsCards();
        }

        private void ScGameFinishTurn(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScGameFinishTurn();
        }

        /// <summary>
        /// Reads three consecutive int lists, ids, tableIndexes and supplyIndexes, each with its
        /// own count. The decoder does not compare their lengths, so lists of different sizes are
        /// passed on as they arrive.
        /// </summary>
        private void ScTableDrawCardsEvent(byte[] ba)
        {
            byte[] idsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, idsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(idsLenBytes);
            int idsLen = CheckedLength(BitConverter.ToUInt32(idsLenBytes, 0), 4, ba);
            int[] ids = new int[idsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < idsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                ids[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] tableIndexesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + idsLen * 4, tableIndexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(tableIndexesLenBytes);
            int tableIndexesLen = CheckedLength(BitConverter.ToUInt32(tableIndexesLenBytes, 0), 4, ba);
            int[] tableIndexes = new int[tableIndexesLen];
            for (int i = 0; i < tableIndexesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                tableIndexes[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] supplyIndexesLenBytes = new byte[4];
            // The supplyIndexes count follows both earlier lists. With 2 ids and 2 table indexes
            // it is read at 4 + 8 + 4 + 8 = 24.
            Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + tableIndexesLen * 4, supplyIndexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(supplyIndexesLenBytes);
            int supplyIndexesLen = CheckedLength(BitConverter.ToUInt32(supplyIndexesLenBytes, 0), 4, ba);
            int[] supplyIndexes = new int[supplyIndexesLen];
            for (int i = 0; i < supplyIndexesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + tableIndexesLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                supplyIndexes[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScTableDrawCardsEvent(ids, tableIndexes, supplyIndexes);
        }

        /// <summary>
        /// Reads two int lists, cards then indexes, in the same layout as ScGameDrawPhase.
        /// </summary>
        private void ScTableUpdateCardsIndexEvent(byte[] ba)
        {
            byte[] cardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardsLenBytes);
            int cardsLen = CheckedLength(BitConverter.ToUInt32(cardsLenBytes, 0), 4, ba);
            int[] cards = new int[cardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cards[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] indexesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + cardsLen * 4, indexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexesLenBytes);
            int indexesLen = CheckedLength(BitConverter.ToUInt32(indexesLenBytes, 0), 4, ba);
            int[] indexes = new int[indexesLen];
            for (int i = 0; i < indexesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + cardsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                indexes[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScTableUpdateCardsIndexEvent(cards, indexes);
        }

        /// <summary>
        /// Reads three int lists, ids, sides and indexes, with each count placed directly after the
        /// previous list.
        /// </summary>
        private void ScTableUpdateDiceEvent(byte[] ba)
        {
            byte[] idsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, idsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(idsLenBytes);
            int idsLen = CheckedLength(BitConverter.ToUInt32(idsLenBytes, 0), 4, ba);
            int[] ids = new int[idsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < idsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                ids[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] sidesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + idsLen * 4, sidesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(sidesLenBytes);
            int sidesLen = CheckedLength(BitConverter.ToUInt32(sidesLenBytes, 0), 4, ba);
            int[] sides = new int[sidesLen];
            for (int i = 0; i < sidesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                sides[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] indexesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + sidesLen * 4, indexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(indexesLenBytes);
            int indexesLen = CheckedLength(BitConverter.ToUInt32(indexesLenBytes, 0), 4, ba);
            int[] indexes = new int[indexesLen];
            for (int i = 0; i < indexesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + idsLen * 4 + 4 + sidesLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                indexes[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScTableUpdateDiceEvent(ids, sides, indexes);
        }

        /// <summary>
        /// Reads two single bytes, fromIndex at offset 0 and toIndex at offset 1, each from 0 to
        /// 255.
        /// </summary>
        private void ScTableChangeDiceEvent(byte[] ba)
        {
            int fromIndex = ba[0];
            int toIndex = ba[1];

            BattleServerSwitcher.Instance.ScTableChangeDiceEvent(fromIndex, toIndex);
        }

        /// <summary>
        /// Reads an entrant byte at offset 0 and a tableIndex byte at offset 1.
        /// </summary>
        private void ScTableAddPileCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            int tableIndex = ba[1];

            BattleServerSwitcher.Instance.ScTableAddPileCardEvent(entrant, tableIndex);
        }

        /// <summary>
        /// Only the entrant byte is read. ScTableEndPileCardEvent below uses the same one-byte
        /// payload.
        /// </summary>
        private void ScTableStartPileCardEvent(byte[] ba)
        {
            int entrant = ba[0];

            BattleServerSwitcher.Instance.ScTableStartPileCardEvent(entrant);
        }

        /// <summary>
        /// Seven-byte layout: entrant at 0, a four-byte cardId at 1 to 4, cardIndex at 5 and
        /// distIndex at 6.
        /// </summary>
        private void ScTableOpenPileCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int cardIndex = ba[5];
            int distIndex = ba[6];

            BattleServerSwitcher.Instance.ScTableOpenPileCardEvent(entrant, cardId, cardIndex, distIndex);
        }

        private void ScTableEndPileCardEvent(byte[] ba)
        {
            int entrant = ba[0];

            BattleServerSwitcher.Instance.ScTableEndPileCardEvent(entrant);
        }

        /// <summary>
        /// Reads five single-byte fields at offsets 0 to 4. damageValue therefore arrives as a
        /// value from 0 to 255 and can never be negative.
        /// </summary>
        private void ScTableDamageCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            int cardIndex1 = ba[1];
            int cardIndex2 = ba[2];
            int entrant2 = ba[3];
            int damageValue = ba[4];

            BattleServerSwitcher.Instance.ScTableDamageCardEvent(entrant, cardIndex1, cardIndex2, entrant2, damageValue);
        }

        /// <summary>
        /// Reads cardIndex and cardHp as one byte each, so the reported hit points are limited to 0
        /// to 255.
        /// </summary>
        private void ScTableUpdateCardHpEvent(byte[] ba)
        {
            int cardIndex = ba[0];
            int cardHp = ba[1];

            BattleServerSwitcher.Instance.ScTableUpdateCardHpEvent(cardIndex, cardHp);
        }

        /// <summary>
        /// Unlike most handlers here, this one reads cardId as a single byte instead of four, so it
        /// can only carry ids from 0 to 255. cardPrice is the next byte.
        /// </summary>
        private void ScSupplyUpdateCardPriceEvent(byte[] ba)
        {
            int cardId = ba[0];
            int cardPrice = ba[1];

            BattleServerSwitcher.Instance.ScSupplyUpdateCardPriceEvent(cardId, cardPrice);
        }

        /// <summary>
        /// Reads two int lists, old card ids and then new card ids. The new list's count is at 4 +
        /// oldCardIdsLen * 4.
        /// </summary>
        private void ScEntrantBuryFromDeckEvent(byte[] ba)
        {
            byte[] oldCardIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldCardIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldCardIdsLenBytes);
            int oldCardIdsLen = CheckedLength(BitConverter.ToUInt32(oldCardIdsLenBytes, 0), 4, ba);
            int[] oldCardIds = new int[oldCardIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldCardIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldCardIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] newCardIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldCardIdsLen * 4, newCardIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(newCardIdsLenBytes);
            int newCardIdsLen = CheckedLength(BitConverter.ToUInt32(newCardIdsLenBytes, 0), 4, ba);
            int[] newCardIds = new int[newCardIdsLen];
            for (int i = 0; i < newCardIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + oldCardIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                newCardIds[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantBuryFromDeckEvent(oldCardIds, newCardIds);
        }

        /// <summary>
        /// Reads the layout shared by the Start events below: an int list of oldIds, then minTurn
        /// and maxTurn as single bytes, then a four-byte resultId. With three oldIds the list ends
        /// at byte 15, minTurn is at 16, maxTurn at 17, and resultId fills bytes 18 to 21.
        /// </summary>
        private void ScEntrantStartCopyFromHandEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            // minTurn and maxTurn are each one byte from 0 to 255 and are passed on exactly as
            // received.
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            // resultId starts two bytes after the list, past minTurn and maxTurn, and is read as a
            // signed four-byte value.
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartCopyFromHandEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same layout as ScEntrantStartCopyFromHandEvent, passed to its own switcher method with
        /// the same four arguments.
        /// </summary>
        private void ScEntrantStartAddNextBackCardEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartAddNextBackCardEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same oldIds, minTurn, maxTurn and resultId layout. With no oldIds, minTurn is at offset
        /// 4, maxTurn at 5 and resultId at 6 to 9.
        /// </summary>
        private void ScEntrantStartGetFromWasteCardsEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartGetFromWasteCardsEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout; only the switcher method that receives the four values differs.
        /// </summary>
        private void ScEntrantStartBuryFromHandAndGiveCardOtherEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartBuryFromHandAndGiveCardOtherEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout, with resultId read two bytes after the last oldIds element.
        /// </summary>
        private void ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout, forwarded to ScEntrantStartDrawAndThrowCardEvent.
        /// </summary>
        private void ScEntrantStartDrawAndThrowCardEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartDrawAndThrowCardEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout, forwarded to ScEntrantStartThrowFromDeckEvent.
        /// </summary>
        private void ScEntrantStartThrowFromDeckEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartThrowFromDeckEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout even though the name refers to dice: oldIds is still a list of
        /// four-byte ints.
        /// </summary>
        private void ScEntrantStartAddChosenDiceEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartAddChosenDiceEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// This handler and the next two ignore their payloads and forward calls with no arguments.
        /// </summary>
        private void ScEntrantCopyFromHandCardsEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantCopyFromHandCardsEvent();
        }

        private void ScEntrantGetFromWasteCardsEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantGetFromWasteCardsEvent();
        }

        private void ScEntrantChangeHandCardEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantChangeHandCardEvent();
        }

        /// <summary>
        /// Reads an entrant byte at 0 and a four-byte cardId at 1 to 4, five bytes in total. The
        /// Inc, Dec and Buried card events later on use the same entrant-plus-card shape.
        /// </summary>
        private void ScEntrantAddNextBackCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantAddNextBackCardEvent(entrant, cardId);
        }

        /// <summary>
        /// Adds a dist byte at offset 5 after the entrant and cardId fields, six bytes read in all.
        /// </summary>
        private void ScEntrantHandToNextBackCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int dist = ba[5];

            BattleServerSwitcher.Instance.ScEntrantHandToNextBackCardEvent(entrant, cardId, dist);
        }

        /// <summary>
        /// After entrant and cardId come three count bytes at offsets 5, 6 and 7, so the payload
        /// must be at least eight bytes long, and each count is limited to 0 to 255.
        /// </summary>
        private void ScEntrantGotCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int tableCardCount = ba[5];
            int supplyCardCount = ba[6];
            int nextBackCardCount = ba[7];

            BattleServerSwitcher.Instance.ScEntrantGotCardEvent(entrant, cardId, tableCardCount, supplyCardCount, nextBackCardCount);
        }

        /// <summary>
        /// There is no entrant byte here: cardId is at 0 to 3 and dist is at 4.
        /// </summary>
        private void ScEntrantGotCardToDeckEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int dist = ba[4];

            BattleServerSwitcher.Instance.ScEntrantGotCardToDeckEvent(cardId, dist);
        }

        /// <summary>
        /// An entrant byte comes before the card list, so the count is at offset 1 and element i at
        /// 5 + i * 4.
        /// </summary>
        private void ScEntrantThrowCardsFromDeckEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardsLenBytes);
            int cardsLen = CheckedLength(BitConverter.ToUInt32(cardsLenBytes, 0), 4, ba);
            int[] cards = new int[cardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cards[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantThrowCardsFromDeckEvent(entrant, cards);
        }

        /// <summary>
        /// Same entrant-then-list layout as ScEntrantThrowCardsFromDeckEvent.
        /// </summary>
        private void ScEntrantAddHandCardsEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardsLenBytes);
            int cardsLen = CheckedLength(BitConverter.ToUInt32(cardsLenBytes, 0), 4, ba);
            int[] cards = new int[cardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cards[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantAddHandCardsEvent(entrant, cards);
        }

        /// <summary>
        /// Same entrant-then-list layout; a zero count forwards an empty cards array.
        /// </summary>
        private void ScEntrantDrawNextBackCardsEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardsLenBytes);
            int cardsLen = CheckedLength(BitConverter.ToUInt32(cardsLenBytes, 0), 4, ba);
            int[] cards = new int[cardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cards[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantDrawNextBackCardsEvent(entrant, cards);
        }

        /// <summary>
        /// Only the entrant byte is read.
        /// </summary>
        private void ScEntrantDeadEvent(byte[] ba)
        {
            int entrant = ba[0];

            BattleServerSwitcher.Instance.ScEntrantDeadEvent(entrant);
        }

        /// <summary>
        /// Reads an entrant byte and then a signed four-byte modId. The On, Off and Active mod
        /// events all use this five-byte layout.
        /// </summary>
        private void ScEntrantOnModEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] modIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, modIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(modIdBytes);
            int modId = BitConverter.ToInt32(modIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantOnModEvent(entrant, modId);
        }

        private void ScEntrantOffModEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] modIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, modIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(modIdBytes);
            int modId = BitConverter.ToInt32(modIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantOffModEvent(entrant, modId);
        }

        private void ScEntrantActiveModEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] modIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, modIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(modIdBytes);
            int modId = BitConverter.ToInt32(modIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantActiveModEvent(entrant, modId);
        }

        /// <summary>
        /// Entrant byte plus a four-byte cardId, the same shape as ScEntrantDecCardEvent and
        /// ScEntrantBuriedCardEvent.
        /// </summary>
        private void ScEntrantIncCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantIncCardEvent(entrant, cardId);
        }

        private void ScEntrantDecCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantDecCardEvent(entrant, cardId);
        }

        private void ScEntrantBuriedCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantBuriedCardEvent(entrant, cardId);
        }

        /// <summary>
        /// Eight-byte layout: entrant, beginIndex and endIndex in bytes 0 to 2, cardId at 3 to 6,
        /// and resetCardIndex at 7.
        /// </summary>
        private void ScEntrantVanishCardEvent(byte[] ba)
        {
            int entrant = ba[0];
            int beginIndex = ba[1];
            int endIndex = ba[2];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 3, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int resetCardIndex = ba[7];

            BattleServerSwitcher.Instance.ScEntrantVanishCardEvent(entrant, beginIndex, endIndex, cardId, resetCardIndex);
        }

        /// <summary>
        /// This handler and the next two ignore their payloads and forward calls with no arguments.
        /// </summary>
        private void ScEntrantFinalizeTmpSelect(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantFinalizeTmpSelect();
        }

        private void ScEntrantUntouchableOnEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantUntouchableOnEvent();
        }

        private void ScEntrantUntouchableOffEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantUntouchableOffEvent();
        }

        /// <summary>
        /// Reads one length-prefixed string and forwards it as uid. Here the uid travels as text,
        /// while CsNegotiation sends its uid as a four-byte int.
        /// </summary>
        private void ScGameDetermineEntrantStep(byte[] ba)
        {
            byte[] uidLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, uidLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(uidLenBytes);
            int uidLen = CheckedLength(BitConverter.ToUInt32(uidLenBytes, 0), 1, ba);
            string uid = UTF8.ByteArrayToString(ba, 4, uidLen);
            
            BattleServerSwitcher.Instance.ScGameDetermineEntrantStep(uid);
        }

        /// <summary>
        /// Forwards the first byte as result; ScEntrantFinishTmpAction below does the same.
        /// </summary>
        private void ScEntrantOnCancelAction(byte[] ba)
        {
            int result = ba[0];

            BattleServerSwitcher.Instance.ScEntrantOnCancelAction(result);
        }

        private void ScEntrantFinishTmpAction(byte[] ba)
        {
            int result = ba[0];

            BattleServerSwitcher.Instance.ScEntrantFinishTmpAction(result);
        }

        /// <summary>
        /// Reads entrant at 0, cardId at 1 to 4, artifactId at 5 to 8, and score as the single byte
        /// at 9, so scores range from 0 to 255.
        /// </summary>
        private void ScEntrantDefeatMonsterEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            byte[] artifactIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 5, artifactIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(artifactIdBytes);
            int artifactId = BitConverter.ToInt32(artifactIdBytes, 0);
            int score = ba[9];

            BattleServerSwitcher.Instance.ScEntrantDefeatMonsterEvent(entrant, cardId, artifactId, score);
        }

        /// <summary>
        /// The failure variant has no artifactId, so score moves up to offset 5.
        /// </summary>
        private void ScEntrantFailedDefeatMonsterEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int score = ba[5];

            BattleServerSwitcher.Instance.ScEntrantFailedDefeatMonsterEvent(entrant, cardId, score);
        }

        /// <summary>
        /// Reads entrant, a four-byte artifactId, then a handCoverFlag byte at 5. The failed
        /// variant and both action events share this six-byte shape.
        /// </summary>
        private void ScEntrantGotArtifactEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] artifactIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, artifactIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(artifactIdBytes);
            int artifactId = BitConverter.ToInt32(artifactIdBytes, 0);
            int handCoverFlag = ba[5];

            BattleServerSwitcher.Instance.ScEntrantGotArtifactEvent(entrant, artifactId, handCoverFlag);
        }

        private void ScEntrantFailedGotArtifactEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] artifactIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, artifactIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(artifactIdBytes);
            int artifactId = BitConverter.ToInt32(artifactIdBytes, 0);
            int handCoverFlag = ba[5];

            BattleServerSwitcher.Instance.ScEntrantFailedGotArtifactEvent(entrant, artifactId, handCoverFlag);
        }

        /// <summary>
        /// Same six-byte shape as the artifact events, with an actionId in place of the artifactId.
        /// </summary>
        private void ScEntrantGotActionEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] actionIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, actionIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(actionIdBytes);
            int actionId = BitConverter.ToInt32(actionIdBytes, 0);
            int handCoverFlag = ba[5];

            BattleServerSwitcher.Instance.ScEntrantGotActionEvent(entrant, actionId, handCoverFlag);
        }

        private void ScEntrantFailedGotActionEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] actionIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, actionIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(actionIdBytes);
            int actionId = BitConverter.ToInt32(actionIdBytes, 0);
            int handCoverFlag = ba[5];

            BattleServerSwitcher.Instance.ScEntrantFailedGotActionEvent(entrant, actionId, handCoverFlag);
        }

        /// <summary>
        /// Reads a single int list with one value per enablement entry.
        /// </summary>
        private void ScEntrantUpdateHandEnablementEvent(byte[] ba)
        {
            byte[] enablementsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, enablementsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(enablementsLenBytes);
            int enablementsLen = CheckedLength(BitConverter.ToUInt32(enablementsLenBytes, 0), 4, ba);
            int[] enablements = new int[enablementsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < enablementsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                enablements[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantUpdateHandEnablementEvent(enablements);
        }

        /// <summary>
        /// gem is a signed four-byte int, unlike the one-byte point fields of most of the events
        /// that follow.
        /// </summary>
        private void ScUpdateGem(byte[] ba)
        {
            byte[] gemBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, gemBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(gemBytes);
            int gem = BitConverter.ToInt32(gemBytes, 0);

            BattleServerSwitcher.Instance.ScUpdateGem(gem);
        }

        /// <summary>
        /// Reads entrant and point as single bytes, so point is limited to 0 to 255. The action and
        /// hit point events below use the same two-byte layout.
        /// </summary>
        private void ScEntrantUpdateAttackPointEvent(byte[] ba)
        {
            int entrant = ba[0];
            int point = ba[1];

            BattleServerSwitcher.Instance.ScEntrantUpdateAttackPointEvent(entrant, point);
        }

        private void ScEntrantUpdateActionPointEvent(byte[] ba)
        {
            int entrant = ba[0];
            int point = ba[1];

            BattleServerSwitcher.Instance.ScEntrantUpdateActionPointEvent(entrant, point);
        }

        /// <summary>
        /// Sherd points get a full four-byte signed value at offsets 1 to 4, while attack, action
        /// and hit points are one byte each.
        /// </summary>
        private void ScEntrantUpdateSherdPointEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] pointBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, pointBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(pointBytes);
            int point = BitConverter.ToInt32(pointBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantUpdateSherdPointEvent(entrant, point);
        }

        private void ScEntrantUpdateHitPointEvent(byte[] ba)
        {
            int entrant = ba[0];
            int point = ba[1];

            BattleServerSwitcher.Instance.ScEntrantUpdateHitPointEvent(entrant, point);
        }

        /// <summary>
        /// Reads five single bytes: entrant followed by four damage components, each from 0 to 255.
        /// </summary>
        private void ScEntrantDamageEvent(byte[] ba)
        {
            int entrant = ba[0];
            int pointTable = ba[1];
            int pointHand = ba[2];
            int pointNextBackAttack = ba[3];
            int pointTmpAttack = ba[4];

            BattleServerSwitcher.Instance.ScEntrantDamageEvent(entrant, pointTable, pointHand, pointNextBackAttack, pointTmpAttack);
        }

        /// <summary>
        /// Reads entrant, a four-byte cardId, then cardIndex, distType, distIndex and effectFlag at
        /// offsets 5 to 8. The middle three match the single-byte fields that
        /// CsEntrantDropCardAction sends.
        /// </summary>
        private void ScEntrantDropCardSuccessEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int cardIndex = ba[5];
            int distType = ba[6];
            int distIndex = ba[7];
            int effectFlag = ba[8];

            BattleServerSwitcher.Instance.ScEntrantDropCardSuccessEvent(entrant, cardId, cardIndex, distType, distIndex, effectFlag);
        }

        /// <summary>
        /// Reads entrant, cardId, then a tableExist byte at offset 5.
        /// </summary>
        private void ScEntrantDropCardFailureEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int tableExist = ba[5];

            BattleServerSwitcher.Instance.ScEntrantDropCardFailureEvent(entrant, cardId, tableExist);
        }

        /// <summary>
        /// Reads one int list, in the same layout as ScEntrantUpdateHandEnablementEvent.
        /// </summary>
        private void ScEntrantUpdateCanGetTableEvent(byte[] ba)
        {
            byte[] enablementsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, enablementsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(enablementsLenBytes);
            int enablementsLen = CheckedLength(BitConverter.ToUInt32(enablementsLenBytes, 0), 4, ba);
            int[] enablements = new int[enablementsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < enablementsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                enablements[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantUpdateCanGetTableEvent(enablements);
        }

        /// <summary>
        /// Same single-list layout as ScEntrantUpdateCanGetTableEvent, forwarded to the supply
        /// variant.
        /// </summary>
        private void ScEntrantUpdateCanGetSupplyEvent(byte[] ba)
        {
            byte[] enablementsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, enablementsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(enablementsLenBytes);
            int enablementsLen = CheckedLength(BitConverter.ToUInt32(enablementsLenBytes, 0), 4, ba);
            int[] enablements = new int[enablementsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < enablementsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                enablements[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantUpdateCanGetSupplyEvent(enablements);
        }

        /// <summary>
        /// This handler and the next ignore their payloads and forward calls with no arguments.
        /// </summary>
        private void ScEntrantStartOtherSelectWaitingEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantStartOtherSelectWaitingEvent();
        }

        private void ScEntrantFinishOtherSelectWaitingEvent(byte[] ba)
        {
            BattleServerSwitcher.Instance.ScEntrantFinishOtherSelectWaitingEvent();
        }

        /// <summary>
        /// Uses the Start-event layout of oldIds, minTurn, maxTurn and resultId.
        /// </summary>
        private void ScEntrantStartTmpSelectFromHandEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartTmpSelectFromHandEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Same Start-event layout, forwarded to ScEntrantStartBuryFromHandEvent.
        /// </summary>
        private void ScEntrantStartBuryFromHandEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];
            byte[] resultIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + oldIdsLen * 4 + 1 + 1, resultIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(resultIdBytes);
            int resultId = BitConverter.ToInt32(resultIdBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantStartBuryFromHandEvent(oldIds, minTurn, maxTurn, resultId);
        }

        /// <summary>
        /// Reads cardId at 0 to 3 and index at 4, the same order and widths that
        /// CsEntrantSelectTmpCard writes after its message number. The failure and clear variants
        /// below read the same five bytes.
        /// </summary>
        private void ScEntrantSelectTmpCardSuccessEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int index = ba[4];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpCardSuccessEvent(cardId, index);
        }

        private void ScEntrantSelectTmpCardFailureEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int index = ba[4];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpCardFailureEvent(cardId, index);
        }

        private void ScEntrantClearTmpCardSuccessEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int index = ba[4];

            BattleServerSwitcher.Instance.ScEntrantClearTmpCardSuccessEvent(cardId, index);
        }

        private void ScEntrantClearTmpCardFailureEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int index = ba[4];

            BattleServerSwitcher.Instance.ScEntrantClearTmpCardFailureEvent(cardId, index);
        }

        /// <summary>
        /// Reads an entrant byte and then two int lists, so both counts sit one byte later than in
        /// ScEntrantBuryFromDeckEvent: the old count at 1 and the new count at 5 + oldIdsLen * 4.
        /// </summary>
        private void ScEntrantBuryFromHandCardsEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] newIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + oldIdsLen * 4, newIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(newIdsLenBytes);
            int newIdsLen = CheckedLength(BitConverter.ToUInt32(newIdsLenBytes, 0), 4, ba);
            int[] newIds = new int[newIdsLen];
            for (int i = 0; i < newIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + oldIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                newIds[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantBuryFromHandCardsEvent(entrant, oldIds, newIds);
        }

        /// <summary>
        /// Start-event layout without resultId: reading stops after maxTurn, and only three values
        /// are forwarded.
        /// </summary>
        private void ScEntrantStartSelectDiceEvent(byte[] ba)
        {
            byte[] oldIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, oldIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(oldIdsLenBytes);
            int oldIdsLen = CheckedLength(BitConverter.ToUInt32(oldIdsLenBytes, 0), 4, ba);
            int[] oldIds = new int[oldIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < oldIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                oldIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            int minTurn = ba[4 + oldIdsLen * 4];
            int maxTurn = ba[4 + oldIdsLen * 4 + 1];

            BattleServerSwitcher.Instance.ScEntrantStartSelectDiceEvent(oldIds, minTurn, maxTurn);
        }

        /// <summary>
        /// Reads diceId and index as single bytes, matching what CsEntrantSelectTmpDice sends. The
        /// three dice events after this one read the same two bytes.
        /// </summary>
        private void ScEntrantSelectTmpDiceSuccessEvent(byte[] ba)
        {
            int diceId = ba[0];
            int index = ba[1];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpDiceSuccessEvent(diceId, index);
        }

        private void ScEntrantSelectTmpDiceFailureEvent(byte[] ba)
        {
            int diceId = ba[0];
            int index = ba[1];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpDiceFailureEvent(diceId, index);
        }

        private void ScEntrantClearTmpDiceSuccessEvent(byte[] ba)
        {
            int diceId = ba[0];
            int index = ba[1];

            BattleServerSwitcher.Instance.ScEntrantClearTmpDiceSuccessEvent(diceId, index);
        }

        private void ScEntrantClearTmpDiceFailureEvent(byte[] ba)
        {
            int diceId = ba[0];
            int index = ba[1];

            BattleServerSwitcher.Instance.ScEntrantClearTmpDiceFailureEvent(diceId, index);
        }

        /// <summary>
        /// Reads a single index byte. The other three choice events read the same one-byte payload.
        /// </summary>
        private void ScEntrantSelectTmpChoiceSuccessEvent(byte[] ba)
        {
            int index = ba[0];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpChoiceSuccessEvent(index);
        }

        private void ScEntrantSelectTmpChoiceFailureEvent(byte[] ba)
        {
            int index = ba[0];

            BattleServerSwitcher.Instance.ScEntrantSelectTmpChoiceFailureEvent(index);
        }

        private void ScEntrantClearTmpChoiceSuccessEvent(byte[] ba)
        {
            int index = ba[0];

            BattleServerSwitcher.Instance.ScEntrantClearTmpChoiceSuccessEvent(index);
        }

        private void ScEntrantClearTmpChoiceFailureEvent(byte[] ba)
        {
            int index = ba[0];

            BattleServerSwitcher.Instance.ScEntrantClearTmpChoiceFailureEvent(index);
        }

        /// <summary>
        /// Reads a single int list of card ids.
        /// </summary>
        private void ScEntrantDrawCardEvent(byte[] ba)
        {
            byte[] cardIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdsLenBytes);
            int cardIdsLen = CheckedLength(BitConverter.ToUInt32(cardIdsLenBytes, 0), 4, ba);
            int[] cardIds = new int[cardIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < cardIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                cardIds[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantDrawCardEvent(cardIds);
        }

        /// <summary>
        /// Reads three int lists in order: ids, class ids and prices. The decoder does not check
        /// that they have equal lengths before passing them on together.
        /// </summary>
        private void ScEntrantDrawSupplyCardEvent(byte[] ba)
        {
            byte[] newCardIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, newCardIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(newCardIdsLenBytes);
            int newCardIdsLen = CheckedLength(BitConverter.ToUInt32(newCardIdsLenBytes, 0), 4, ba);
            int[] newCardIds = new int[newCardIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < newCardIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                newCardIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] newCardClassIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + newCardIdsLen * 4, newCardClassIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(newCardClassIdsLenBytes);
            int newCardClassIdsLen = CheckedLength(BitConverter.ToUInt32(newCardClassIdsLenBytes, 0), 4, ba);
            int[] newCardClassIds = new int[newCardClassIdsLen];
            for (int i = 0; i < newCardClassIdsLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + newCardIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                newCardClassIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] newCardPricesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + newCardIdsLen * 4 + 4 + newCardClassIdsLen * 4, newCardPricesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(newCardPricesLenBytes);
            int newCardPricesLen = CheckedLength(BitConverter.ToUInt32(newCardPricesLenBytes, 0), 4, ba);
            int[] newCardPrices = new int[newCardPricesLen];
            for (int i = 0; i < newCardPricesLen; i++)
            {
                Buffer.BlockCopy(ba, 4 + newCardIdsLen * 4 + 4 + newCardClassIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                newCardPrices[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantDrawSupplyCardEvent(newCardIds, newCardClassIds, newCardPrices);
        }

        /// <summary>
        /// Reads an entrant byte, then the backCards, frontHandCards and backHandCards lists. With
        /// two back cards, the frontHandCards count is at 5 + 8 = 13.
        /// </summary>
        private void ScEntrantClearHandEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] backCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, backCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(backCardsLenBytes);
            int backCardsLen = CheckedLength(BitConverter.ToUInt32(backCardsLenBytes, 0), 4, ba);
            int[] backCards = new int[backCardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < backCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                backCards[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] frontHandCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + backCardsLen * 4, frontHandCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(frontHandCardsLenBytes);
            int frontHandCardsLen = CheckedLength(BitConverter.ToUInt32(frontHandCardsLenBytes, 0), 4, ba);
            int[] frontHandCards = new int[frontHandCardsLen];
            for (int i = 0; i < frontHandCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + backCardsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                frontHandCards[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] backHandCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + backCardsLen * 4 + 4 + frontHandCardsLen * 4, backHandCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(backHandCardsLenBytes);
            int backHandCardsLen = CheckedLength(BitConverter.ToUInt32(backHandCardsLenBytes, 0), 4, ba);
            int[] backHandCards = new int[backHandCardsLen];
            for (int i = 0; i < backHandCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + backCardsLen * 4 + 4 + frontHandCardsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                backHandCards[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantClearHandEvent(entrant, backCards, frontHandCards, backHandCards);
        }

        /// <summary>
        /// Reads an entrant byte, then the frontCards and backCards lists, each with its own count.
        /// </summary>
        private void ScEntrantThrowCardsFromHandEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] frontCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, frontCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(frontCardsLenBytes);
            int frontCardsLen = CheckedLength(BitConverter.ToUInt32(frontCardsLenBytes, 0), 4, ba);
            int[] frontCards = new int[frontCardsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < frontCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                frontCards[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] backCardsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + frontCardsLen * 4, backCardsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(backCardsLenBytes);
            int backCardsLen = CheckedLength(BitConverter.ToUInt32(backCardsLenBytes, 0), 4, ba);
            int[] backCards = new int[backCardsLen];
            for (int i = 0; i < backCardsLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + frontCardsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                backCards[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScEntrantThrowCardsFromHandEvent(entrant, frontCards, backCards);
        }

        /// <summary>
        /// Only the entrant byte is read.
        /// </summary>
        private void ScEntrantFinishPhaseEvent(byte[] ba)
        {
            int entrant = ba[0];

            BattleServerSwitcher.Instance.ScEntrantFinishPhaseEvent(entrant);
        }

        /// <summary>
        /// Reads entrant at 0, cardId at 1 to 4, cardIndex at 5, and power at 6 to 9 as a signed
        /// int, ten bytes in all.
        /// </summary>
        private void ScEntrantCardPowerOnEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int cardIndex = ba[5];
            byte[] powerBytes = new byte[4];
            Buffer.BlockCopy(ba, 6, powerBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(powerBytes);
            int power = BitConverter.ToInt32(powerBytes, 0);

            BattleServerSwitcher.Instance.ScEntrantCardPowerOnEvent(entrant, cardId, cardIndex, power);
        }

        /// <summary>
        /// Same as the power-on event without the power field, so six bytes are read.
        /// </summary>
        private void ScEntrantCardPowerOffEvent(byte[] ba)
        {
            int entrant = ba[0];
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int cardIndex = ba[5];

            BattleServerSwitcher.Instance.ScEntrantCardPowerOffEvent(entrant, cardId, cardIndex);
        }

        /// <summary>
        /// There is no entrant byte: cardId is at 0 to 3, cardIndex at 4, and power at 5 to 8.
        /// </summary>
        private void ScTableCardPowerOnEvent(byte[] ba)
        {
            byte[] cardIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, cardIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(cardIdBytes);
            int cardId = BitConverter.ToInt32(cardIdBytes, 0);
            int cardIndex = ba[4];
            byte[] powerBytes = new byte[4];
            Buffer.BlockCopy(ba, 5, powerBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(powerBytes);
            int power = BitConverter.ToInt32(powerBytes, 0);

            BattleServerSwitcher.Instance.ScTableCardPowerOnEvent(cardId, cardIndex, power);
        }

        /// <summary>
        /// Reads the error number as a signed four-byte int, decoded the same way as in ScErrorNo.
        /// </summary>
        private void ScMatchStartFailed(byte[] ba)
        {
            byte[] errorNoBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, errorNoBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(errorNoBytes);
            int errorNo = BitConverter.ToInt32(errorNoBytes, 0);

            BattleServerSwitcher.Instance.ScMatchStartFailed(errorNo);
        }

        /// <summary>
        /// Forwards the first byte as result.
        /// </summary>
        private void ScToAi(byte[] ba)
        {
            int result = ba[0];

            BattleServerSwitcher.Instance.ScToAi(result);
        }

        private void ScToPlayer(byte[] ba)
        {
            int result = ba[0];

            BattleServerSwitcher.Instance.ScToPlayer(result);
        }

        /// <summary>
        /// Decodes exactly the same field sequence and offsets as ScMatchOk and forwards the same
        /// 23 values to ScRentoryOk instead. The two decoders must change together, or one of them
        /// will misread every field after the first difference.
        /// </summary>
        private void ScRentoryOk(byte[] ba)
        {
            int friend = ba[0];
            byte[] entrant1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 1, entrant1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(entrant1LenBytes);
            int entrant1Len = CheckedLength(BitConverter.ToUInt32(entrant1LenBytes, 0), 4, ba);
            int[] entrant1 = new int[entrant1Len];
            byte[] intByte = new byte[4];
            for (int i = 0; i < entrant1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                entrant1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] nicknameLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4, nicknameLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(nicknameLenBytes);
            // As in ScMatchOk, the nickname count is checked with element size 1 because it counts
            // string bytes, not ints.
            int nicknameLen = CheckedLength(BitConverter.ToUInt32(nicknameLenBytes, 0), 1, ba);
            string nickname = UTF8.ByteArrayToString(ba, 5 + entrant1Len * 4 + 4, nicknameLen);
            byte[] entrant2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen, entrant2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(entrant2LenBytes);
            int entrant2Len = CheckedLength(BitConverter.ToUInt32(entrant2LenBytes, 0), 4, ba);
            int[] entrant2 = new int[entrant2Len];
            for (int i = 0; i < entrant2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                entrant2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] texEnLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4, texEnLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(texEnLenBytes);
            int texEnLen = CheckedLength(BitConverter.ToUInt32(texEnLenBytes, 0), 4, ba);
            int[] texEn = new int[texEnLen];
            for (int i = 0; i < texEnLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                texEn[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] texRuleLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4, texRuleLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(texRuleLenBytes);
            int texRuleLen = CheckedLength(BitConverter.ToUInt32(texRuleLenBytes, 0), 4, ba);
            int[] texRule = new int[texRuleLen];
            for (int i = 0; i < texRuleLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                texRule[i] = BitConverter.ToInt32(intByte, 0);
            }
            int deckCapacity1 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4];
            int deckCapacity2 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1];
            int cardUpdateTime = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1];
            int stepUpdateTime = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1];
            byte[] deck1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1, deck1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(deck1LenBytes);
            int deck1Len = CheckedLength(BitConverter.ToUInt32(deck1LenBytes, 0), 4, ba);
            int[] deck1 = new int[deck1Len];
            for (int i = 0; i < deck1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                deck1[i] = BitConverter.ToInt32(intByte, 0);
            }
            int handCapacity1 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4];
            byte[] deck2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1, deck2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(deck2LenBytes);
            int deck2Len = CheckedLength(BitConverter.ToUInt32(deck2LenBytes, 0), 4, ba);
            int[] deck2 = new int[deck2Len];
            for (int i = 0; i < deck2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                deck2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4, bonus1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus1LenBytes);
            int bonus1Len = CheckedLength(BitConverter.ToUInt32(bonus1LenBytes, 0), 4, ba);
            int[] bonus1 = new int[bonus1Len];
            for (int i = 0; i < bonus1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4, bonus2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus2LenBytes);
            int bonus2Len = CheckedLength(BitConverter.ToUInt32(bonus2LenBytes, 0), 4, ba);
            int[] bonus2 = new int[bonus2Len];
            for (int i = 0; i < bonus2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] bonus3LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4, bonus3LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bonus3LenBytes);
            int bonus3Len = CheckedLength(BitConverter.ToUInt32(bonus3LenBytes, 0), 4, ba);
            int[] bonus3 = new int[bonus3Len];
            for (int i = 0; i < bonus3Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                bonus3[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] medals1LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4, medals1LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(medals1LenBytes);
            int medals1Len = CheckedLength(BitConverter.ToUInt32(medals1LenBytes, 0), 4, ba);
            int[] medals1 = new int[medals1Len];
            for (int i = 0; i < medals1Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                medals1[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] optionValueBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4, optionValueBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(optionValueBytes);
            int optionValue = BitConverter.ToInt32(optionValueBytes, 0);
            // handCapacity2 again sits between optionValue and the medals2 count, which accounts
            // for the + 4 + 1 in every later offset.
            int handCapacity2 = ba[5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4];
            byte[] medals2LenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1, medals2LenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(medals2LenBytes);
            int medals2Len = CheckedLength(BitConverter.ToUInt32(medals2LenBytes, 0), 4, ba);
            int[] medals2 = new int[medals2Len];
            for (int i = 0; i < medals2Len; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                medals2[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] optionListLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4, optionListLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(optionListLenBytes);
            int optionListLen = CheckedLength(BitConverter.ToUInt32(optionListLenBytes, 0), 4, ba);
            int[] optionList = new int[optionListLen];
            for (int i = 0; i < optionListLen; i++)
            {
                Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                optionList[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] maxPlayerRankBytes = new byte[4];
            byte[] rankPointBytes = new byte[4];
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + optionListLen * 4, maxPlayerRankBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(maxPlayerRankBytes);
            int maxPlayerRank = BitConverter.ToInt32(maxPlayerRankBytes, 0);
            Buffer.BlockCopy(ba, 5 + entrant1Len * 4 + 4 + nicknameLen + 4 + entrant2Len * 4 + 4 + texEnLen * 4 + 4 + texRuleLen * 4 + 1 + 1 + 1 + 1 + 4 + deck1Len * 4 + 1 + 4 + deck2Len * 4 + 4 + bonus1Len * 4 + 4 + bonus2Len * 4 + 4 + bonus3Len * 4 + 4 + medals1Len * 4 + 4 + 1 + 4 + medals2Len * 4 + 4 + optionListLen * 4 + 4, rankPointBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(rankPointBytes);
            int rankPoint = BitConverter.ToInt32(rankPointBytes, 0);

            // Argument order matches ScMatchOk, so the same parameter positions carry the same
            // decoded fields.
            BattleServerSwitcher.Instance.ScRentoryOk(friend, entrant1, nickname,
                    entrant2,
                    texEn, texRule,
                    deckCapacity1, deckCapacity2,
                    cardUpdateTime, stepUpdateTime,
                    deck1, handCapacity1, deck2,
                    bonus1, bonus2, bonus3,
                    medals1, optionValue, handCapacity2,
                    medals2, optionList,
                    maxPlayerRank,
                    rankPoint);
        }

        /// <summary>
        /// Reads a single signed four-byte wasteId at offset 0.
        /// </summary>
        private void ScWasteDecCardEvent(byte[] ba)
        {
            byte[] wasteIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, wasteIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(wasteIdBytes);
            int wasteId = BitConverter.ToInt32(wasteIdBytes, 0);

            BattleServerSwitcher.Instance.ScWasteDecCardEvent(wasteId);
        }

        /// <summary>
        /// Reads three int lists followed by one length-prefixed string. The string count is
        /// checked with element size 1 because it counts bytes, not ints.
        /// </summary>
        private void ScUpdateAchievementData(byte[] ba)
        {
            byte[] iidsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, iidsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(iidsLenBytes);
            int iidsLen = CheckedLength(BitConverter.ToUInt32(iidsLenBytes, 0), 4, ba);
            int[] iids = new int[iidsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < iidsLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                iids[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] partIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + iidsLen * 4, partIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(partIdsLenBytes);
            int partIdsLen = CheckedLength(BitConverter.ToUInt32(partIdsLenBytes, 0), 4, ba);
            int[] partIds = new int[partIdsLen];
            for (int i = 0; i < partIdsLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + iidsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                partIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] requireProgressesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + iidsLen * 4 + 4 + partIdsLen * 4, requireProgressesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(requireProgressesLenBytes);
            int requireProgressesLen = CheckedLength(BitConverter.ToUInt32(requireProgressesLenBytes, 0), 4, ba);
            int[] requireProgresses = new int[requireProgressesLen];
            for (int i = 0; i < requireProgressesLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + iidsLen * 4 + 4 + partIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                requireProgresses[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] idsByteLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + iidsLen * 4 + 4 + partIdsLen * 4 + 4 + requireProgressesLen * 4, idsByteLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(idsByteLenBytes);
            int idsByteLen = CheckedLength(BitConverter.ToUInt32(idsByteLenBytes, 0), 1, ba);
            // With one entry in each list, the lists fill bytes 0 to 23, so the string count is
            // read at 24 and the string starts at 28.
            string idsByte = UTF8.ByteArrayToString(ba, 4 + iidsLen * 4 + 4 + partIdsLen * 4 + 4 + requireProgressesLen * 4 + 4, idsByteLen);

            BattleServerSwitcher.Instance.ScUpdateAchievementData(iids, partIds, requireProgresses, idsByte);
        }

        /// <summary>
        /// Reads partId at 0 to 3, a single result byte at 4, and a progress int at 5 to 8.
        /// </summary>
        private void ScUpdateAchievementProgress(byte[] ba)
        {
            byte[] partIdBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, partIdBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(partIdBytes);
            int partId = BitConverter.ToInt32(partIdBytes, 0);

            // The byte at offset 4 is stored in result[0], and that element is the value
            // forwarded, so it stays a byte from 0 to 255.
            byte[] result = new byte[4];
            result[0] = ba[4];

            byte[] progressBytes = new byte[4];
            Buffer.BlockCopy(ba, 5, progressBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(progressBytes);
            int progressByte = BitConverter.ToInt32(progressBytes, 0);

            BattleServerSwitcher.Instance.ScUpdateAchievementProgress(partId, result[0], progressByte);
        }

        /// <summary>
        /// Reads four int lists: hand card ids, their indexes, then front and back volatile values.
        /// Each count follows the previous list, so with two ids and two indexes the front count is
        /// at 4 + 8 + 4 + 8 = 24.
        /// </summary>
        private void ScHandCardsTmpDataUpdate(byte[] ba)
        {
            byte[] handCardIdsLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 0, handCardIdsLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(handCardIdsLenBytes);
            int handCardIdsLen = CheckedLength(BitConverter.ToUInt32(handCardIdsLenBytes, 0), 4, ba);
            int[] handCardIds = new int[handCardIdsLen];
            byte[] intByte = new byte[4];
            for (int i = 0; i < handCardIdsLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                handCardIds[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] handCardIndexesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4, handCardIndexesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(handCardIndexesLenBytes);
            int handCardIndexesLen = CheckedLength(BitConverter.ToUInt32(handCardIndexesLenBytes, 0), 4, ba);
            int[] handCardIndexes = new int[handCardIndexesLen];
            for (int i = 0; i < handCardIndexesLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                handCardIndexes[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] frontHandCardVolatilesLenBytes = new byte[4];
            Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4 + 4 + handCardIndexesLen * 4, frontHandCardVolatilesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(frontHandCardVolatilesLenBytes);
            int frontHandCardVolatilesLen = CheckedLength(BitConverter.ToUInt32(frontHandCardVolatilesLenBytes, 0), 4, ba);
            int[] frontHandCardVolatiles = new int[frontHandCardVolatilesLen];
            for (int i = 0; i < frontHandCardVolatilesLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4 + 4 + handCardIndexesLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                frontHandCardVolatiles[i] = BitConverter.ToInt32(intByte, 0);
            }
            byte[] backHandCardVolatilesLenBytes = new byte[4];
            // The back list's count comes after all three earlier lists. Its offset sums their
            // three counts and three element blocks.
            Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4 + 4 + handCardIndexesLen * 4 + 4 + frontHandCardVolatilesLen * 4, backHandCardVolatilesLenBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(backHandCardVolatilesLenBytes);
            int backHandCardVolatilesLen = CheckedLength(BitConverter.ToUInt32(backHandCardVolatilesLenBytes, 0), 4, ba);
            int[] backHandCardVolatiles = new int[backHandCardVolatilesLen];
            for (int i = 0; i < backHandCardVolatilesLen; ++i)
            {
                Buffer.BlockCopy(ba, 4 + handCardIdsLen * 4 + 4 + handCardIndexesLen * 4 + 4 + frontHandCardVolatilesLen * 4 + 4 + i * 4, intByte, 0, 4);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(intByte);
                backHandCardVolatiles[i] = BitConverter.ToInt32(intByte, 0);
            }

            BattleServerSwitcher.Instance.ScHandCardsTmpDataUpdate(handCardIds, handCardIndexes, frontHandCardVolatiles, backHandCardVolatiles);
        }
    }
}
