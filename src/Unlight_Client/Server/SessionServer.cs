/*
 * Negotiation takes the key and user id from AuthServer, installs the key on the host and sends
 * the unencrypted opening. The replies arrive as ScNegoCert and then ScLoginCert; ScLoginCert
 * checks the server's signature, sets IsLogin and starts a keep-alive loop. Subclasses supply the
 * three command payloads and may react in OnLogin.
 */
using System.Collections;
using UnityEngine;
using Unlight.Network;

/// <summary>
/// サインインのセッションキーで入るサーバ (ロビー、データ、マッチ、バトル) の共通部分
/// 最初の CsNegotiation(uid) だけ暗号化せずに送り、以後はセッションキーで暗号化する。
/// ScNegoCert(証明書, ok) には CsLogin(ok, SHA-256(キー + 証明書)) で答え、
/// ScLoginCert(SHA-256(証明書 + キー), ok) でサーバもキーを持つことを確かめる。
/// </summary>
public abstract class SessionServer : Server
{
    /// <summary>
    /// キープアライブを送る間隔 (秒)
    /// </summary>
    private const float KeepAliveInterval = 60f;

    private string sessionKey;
    private string certificate;
    private Coroutine keepAlive;

    public bool IsLogin { get; private set; }

    protected abstract byte[] NegotiationCommand(int uid);

    protected abstract byte[] LoginCommand(string ok, string sign);

    protected abstract byte[] KeepAliveCommand();

    /// <summary>
    /// サインインしたセッションでこのサーバに入る
    /// </summary>
    public void Negotiation()
    {
        // IsLogin drops to false at the start of each attempt and is set again only after
        // ScLoginCert accepts.
        IsLogin = false;
        if (!Connected)
        {
            Debug.Log(serverName + "Server: not connected");
            MainController.Instance.SocketClose(serverName);
            return;
        }
        sessionKey = AuthServer.Instance.SessionKey;
        // The key is read from AuthServer on each call, so a later sign-in takes effect only at
        // the next Negotiation.
        host.SetSession(sessionKey);
        host.SendCommandWithoutCrypt(NegotiationCommand(AuthServer.Instance.UserId));
    }

    public void ScNegoCert(string cert, string ok)
    {
        certificate = cert;
        host.SendCommand(LoginCommand(ok, Srp.Sign(sessionKey, cert)));
    }

    public void ScLoginCert(string cert, string ok)
    {
        if (cert != Srp.Sign(certificate, sessionKey))
        {
            ScLoginFail();
            return;
        }
        IsLogin = true;
        EnableCloseAction();
        // Stops the loop left from an earlier login, so that only one keep-alive loop runs.
        if (keepAlive != null)
        {
            SteadMonoBehaviour.Instance.StopCoroutine(keepAlive);
        }
        keepAlive = SteadMonoBehaviour.StartSteadCoroutine(KeepAlive());
        OnLogin();
    }

    /// <summary>
    /// ログインできた時の処理
    /// </summary>
    protected virtual void OnLogin()
    {
    }

    public void ScLoginFail()
    {
        Debug.Log(serverName + "Server: login failed");
        IsLogin = false;
        MainController.Instance.ErrorNo(0);
    }

    public void ScKeepAlive()
    {
    }

    protected void Send(byte[] data)
    {
        host.SendCommand(data);
    }

    private IEnumerator KeepAlive()
    {
        while (Connected)
        {
            // The first keep-alive goes out a full interval after login. The check after the wait
            // stops a send once Connected is false, and the loop then ends.
            yield return new WaitForSeconds(KeepAliveInterval);
            if (Connected)
            {
                Send(KeepAliveCommand());
            }
        }
    }
}
