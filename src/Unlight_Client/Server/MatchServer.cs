/*
 * Runs the matchmaking session. CsMatchStart asks for an opponent, and the replies pass stage IDs
 * and the matched room to MatchController, record the battle server's address and port, and update
 * the opponent in OtherAvatar. The command numbers follow CsCommandEnum's declaration order.
 */
using Unlight.Models;
using Unlight.Network;

/// <summary>
/// マッチのコマンド番号 (宣言順に0から。サーバも同じ番号)
/// </summary>
public enum CsCommandEnum
{
    CsNegotiation,
    CsLogin,
    CsGetStageInfo,
    CsMatchStart,
    CsLogout,
    /// <summary>
    /// Each member's number is its position, so only adding new members at the end keeps existing
    /// numbers; inserting or reordering shifts every later value.
    /// </summary>
    CsKeepAlive,
}

/// <summary>
/// マッチサーバ: 対戦相手を探し、対戦サーバと対戦部屋を教わる。
/// ScStageInfoはランク、カジュアル、イベントのステージID、
/// ScOtherAvatarInfoのstageは相手のランク、hostLocationは相手の着ているパーツIDの "ID,ID,..."
/// </summary>
public class MatchServer : SessionServer
{
    private static MatchServer instance;
    private readonly MatchCommand command;

    public static new MatchServer Instance
    {
        get { return instance ?? (instance = new MatchServer()); }
    }

    private MatchServer()
    {
        serverName = "Match";
        command = new MatchCommand();
        // hostCommand shares this MatchCommand, so one object builds every match packet.
        hostCommand = command;
    }

    protected override byte[] NegotiationCommand(int uid) { return command.CsNegotiation(uid); }
    protected override byte[] LoginCommand(string ok, string sign) { return command.CsLogin(ok, sign); }
    protected override byte[] KeepAliveCommand() { return command.CsKeepAlive(); }

    public void CsMatchStart(int type, int deckId) { Send(command.CsMatchStart(type, deckId)); }
    public void CsKeepAlive() { Send(command.CsKeepAlive()); }

    /// <summary>
    /// マッチをやめて切断する
    /// </summary>
    public void CsLogout()
    {
        Send(command.CsLogout());
        // Logout is sent before Close so it goes out while the connection is still open.
        Close();
    }

    public void ScStageInfo(int rankStageId, int casualStageId, int eventStageId)
    {
        if (MatchController.Instance != null)
        {
            MatchController.Instance.SetStageInfo(rankStageId, casualStageId, eventStageId);
        }
    }

    public void ScBattleServerInfo(string host, int port)
    {
        // The host and port are only stored on BattleServer; no connection is made here.
        BattleServer.Instance.Address = host;
        BattleServer.Instance.Port = port;
    }

    public void ScMatchOk(int roomId)
    {
        if (MatchController.Instance != null)
        {
            MatchController.Instance.ScMatchOk(roomId);
        }
    }

    public void ScRentoryInfo(string name, int avatarId, int deckId, int[] renArray)
    {
        // Rental info is logged and otherwise ignored.
        Logging("ScRentoryInfo", name, avatarId, deckId);
    }

    public void ScOtherAvatarInfo(int avatarId, string name, int rank, string parts)
    {
        OtherAvatar.UpdateParam(avatarId, name, rank, string2intArray(parts));
    }
}
