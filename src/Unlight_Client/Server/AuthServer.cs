/*
 * Runs account registration and SRP sign-in against the authentication server, through a singleton
 * created on first access. SignIn connects and then either starts authentication or makes a new
 * account and registers it. Server replies arrive as Sc methods that carry the exchange on: a
 * register result of 0 leads to Authenticate, ScAuthReturn answers with a matcher, and ScAuthCert
 * checks the server's proof and stores the user number and session key. The srp field keeps state
 * between these calls. ScAuthReturn and ScAuthCert therefore need a prior Register, Authenticate
 * or ScRequestReregister.
 */
using UnityEngine;
using Unlight.Models;
using Unlight.Network;

/// <summary>
/// 認証サーバ: アカウント登録とSRP-6aでのサインイン。
/// ScAuthReturnの1つ目の文字列はソルト (サーバが登録時のソルトを返す)。
/// ScAuthCertの1つ目は証明 M2、2つ目はユーザ番号。
/// </summary>
public class AuthServer : Server
{
    private static AuthServer instance;
    private readonly AuthCommand command;
    private Srp srp;

    public static new AuthServer Instance
    {
        get { return instance ?? (instance = new AuthServer()); }
    }

    private AuthServer()
    {
        serverName = "Auth";
        command = new AuthCommand();
        // The same command object is handed to the base class as hostCommand.
        hostCommand = command;
    }

    /// <summary>
    /// サインインで決まったユーザ番号
    /// </summary>
    public int UserId { get; private set; }

    /// <summary>
    /// サインインで決まったセッションキー (16進)
    /// </summary>
    public string SessionKey { get; private set; }

    /// <summary>
    /// 接続してサインインする。初回起動ならアカウントを作って登録する
    /// </summary>
    public void SignIn(string address, int port)
    {
        Connect(address, port);
        // If the connection fails, the close is reported and no sign-in is attempted.
        if (!Connected)
        {
            MainController.Instance.SocketClose(serverName);
            return;
        }
        if (Player.Instance.HasAccount)
        {
            Authenticate();
        }
        else
        {
            Player.Instance.MakeAccount();
            Register();
        }
    }

    private void Register()
    {
        string salt, verifier;
        srp = new Srp(Player.Instance.Name, Player.Instance.Password);
        srp.MakeVerifier(out salt, out verifier);
        host.SendCommand(command.CsRegister(Player.Instance.Name, string.Empty, salt, verifier));
    }

    private void Authenticate()
    {
        // A fresh Srp is made for every attempt, so no values from an earlier exchange carry over.
        srp = new Srp(Player.Instance.Name, Player.Instance.Password);
        host.SendCommand(command.CsAuthStart(Player.Instance.Name, srp.Start()));
    }

    public void CsUpdateTutoPlay(int type)
    {
        host.SendCommand(command.CsUpdateTutoPlay(type));
    }

    public void ScRegisterResult(int num)
    {
        if (num == 0)
        {
            Authenticate();
        }
        else
        {
            // 名前が使われていたので作り直す
            Player.Instance.MakeAccount();
            // Each nonzero result makes another account and registers again; the number of
            // attempts has no limit.
            Register();
        }
    }

    public void ScAuthReturn(string salt, string serverPubKey)
    {
        string matcher = srp.Matcher(salt, serverPubKey);
        // When no matcher can be computed from the server's salt and public key, sign-in ends
        // through ScAuthFail and no reply is sent.
        if (matcher == null)
        {
            ScAuthFail();
            return;
        }
        host.SendCommand(command.CsAuthGetMatcher(matcher));
    }

    public void ScAuthCert(string cert, int userNo)
    {
        if (!srp.CheckCert(cert))
        {
            ScAuthFail();
            return;
        }
        // Only a proof that passes the check sets UserId and SessionKey; nothing further is
        // started here.
        UserId = userNo;
        SessionKey = srp.SessionKey;
    }

    public void ScAuthFail()
    {
        Debug.Log("AuthServer: sign-in failed");
        MainController.Instance.ErrorNo(0);
    }

    public void ScKeepAlive()
    {
    }

    /// <summary>
    /// サーバがこのアカウントを知らない、または照合に失敗した: 今の名前とパスワードで登録し直す
    /// </summary>
    public void ScRequestReregister()
    {
        string salt, verifier;
        srp = new Srp(Player.Instance.Name, Player.Instance.Password);
        srp.MakeVerifier(out salt, out verifier);
        // Unlike Register, no new account is made here, so the stored name and password are
        // registered again.
        host.SendCommand(command.CsReregister(Player.Instance.Name, salt, verifier));
    }

    public void ScLobbyServerInfo(string address, int port)
    {
        // The lobby connection is opened before negotiation starts on it.
        LobbyServer.Instance.Connect(address, port);
        LobbyServer.Instance.Negotiation();
    }

    public void ScVersionInfo(int libraryLatest, int resourceLatest, int libraryLimit, int resourceLimit, int captureUrlCount)
    {
        // The version numbers are only logged and nothing is checked against them.
        Logging("ScVersionInfo", libraryLatest, resourceLatest, libraryLimit, resourceLimit, captureUrlCount);
    }

    public void ScMentenanceInfo(string message)
    {
        Alerter.Instance.Show(message);
    }
}
