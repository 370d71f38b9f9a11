/*
 * Runs the client's session with the data server. Client calls become packets built by one
 * DataCommand and go out through Send, and packets from the server arrive in the Sc methods. The
 * single Instance is created on first use and keeps that DataCommand for its lifetime, also
 * handing it to the base class as hostCommand. ScAvatarInfo does the main work: it rebuilds the
 * local player's avatar from a packet whose field names do not match their meaning. Other-avatar
 * and story-body packets update the OtherAvatar and Story models, and every other incoming packet
 * is only logged.
 */
using System;
using Unlight.Models;
using Unlight.Network;

/// <summary>
/// データサーバ: アバター情報、他のアバター、ストーリー
/// </summary>
public class DataServer : SessionServer
{
    /// <summary>
    /// Stays null until Instance is first read, then holds the only DataServer.
    /// </summary>
    private static DataServer instance;
    private readonly DataCommand command;

    /// <summary>
    /// Declared with new, so it hides the base class's Instance; code must go through
    /// DataServer.Instance to get this server.
    /// </summary>
    public static new DataServer Instance
    {
        // The first read creates the server and every later read returns that same object; the
        // private constructor leaves this getter as the only way to get one.
        get { return instance ?? (instance = new DataServer()); }
    }

    private DataServer()
    {
        // Labels this session "Data"; the lobby and match servers set their own names the same
        // way.
        serverName = "Data";
        command = new DataCommand();
        // hostCommand and command refer to the same DataCommand, so every data-server packet is
        // built from one object.
        hostCommand = command;
    }

    /// <summary>
    /// These supply the handshake, login and keep-alive packets the shared session code asks for,
    /// all built by DataCommand.
    /// </summary>
    protected override byte[] NegotiationCommand(int uid) { return command.CsNegotiation(uid); }
    protected override byte[] LoginCommand(string ok, string sign) { return command.CsLogin(ok, sign); }
    protected override byte[] KeepAliveCommand() { return command.CsKeepAlive(); }

    #region Client To Server

    /// <summary>
    /// データサーバを抜けて切断する (対戦に入った時)
    /// </summary>
    public void CsLogOut()
    {
        // The logout packet is sent before Close so it still goes out on the open connection;
        // swapping the two lines would drop it.
        Send(command.CsLogout());
        Close();
    }
    /// <summary>
    /// These requests only build a packet and send it; none of them waits for or returns a reply.
    /// </summary>
    public void CsRequestAvatarInfo() { Send(command.CsRequestAvatarInfo()); }
    public void getOtherAvatarInfo(int id) { Send(command.CsRequestOtherAvatarInfo(id)); }
    public void CsGetStory(int libId, int num, int lang) { Send(command.CsGetStory(libId, num, lang)); }

    #endregion

    #region Server To Client

