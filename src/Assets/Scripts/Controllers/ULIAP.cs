// Stand-in for the shop's purchase manager (the app store's in-app purchases): no billing service
// exists here. It is loaded at once, has no store prices (Failed), and answers every purchase as not
// paid. It never reports a purchase to the server by itself.
using UnityEngine;

/// <summary>
/// 課金 (アプリ内購入) の窓口
/// </summary>
public class ULIAP : MonoBehaviour
{
    /// <summary>
    /// 初期化が終わったか
    /// </summary>
    public bool Loaded { get; private set; }

    /// <summary>
    /// ストアの商品情報が得られなかったか
    /// </summary>
    public bool Failed { get; private set; }

    void Start()
    {
        Failed = true;
        Loaded = true;
    }

    /// <summary>
    /// ストアでの価格の表示 (得られなければ "0")
    /// </summary>
    public string GetLocalizedPriceStr(int rmItemId)
    {
        return "0";
    }

    /// <summary>
    /// 購入する: 支払いはできないので、その旨を出してショップを操作できる状態に戻す
    /// </summary>
    public void Purchase(int rmItemId)
    {
        Debugger.Log("ULIAP: no billing for item", rmItemId);
        Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("購入できませんでした"));
        DarkroomController.Instance.OnDontTouch(false);
    }
}
