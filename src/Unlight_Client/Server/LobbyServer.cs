/*
 * Runs the client's lobby session. Cs methods turn actions such as avatar creation, deck edits,
 * card decomposition and composition, transition codes, purchases and promo codes into
 * LobbyCommand packets, and Sc methods apply the replies. Most replies first write to
 * Player.Instance or its Avatar and then call the matching screen controller, skipping that call
 * when the controller's Instance is null. The lobby also passes on server addresses: it connects
 * and negotiates with the data server at once but only records the match server's address and
 * port. Error numbers go through ScErrorNo, which lets the lobby and deck editor react before, or
 * instead of, the base handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;
using Unlight.Network;

/// <summary>
/// ロビーサーバ: アバター登録、デッキ、通知、ショップ、移行コードなど
/// ScAvatarRegistrationInfoのpartsは候補ごとの "パーツID,パーツID,..." を '|' でつないだもの
/// </summary>
public class LobbyServer : SessionServer
{
    /// <summary>
    /// Stays null until Instance is first read, then holds the only LobbyServer.
    /// </summary>
    private static LobbyServer instance;
    private readonly LobbyCommand command;

    public static new LobbyServer Instance
    {
        // The private constructor leaves this getter as the only way to get the server; the first
        // read creates it and later reads return the same object.
        get { return instance ?? (instance = new LobbyServer()); }
    }

    private LobbyServer()
    {
        serverName = "Lobby";
        command = new LobbyCommand();
        // The same LobbyCommand is stored as hostCommand, so one command object builds every lobby
        // packet.
        hostCommand = command;
    }

    /// <summary>
    /// These supply the handshake, login and keep-alive packets the shared session code asks for.
    /// </summary>
    protected override byte[] NegotiationCommand(int uid) { return command.CsNegotiation(uid); }
    protected override byte[] LoginCommand(string ok, string sign) { return command.CsLogin(ok, sign); }
    protected override byte[] KeepAliveCommand() { return command.CsKeepAlive(); }

    #region Client To Server

    /// <summary>
    /// ロビーを抜けて切断する (対戦に入った時)
    /// </summary>
    public void CsLogOut()
    {
        // The logout packet goes out before Close; in the other order it would be sent on a closed
        // connection.
        Send(command.CsLogout());
        Close();
    }
    public void CsRetakeRegisterAvatarParts() { Send(command.CsRetakeRegisterAvatarParts()); }
    public void CsCreateAvatar(string name, string parts, int deck, string deckName) { Send(command.CsCreateAvatar(name, parts, deck, deckName)); }

    /// <summary>
    /// デッキ作成 (cardsは24枚のカードID)
    /// </summary>
    public void CsCreateDeck(string deckName, int nextIdxTwo, int nextIdxThree, int[] c)
    {
        // Only c[0] to c[23] are sent. A shorter array throws IndexOutOfRangeException before
        // anything is sent, and any elements past 24 are ignored.
        Send(command.CsCreateDeck(deckName, nextIdxTwo, nextIdxThree, c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8], c[9], c[10], c[11],
            c[12], c[13], c[14], c[15], c[16], c[17], c[18], c[19], c[20], c[21], c[22], c[23]));
    }

    /// <summary>
    /// デッキ更新 (cardsは24枚のカードID)
    /// </summary>
    public void CsUpdateDeck(int deckId, int nextIdxTwo, int nextIdxThree, int[] c)
    {
        // The same 24-entry rule as CsCreateDeck applies; deckId selects the deck whose contents
        // are replaced.
        Send(command.CsUpdateDeck(deckId, nextIdxTwo, nextIdxThree, c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8], c[9], c[10], c[11],
            c[12], c[13], c[14], c[15], c[16], c[17], c[18], c[19], c[20], c[21], c[22], c[23]));
    }

    public void CsUpdateDeckName(int deckId, string deckName) { Send(command.CsUpdateDeckName(deckId, deckName)); }
    public void CsDeleteDeck(int deckId) { Send(command.CsDeleteDeck(deckId)); }
    public void CsReadNotice(int invId, int selectIndex) { Send(command.CsReadNotice(invId, selectIndex)); }
    public void CsNewTransitionCode(string pass) { Send(command.CsNewTransitionCode(pass)); }
    public void CsSetTransitionCode(string code) { Send(command.CsSetTransitionCode(code)); }
    public void CsSaveTrasitionCodeOk(string code) { Send(command.CsSaveTrasitionCodeOk(code)); }
    public void CsBuyRealMoneyItem(int rmItemId) { Send(command.CsBuyRealMoneyItem(rmItemId)); }
    public void CsCheckRealMoneyItem(string receipt) { Send(command.CsCheckRealMoneyItem(receipt)); }
    public void CsCheckRealMoneyItemAny() { Send(command.CsCheckRealMoneyItemAny()); }
    public void CsDecompositionCard(int cardInvId) { Send(command.CsDecompositionCard(cardInvId)); }
    public void CsCompositionCard(int cardId) { Send(command.CsCompositionCard(cardId)); }
    public void CsChangeAvatarPart(string attachInvIds) { Send(command.CsChangeAvatarPart(attachInvIds)); }
    public void CsSendPromoCode(string code) { Send(command.CsSendPromoCode(code)); }
    public void CsDecompositionSurplusCards(bool includeGoldCard) { Send(command.CsDecompositionSurplusCards(includeGoldCard)); }
    public void CsDecompositionSurplusCardsConfirmed() { Send(command.CsDecompositionSurplusCardsConfirmed()); }
    public void CsRecieveAchievementReward(int achievementInvId) { Send(command.CsRecieveAchievementReward(achievementInvId)); }
    public void CsBuyStory(int libId, int num) { Send(command.CsBuyStory(libId, num)); }

    #endregion

    #region Server To Client

    public void ScReloginOk() { Logging("ScReloginOk"); }

    public void ScAvatarRegistrationInfo(string name, string parts, string deck)
    {
        // Splitting on '|' gives one string per candidate: "1,2|3,4" becomes {"1,2","3,4"}, and an
        // empty parts string gives one empty entry.
        Player.Instance.ResistrationInfo = parts.Split('|');
        // The candidates are kept on Player and the state changes even when no register screen
        // exists; that screen is updated only when RegisterController.Instance is set.
        Player.Instance.SetState(PlayerState.AvatarRegister);
        if (RegisterController.Instance != null)
        {
            RegisterController.Instance.SetAvatarImage(Player.Instance.ResistrationInfo);
        }
    }

    public void ScNews(string news) { Logging("ScNews", news); }

    public void ScCreateAvatarSuccess(bool result)
    {
        // With no register screen, the creation result is dropped, because nothing else here
        // records it.
        if (RegisterController.Instance == null)
        {
            return;
        }
        if (result)
        {
            RegisterController.Instance.SuccessCreateAvatar();
        }
        else
        {
            RegisterController.Instance.FailedCreateAvatar();
        }
    }

    public void ScCheckAvatarName(bool result) { Logging("ScCheckAvatarName", result); }
    public void ScEquipChangeSucc(int index, string partInvIDs, int deck, int playState) { Logging("ScEquipChangeSucc", index, partInvIDs); }
    public void ScGetPart(int invID, int partID)
    {
        // The new inventory entry starts with used 0 and duration 0, and its part is looked up
        // from partID through AvatarPart.ID; this method keeps no reference to it.
        new AvatarPartInventory(new AvatarPartinventoryParam { inventoryID = invID, avatarPart = AvatarPart.ID(partID), used = 0, duration = 0 });
    }

    public void ScDataServerInfo(string address, int portNum)
    {
        // Connect must come before Negotiation so the handshake goes out on the new data-server
        // connection.
        DataServer.Instance.Connect(address, portNum);
        DataServer.Instance.Negotiation();
    }

    public void ScMatchServerInfo(string address, int portNum)
    {
        // Only the address and port are stored; no match connection is opened here.
        MatchServer.Instance.Address = address;
        MatchServer.Instance.Port = portNum;
    }
    /// <summary>
    /// デッキを作った (スタンドインサーバも同じ並び): lastSortOrder=デッキの並び順、result=対戦に使えるデッキか (verified)、
    /// cardIds=24枚のカードID (空きは0)。ScUpdateDeckOkも同じ
    /// </summary>
    public void ScCreateDeckOk(int deckId, int lastSortOrder, bool result, string deckName, int nextIdxTwo, int nextIdxThree, int[] cardIds)
    {
        // lastSortOrder is not used; the deck is added with result as its verified flag.
        Player.Instance.Avatar.AddSupplyCardDeck(deckId, deckName, result, nextIdxTwo, nextIdxThree, cardIds);
    }

    public void ScUpdateDeckOk(int deckId, int lastSortOrder, bool result, int nextIdxTwo, int nextIdxThree, int[] cardIds)
    {
        // The deck name is not part of this update; in this file it changes only through
        // ScUpdateDeckNameOk.
        Player.Instance.Avatar.UpdateSupplyCardDeck(deckId, result, nextIdxTwo, nextIdxThree, cardIds);
    }

    public void ScUpdateDeckNameOk(int deckId, string deckName)
    {
        Player.Instance.Avatar.UpdateSupplyCardDeckName(deckId, deckName);
    }

    public void ScDeleteDeckOk(int deckId)
    {
        Player.Instance.Avatar.DeleteSupplyCardDeckComplete(deckId);
    }

    public void ScGetCard(int invID, int cardID)
    {
        // invID is the inventory entry and cardID the card's master ID; ScCompositionResult passes
        // AddCard its values in the same order.
        Player.Instance.Avatar.AddCard(invID, cardID);
    }

    /// <summary>
    /// Only the number of items is logged; they are not stored.
    /// </summary>
    public void ScAddItemInventory(int[] ids, int[] itemIds) { Logging("ScAddItemInventory", ids.Length); }

    public void ScUpdateGem(int gem)
    {
        Player.Instance.Avatar.SetGems(gem);
    }

    public void ScTransitionCode(string code, string time)
    {
        // Nothing happens when MainController has no TransitionCodeOption.
        var option = MainController.Instance.TransitionCodeOption;
        if (option != null)
        {
            option.TransitionCode(code, time);
        }
    }

    /// <summary>
    /// 移行コードが通った: 1つ目はそのアカウントのパスワード、2つ目は名前
    /// </summary>
    public void ScTransitionCodeOk(string pass, string name)
    {
        // The register screen takes priority: if it exists, it gets the pass and name and
        // MainController.Restart is called. The option panel is tried only otherwise, and with
        // neither present the values are dropped.
        if (RegisterController.Instance != null)
        {
            RegisterController.Instance.TransitionCodeOk(pass, name);
            MainController.Instance.Restart();
        }
        else if (MainController.Instance.TransitionCodeOption != null)
        {
            MainController.Instance.TransitionCodeOption.TransitionCodeOk(pass, name);
        }
    }

    public void ScTransitionCodeFailed()
    {
        // The same priority applies as in ScTransitionCodeOk, but without a restart.
        if (RegisterController.Instance != null)
        {
            RegisterController.Instance.TransitionCodeFailed();
        }
        else if (MainController.Instance.TransitionCodeOption != null)
        {
            MainController.Instance.TransitionCodeOption.TransitionCodeFailed();
        }
    }

    /// <summary>
    /// くじで引いたカード (カードID)。暗室がパックを開ける
    /// </summary>
    public void ScGetLotCards(int[] ids)
    {
        if (DarkroomController.Instance != null)
        {
            // Card.ID turns each card ID into a Card before the darkroom opens the pack; with no
            // darkroom, the drawn cards are not recorded anywhere in this method.
            DarkroomController.Instance.OnPackOpenButton(Array.ConvertAll(ids, Unlight.Models.Card.ID));
        }
    }
    public void ScUseItemSuccess(int getItemInvId) { Logging("ScUseItemSuccess", getItemInvId); }
    /// <summary>
    /// カードを分解した (スタンドインサーバも同じ並び): getGold=カードID、getSilverHero=そのカードの在庫ID、
    /// getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin=分解後のカオシウム 白・緑・青・赤・黄。
    /// ScCompositionResultも同じ (合成したカード)
    /// </summary>
    public void ScDecompositionResult(int getGold, int getSilverHero, int getGoldHero, int getSlaveModel, int getSilverHeroFragment, int getGoldHeroFragment, int getCoin)
    {
        // Chaosium is updated first, then the deck editor is told, and only then is the card
        // removed, so the card is still in the avatar's lists when DecompositionResult runs. For
        // example, getSilverHero 812 removes inventory entry 812.
        Player.Instance.Avatar.UpdateChaosium(getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
        if (DeckEditController.Instance != null)
        {
            DeckEditController.Instance.DecompositionResult(getGold, getSilverHero, getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
        }
        RemoveCards(new[] { getSilverHero });
    }

    public void ScCompositionResult(int getGold, int getSilverHero, int getGoldHero, int getSlaveModel, int getSilverHeroFragment, int getGoldHeroFragment, int getCoin)
    {
        Player.Instance.Avatar.UpdateChaosium(getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
        // The new card is added with getSilverHero as its inventory ID and getGold as its card ID,
        // before the editor is notified.
        Player.Instance.Avatar.AddCard(getSilverHero, getGold);
        if (DeckEditController.Instance != null)
        {
            DeckEditController.Instance.CompositionResult(getGold, getSilverHero, getGoldHero, getSlaveModel, getSilverHeroFragment, getGoldHeroFragment, getCoin);
        }
    }

    /// <summary>
    /// 分解したカードを所持カードから除く
    /// </summary>
    private void RemoveCards(int[] cardInvIds)
    {
        // Every list in the avatar's Cards dictionary is searched, since the list holding a given
        // entry is not known here. With cardInvIds {7,9}, a list holding entries 5, 7 and 9 is
        // left with 5.
        foreach (var list in Player.Instance.Avatar.Cards.Values)
        {
            list.RemoveAll(ci => cardInvIds.Contains(ci.InventoryID));
        }
        // Once the lists are cleared, each ID's CardInventory record is deleted; an empty array
        // changes nothing.
        foreach (int id in cardInvIds)
        {
            CardInventory.DeleteCardInventory(id);
        }
    }
    /// <summary>
    /// アバターのお知らせ一覧 (スタンドインサーバも同じ並び):
    /// nowNotice=お知らせの在庫ID、stopNotice=そのお知らせID (マスターデータ)、popupWindowSelect=既読なら1、
    /// html=有効期限 ("yyyy-MM-dd HH:mm:ss UTC"、無ければ空) を','でつないだもの
    /// </summary>
    public void ScUpdateNoticeData(int[] nowNotice, int[] stopNotice, int[] popupWindowSelect, string html)
    {
        // Expiry strings are matched to notices by position, and a missing one becomes empty.
        // Three notices with html "a,b" get "a", "b" and "". An empty html gives one empty piece,
        // so no notice gets an expiry.
        string[] expires = html.Split(',');
        var list = new List<NoticeInventory>();
        // nowNotice sets the count, so stopNotice and popupWindowSelect need at least as many
        // entries; otherwise an IndexOutOfRangeException ends the handler before SetNotices is
        // called.
        for (int i = 0; i < nowNotice.Length; i++)
        {
            string expire = i < expires.Length ? expires[i] : string.Empty;
            list.Add(new NoticeInventory(new NoticeInventoryParam(nowNotice[i], stopNotice[i], popupWindowSelect[i], expire, 0, Notice.ID(stopNotice[i]))));
        }
        // Notices are stored on Player even when no avatar exists; the avatar's notice state is
        // refreshed only when it is loaded.
        Player.Instance.SetNotices(list);
        if (Player.Instance.Avatar != null)
        {
            Player.Instance.Avatar.UpdateNotice();
        }
    }

    /// <summary>
    /// アバターの実績 (ミッション) 一覧 (スタンドインサーバも同じ並び):
    /// getedIds=実績の在庫ID、getableIds=その実績ID (マスターデータ)、readedIds=進捗、
    /// html=状態 (0:進行中 1:達成済み) を','でつないだもの
    /// </summary>
    public void ScUpdateAchievementData(int[] getedIds, int[] getableIds, int[] readedIds, string html)
    {
        string[] states = html.Split(',');
        var list = new List<AchievementInventory>();
        for (int i = 0; i < getedIds.Length; i++)
        {
            // A missing or empty state piece counts as 0 (in progress), and any other text must be
            // an integer or int.Parse throws. For example, html "1,,1" for four achievements gives
            // states 1, 0, 1 and 0.
            int state = i < states.Length && states[i].Length > 0 ? int.Parse(states[i]) : 0;
            // The owner ID falls back to 0 when no avatar is loaded yet.
            list.Add(new AchievementInventory(new AchievementInventoryParam(getedIds[i], Player.Instance.Avatar == null ? 0 : Player.Instance.Avatar.ID,
                getableIds[i], state, readedIds[i], string.Empty, Achievement.ID(getableIds[i]))));
        }
        Player.Instance.SetAchievements(list);
    }
    public void ScChangeAvatarPartSucc(int[] attachIds)
    {
        // The avatar's part inventory is updated before the closet screen hears of the change.
        Player.Instance.Avatar.UpdateAvatarPartsInventores(attachIds);
        if (AvatarClosetController.Instance != null)
        {
            AvatarClosetController.Instance.ChangeAvatarPartSucc(attachIds);
        }
    }
    /// <summary>
    /// 余剰カードの一括分解で得られるカオシウム (スタンドインサーバも同じ並び):
    /// getCardCount, getGold, getSilverHero, getSlaveModel, getCoin=白・緑・青・赤・黄
    /// </summary>
    public void ScDecompositionSurplusCardsConfirm(int getCardCount, int getGold, int getSilverHero, int getSlaveModel, int getCoin)
    {
        if (DeckEditController.Instance != null)
        {
            // This is only a preview for the deck editor; no chaosium or cards change until
            // ScDecompositionSurplusCardsResult arrives.
            DeckEditController.Instance.SurplusDecompositionConfirm(getCardCount, getGold, getSilverHero, getSlaveModel, getCoin);
        }
    }

    /// <summary>
    /// 余剰カードの一括分解の結果 (スタンドインサーバも同じ並び): getCardCount〜getCoin=分解後のカオシウム 白・緑・青・赤・黄、
    /// cardInvIds=分解したカードの在庫ID
    /// </summary>
    public void ScDecompositionSurplusCardsResult(bool result, int getCardCount, int getGold, int getSilverHero, int getSlaveModel, int getCoin, int[] cardInvIds)
    {
        // Chaosium is updated and the listed cards are removed whatever result is. The deck
        // editor, if present, is notified between the two steps, while the cards are still listed.
        Player.Instance.Avatar.UpdateChaosium(getCardCount, getGold, getSilverHero, getSlaveModel, getCoin);
        if (DeckEditController.Instance != null)
        {
            DeckEditController.Instance.SurplusDecompositionResult(result, getCardCount, getGold, getSilverHero, getSlaveModel, getCoin, cardInvIds);
        }
        RemoveCards(cardInvIds);
    }
    public void ScPromoCodeSuccess()
    {
        if (LobbyController.Instance != null)
        {
            // With no lobby screen, the success is not reported anywhere.
            LobbyController.Instance.SuccessPromoCodeGet();
        }
    }

    /// <summary>
    /// エラー番号。プロモコードが通らなかった (25) ならロビーがその旨を出す。デッキ名が断られた (4) ならデッキ編集が名前を戻す
    /// </summary>
    public new void ScErrorNo(int no)
    {
        // A promo-code failure is handled by the lobby screen and returns early, so the base
        // handling never sees it. With no lobby screen, it falls through to the base method like
        // any other number.
        if (no == PromoCodeError && LobbyController.Instance != null)
        {
            LobbyController.Instance.FaildePromoCodeGet();
            return;
        }
        // A rejected deck name lets the editor restore the name, then still goes on to the base
        // handling.
        if (no == DeckNameError && DeckEditController.Instance != null)
        {
            DeckEditController.Instance.DeckNameErrorCallback();
        }
        // This method hides the base ScErrorNo with new rather than overriding it, so only calls
        // made through a LobbyServer-typed reference reach this version.
        base.ScErrorNo(no);
    }

    private const int PromoCodeError = 25;
    private const int DeckNameError = 4;
    /// <summary>
    /// 実績報酬の受け取り結果 (resultCode 0:受け取った それ以外:受け取れなかった)。報酬そのものは個別の通知で届く
    /// </summary>
    public void ScUpdateAchievementProgress(int achievementInvId, int resultCode, int invItemInvId)
    {
        // The reward is not applied here; only the outcome is logged.
        Logging("ScUpdateAchievementProgress", achievementInvId, resultCode == 0 ? "received" : "refused");
    }
    public void ScUpdateStoryNum(int libId, int num)
    {
        // Library maps libId to its character, and the story count is set on that character.
        Player.Instance.Avatar.UpdateCharacterStoryNum(Library.ID(libId).CharactorId, num);
    }
    /// <summary>
    /// Lobby story content is only logged; DataServer.ScStoryContent is the handler that updates
    /// Story.
    /// </summary>
    public void ScStoryContent(string title, string text, string chapter) { Logging("ScStoryContent", title); }

    public void ScUpdateRGem(int gem)
    {
        // Red gems are set separately from the gems that ScUpdateGem sets.
        Player.Instance.Avatar.SetRedGems(gem);
    }

    public void ScAddPartInventory(int[] ids, int[] itemAmounts) { Logging("ScAddPartInventory", ids.Length); }

    #endregion
}