    /// <summary>
    /// アバター情報。汎用の項目名で届くので、AvatarParamへ次のように対応させる (スタンドインサーバも同じ):
    /// parentAvatarServerGroupId=id, avatarName=name, basicDataDexterity=gems, basicDataIntelligence=rGems,
    /// basicDataPower=exp, basicDataVitality=level, currTitle=energy, titleHonorPoint=energyMax,
    /// winCount=recoveryInterval, loseCount=remainTime, drawCount=partNum, statusValue=deckInvMax,
    /// serverGroupIds=[カオシウム白,緑,青,赤,黄], currAchievements=partInvIdSet, enableDuelAchievements=partIdSet,
    /// enableEventPlayAchievements=partUsedSet, receivedHonorPointsPerDay=partEndAtSet,
    /// infoText1=deckNameSet, infoText2=deckVerifiedSet, infoList1=deckIdSet, infoList2〜25=deckCard1〜24IdSet,
    /// infoList26=nextIdxTwoSet, infoList27=nextIdxThreeSet, infoList28=cardInvIdSet, infoList29=cardInvCcIdSet,
    /// infoList30=clCharaIDSet, infoList31=clLevelSet, infoList32=clPointSet, infoList33=clStoryNum。
    /// achievementCount, receivedHonorPointsPerDayAchievementId, infoValue, infoText3〜4, infoList34〜40は使わない。
    /// </summary>
    public void ScAvatarInfo(int parentAvatarServerGroupId, string avatarName, int basicDataDexterity, int basicDataIntelligence,
        int basicDataPower, int basicDataVitality, int currTitle, int titleHonorPoint, int winCount, int loseCount, int drawCount,
        int statusValue, int[] serverGroupIds, int[] currAchievements, int[] enableDuelAchievements, int[] enableEventPlayAchievements,
        int achievementCount, int receivedHonorPointsPerDayAchievementId, int[] receivedHonorPointsPerDay, string infoText1,
        string infoText2, int[] infoList1, int[] infoList2, int[] infoList3, int[] infoList4, int[] infoList5, int[] infoList6,
        int[] infoList7, int[] infoList8, int[] infoList9, int[] infoList10, int[] infoList11, int[] infoList12, int[] infoList13,
        int[] infoList14, int[] infoList15, int[] infoList16, int[] infoList17, int[] infoList18, int[] infoList19, int[] infoList20,
        int[] infoList21, int[] infoList22, int[] infoList23, int[] infoList24, int[] infoList25, int[] infoList26, int infoValue,
        int[] infoList27, int[] infoList28, int[] infoList29, int[] infoList30, int[] infoList31, string infoText3, int[] infoList32,
        int[] infoList33, int[] infoList34, int[] infoList35, int[] infoList36, int[] infoList37, int[] infoList38, int[] infoList39,
        string infoText4, int[] infoList40)
    {
        // serverGroupIds is read at indexes 0 to 4 for the five chaosium colours, so it must hold
        // at least five values, or an IndexOutOfRangeException stops the handler before anything
        // changes; for example {3,0,1,0,2} gives white 3, green 0, blue 1, red 0 and yellow 2.
        var p = new AvatarParam
        {
            id = parentAvatarServerGroupId,
            name = avatarName,
            gems = basicDataDexterity,
            rGems = basicDataIntelligence,
            exp = basicDataPower,
            level = basicDataVitality,
            energy = currTitle,
            energyMax = titleHonorPoint,
            recoveryInterval = winCount,
            remainTime = loseCount,
            partNum = drawCount,
            deckInvMax = statusValue,
            chaosiumWhite = serverGroupIds[0],
            chaosiumGreen = serverGroupIds[1],
            chaosiumBlue = serverGroupIds[2],
            chaosiumRed = serverGroupIds[3],
            chaosiumYellow = serverGroupIds[4],
            partInvIdSet = currAchievements,
            partIdSet = enableDuelAchievements,
            partUsedSet = enableEventPlayAchievements,
            partEndAtSet = receivedHonorPointsPerDay,
            deckNameSet = infoText1,
            deckVerifiedSet = infoText2,
            deckIdSet = infoList1,
            deckCard1IdSet = infoList2, deckCard2IdSet = infoList3, deckCard3IdSet = infoList4, deckCard4IdSet = infoList5,
            deckCard5IdSet = infoList6, deckCard6IdSet = infoList7, deckCard7IdSet = infoList8, deckCard8IdSet = infoList9,
            deckCard9IdSet = infoList10, deckCard10IdSet = infoList11, deckCard11IdSet = infoList12, deckCard12IdSet = infoList13,
            deckCard13IdSet = infoList14, deckCard14IdSet = infoList15, deckCard15IdSet = infoList16, deckCard16IdSet = infoList17,
            deckCard17IdSet = infoList18, deckCard18IdSet = infoList19, deckCard19IdSet = infoList20, deckCard20IdSet = infoList21,
            deckCard21IdSet = infoList22, deckCard22IdSet = infoList23, deckCard23IdSet = infoList24, deckCard24IdSet = infoList25,
            nextIdxTwoSet = infoList26,
            nextIdxThreeSet = infoList27,
            cardInvIdSet = infoList28,
            cardInvCcIdSet = infoList29,
            clCharaIDSet = infoList30,
            clLevelSet = infoList31,
            clPointSet = infoList32,
            clStoryNum = infoList33,
        };
        // The part inventory is cleared first, then the Avatar built from p is assigned, and the
        // state moves to AvatarReady last, so when the state changes Player.Instance.Avatar
        // already holds the new avatar.
        AvatarPartInventory.ResetData();
        Player.Instance.Avatar = new Avatar(p);
        Player.Instance.SetState(PlayerState.AvatarReady);
    }

