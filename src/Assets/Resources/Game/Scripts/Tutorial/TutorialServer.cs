using UnityEngine;
using Unlight.Models;

/// <summary>
/// チュートリアルの対戦サーバ (通信しない)。台本 (TutorialState) に沿って対戦のモデルを動かす
/// </summary>
public class TutorialServer : BattleServer
{
    private static TutorialServer instance;

    public static new TutorialServer Instance
    {
        get { return instance ?? (instance = new TutorialServer()); }
    }

    private TutorialServer()
    {
        serverName = "Tutorial";
    }

    /// <summary>
    /// ターン終了ボタンを押してよい段階か
    /// </summary>
    public bool IsEndTurnEnable()
    {
        return false;
    }

    /// <summary>
    /// 対戦相手の見た目 (パーツID)
    /// </summary>
    public int[] GetTutorialRandomAvatarPartsSet()
    {
        return new int[0];
    }
}
