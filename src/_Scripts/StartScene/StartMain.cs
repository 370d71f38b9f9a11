using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// スタートのメインクラス
/// </summary>
public class StartMain : MonoBehaviour
{
    #region Enum
    /// <summary>
    /// シーンの状態
    /// </summary>
    public enum SceneState
    {
        Start,      // スタート
        Maintain,   // メンテナンス
        Title,      // タイトル
        Register,   // ユーザー登録
        Lobby,      // ロビー
        BattleLobby,// バトル用のロビー
        Battle,     // バトル
        DeckSelect, // デッキ選択
        DeckEdit,   // デッキ編集
        Match,      // マッチング
        Restart,    // リスタート
        Darkroom,   // 暗室
		Download,   // ダウンロード
        AvatarCloset,// クローゼット
    }
    #endregion Enum

    #region Field
    /// <summary>
    /// Listed in the same order as SceneState. Add new scenes to both together.
    /// </summary>
    private readonly string[] SceneNameSet =
    {
        "Start",    // スタート
        "Maintain", // メンテナンス
        "Title",    // タイトル
        "Register", // ユーザー登録
        "Lobby",    // ロビー
        "BattleLobby", // ロビー
        "Battle",   // バトル
        "DeckSelect",// デッキ選択
        "DeckEdit",  // デッキ編集
        "Match",     // マッチング
        "Restart",   // リスタート
        "Darkroom",  // 暗室
		"Download",  // ダウンロード
        "AvatarCloset",// クローゼット
    };
    #endregion Field

    #region Initialize

    /// <summary>
    /// 開始時Start関数
    /// </summary>
    private void Start()
    {
        Debug.Log("TEST");
        // ガベージコレクションを回す
        Resources.UnloadUnusedAssets();
        // UnloadUnusedAssets is asynchronous, so this collection runs before the unload has
        // finished.
        System.GC.Collect();

        // Any of these scenes that is still loaded is unloaded first, so the additive load of
        // "main" does not sit on top of an old copy.
        foreach (var name in SceneNameSet)
        {
            if (SceneManager.GetSceneByName(name).isLoaded)
            {
                SceneManager.UnloadScene(name);
            }
        }

        // メインシーンをロード
        SceneManager.LoadScene("main", LoadSceneMode.Additive);
    }

    /// <summary>
    /// マスターデータのダウンロードを終了してからメインに遷移するために追加した関数
    /// </summary>
    public void RestartMain()
    {
        // ガベージコレクションを回す
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // コンポーネントのワーストがマイナスにならなくて済む
        Unlight.Models.AvatarPartInventory.ResetData();
        // Cached model data is cleared before the scenes are unloaded and the controller restarts.
        Unlight.Models.Game.ResetData();
        Unlight.Models.Story.ResetData();

        foreach (var name in SceneNameSet)
        {
            if (SceneManager.GetSceneByName(name).isLoaded)
            {
                SceneManager.UnloadScene(name);
            }
        }

        // Unlike Start, this does not load "main". The restart is left to MainController.
        MainController.Instance.Restart();
    }
    #endregion Initialize
}