    /// <summary>
    /// Only logged: these achievement and register packets, and the story-info, friend, player,
    /// channel, rank and relogin packets below that call Logging, change no model state.
    /// </summary>
    public void ScAchievementInfo(string id, string name, string need, string description, string imageUrl) { Logging("ScAchievementInfo", id); }
    public void ScRegisterInfo(string value) { Logging("ScRegisterInfo", value); }

    /// <summary>
    /// 他のアバター: currTitleはランク、inventionは着ているパーツIDの "ID,ID,..."
    /// </summary>
    public void ScOtherAvatarInfo(int parentAvatarServerGroupId, string avatarName, int currTitle, string invention)
    {
        // string2intArray turns the comma-separated invention text into the int array that
        // OtherAvatar.UpdateParam takes, alongside the ID, name and rank.
        OtherAvatar.UpdateParam(parentAvatarServerGroupId, avatarName, currTitle, string2intArray(invention));
    }

    public void ScStoryInfo(int librariesStoryId, int contentId, string returnDate, string eventBadgeUrl, string eventBadgeLinkUrl, string eventBadgeText, int eventBadgeLinkUrlWindow) { Logging("ScStoryInfo", librariesStoryId); }
    public void ScFriendListInfo(string summonFriendList, string deleteFriendList, string comeBackFriendList, string friendList) { Logging("ScFriendListInfo"); }
    public void ScExistPlayerInfo(string avatarName, int existFlg, int avatarServerGroupId) { Logging("ScExistPlayerInfo", avatarName); }

    /// <summary>
    /// None of the nineteen channel strings is read; only the event name is logged.
    /// </summary>
    public void ScChannelListInfo(string c0, string c1, string c2, string c3, string c4, string c5, string c6, string c7, string c8, string c9,
        string c10, string c11, string c12, string c13, string c14, string c15, string c16, string c17, string c18)
    {
        Logging("ScChannelListInfo");
    }

    /// <summary>
    /// All three rank values are logged, but none is stored on the avatar.
    /// </summary>
    public void ScUpdateRank(int rankKind, int rankRate, int rankPoint) { Logging("ScUpdateRank", rankKind, rankRate, rankPoint); }
    public void ScAchievementClear(int result, int parentAchievementServerGroupId, int currAchievement, int currenDuelAchievement, int currenEventPlayAchievement) { Logging("ScAchievementClear", result); }
    public void ScAddNewAchievement(int parentAchievementServerGroupId, int achievementCnt) { Logging("ScAddNewAchievement"); }
    public void ScDeleteAchievement(int result, int parentAchievementServerGroupId) { Logging("ScDeleteAchievement"); }
    public void ScUpdateAchievementInfo(int radioGroup, int id, int result) { Logging("ScUpdateAchievementInfo"); }
    public void ScResultAvatarsList(string avatarsStatus) { Logging("ScResultAvatarsList"); }
    public void ScUpdateAchievementData(int[] achievementsComplete, int[] achievementsCurrentDuel, int[] achievementsCurrentEventPlay, string achievementData) { Logging("ScUpdateAchievementData"); }
    public void ScUpdateAchievementProgress(int rewardPoint, int displayMark, int getPercent) { Logging("ScUpdateAchievementProgress"); }
    /// <summary>
    /// ストーリーの本文: librariesStoryId=ストーリーID、beforeDetail=題、returnPath=副題、afterDetail=本文 (スタンドインサーバも同じ)
    /// </summary>
    public void ScStoryContent(int librariesStoryId, string beforeDetail, string returnPath, string afterDetail)
    {
        // This is the only story packet here whose data is kept; the four values go to
        // Story.UpdateParam unchanged and in packet order.
        Story.UpdateParam(librariesStoryId, beforeDetail, returnPath, afterDetail);
    }
    /// <summary>
    /// Only logs; no session or model state is restored here.
    /// </summary>
    public void ScReloginOk() { Logging("ScReloginOk"); }

    #endregion
}
