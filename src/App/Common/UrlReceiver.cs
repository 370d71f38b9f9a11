using System;
using UnityEngine;

/// <summary>
/// アプリを開いたURLからプロモコードを受け取る
/// </summary>
public class UrlReceiver : MonoBehaviour
{
    /// <summary>
    /// 受け取ったプロモコード
    /// </summary>
    public string PromoCode;

    /// <summary>
    /// サーバに送信済みのプロモコード
    /// </summary>
    public string BeforeCode;

    /// <summary>
    /// アプリを開いたURL (…?code=XXXX) を受け取る
    /// </summary>
    public void ReceiveURL(string url)
    {
        Debugger.Log("UrlReceiver", url);
        int q = url.IndexOf("code=", StringComparison.Ordinal);
        PromoCode = q < 0 ? string.Empty : Uri.UnescapeDataString(url.Substring(q + 5).Split('&')[0]);
    }
}
