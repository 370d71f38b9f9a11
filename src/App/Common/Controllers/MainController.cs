/*
 * Drives the whole game: scene changes, the loading screen, error display and sign-in. Awake
 * resets the models and reads the connection settings. Start applies the language and runs Boot,
 * which downloads assets, loads master data through ConstLoader, switches to Title and signs in.
 * Every scene change goes through SwitchState, whose Switch coroutines run one at a time. Each
 * covers the change with the loading screen, unloads the old scene, reconnects to the lobby or
 * reboots when needed, and loads the new scene additively. Restart only sets a flag that the next
 * switch to Title acts on.
 */
using System;
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unlight.Models;

/// <summary>
/// ゲーム全体の制御 (シーン遷移、ロード画面、エラー表示、サインイン)
/// シーン "main" の "MainController" に ConstLoader と共に置かれる
/// </summary>
public class MainController : BaseController
{
    /// <summary>
    /// シーンの状態 (シーン名と同じ)
    /// </summary>
    public enum SceneState
    {
        /// <summary>
        /// Each name is used through ToString as a scene name to load or unload, so a renamed
        /// member needs a scene of the same name.
        /// </summary>
        Start,
        Maintain,
        Title,
        Register,
        Lobby,
        BattleLobby,
        Battle,
        DeckSelect,
        DeckEdit,
        Match,
        Restart,
        Darkroom,
        Download,
        AvatarCloset,
        CharaLibrary,
        CharaStory,
    }

    /// <summary>
    /// 接続先の設定 (Resources/Settings.json)
    /// </summary>
    [Serializable]
    private class Settings
    {
        /// <summary>
        /// These defaults apply when no Settings asset exists.
        /// </summary>
        public string AuthHost = "localhost";
        public int AuthPort;
        public string ServerInfoURL = string.Empty;
    }

    private static MainController instance;

    [SerializeField]
    private Loading loading;

    /// <summary>
    /// state is the scene last loaded. target is the latest one requested, and it is set at once
    /// even while an earlier switch is still waiting.
    /// </summary>
    private SceneState state = SceneState.Start;
    private SceneState target = SceneState.Start;
    /// <summary>
    /// True while a Switch coroutine runs; later ones wait, so scene changes never overlap.
    /// </summary>
    private bool switching;
    private bool restart;
    private string lastCommand = string.Empty;
    private Settings settings;
    private OptionManager optionManager;

    public static new MainController Instance
    {
        get { return instance; }
    }

    public SceneState State
    {
        get { return state; }
    }

    public ConstLoader ConstLoader { get; private set; }

    /// <summary>
    /// アセットなどサーバ情報のURL
    /// </summary>
    public string ServerInfoURL
    {
        get { return settings.ServerInfoURL; }
    }

    /// <summary>
    /// ランクマッチの期間 (日本時間の今月)
    /// </summary>
    public DateTime RankMatchStart
    {
        get
        {
            // Nine hours are added to UTC before the first of the month is taken. At 20:00 UTC on
            // a month's last day, the shifted time already falls on the next month's first day, so
            // the period is the next month. The result has Kind Unspecified.
            DateTime jst = DateTime.UtcNow.AddHours(9);
            return new DateTime(jst.Year, jst.Month, 1);
        }
    }

    public DateTime RankMatchEnd
    {
        // One second before the next period starts, which is the last whole second of the month.
        get { return RankMatchStart.AddMonths(1).AddSeconds(-1); }
    }

    void Awake()
    {
        instance = this;
        ResetModels();
        ConstLoader = GetComponent<ConstLoader>();
        var asset = Resources.Load<TextAsset>("Settings");
        settings = asset != null ? JsonUtility.FromJson<Settings>(asset.text) : new Settings();
    }

    new void Start()
    {
        base.Start();
        ChangeLang();
        StartCoroutine(Boot());
    }

    /// <summary>
    /// アセットをダウンロードし、マスターデータ (お知らせの宝物がアセットの画像を引く) を読んでから
    /// タイトルへ進み、サインインする
    /// </summary>
    private IEnumerator Boot()
    {
        // SwitchState only starts a coroutine, so SignIn runs right away while the Title scene is
        // still loading.
        yield return StartCoroutine(LoadAssets());
        SwitchState(SceneState.Title, true);
        SignIn();
    }

    private IEnumerator LoadAssets()
    {
        yield return StartCoroutine(GetComponent<AssetBundleDownloader>().AssetsDownLoad(loading));
        ConstLoader.Load();
    }

    /// <summary>
    /// 認証サーバに接続してサインインする (初回はアカウント登録から)
    /// </summary>
    private void SignIn()
    {
        AuthServer.Instance.SignIn(settings.AuthHost, settings.AuthPort);
    }

    /// <summary>
    /// 言語設定を反映する
    /// </summary>
    public void ChangeLang()
    {
        // Any Lang other than 1 selects Japanese.
        LocalizationManager.CurrentLanguage = Player.Instance.Lang == 1 ? "English" : "Japanese";
        ErrorMessages.InitializeLocalization();
        ConstPhrase.InitializeLocalization();
    }

    /// <summary>
    /// 通信コマンドの記録 (エラー時のログ用)
    /// </summary>
    public void SetCommand(string command)
    {
        lastCommand = command;
    }

    /// <summary>
    /// シーンを切り替える。fadeOutがfalseなら、ロード画面は遷移先が自分で閉じる
    /// </summary>
    public void SwitchState(SceneState next, bool fadeOut = true)
    {
        target = next;
        StartCoroutine(Switch(next, fadeOut));
    }

    private IEnumerator Switch(SceneState next, bool fadeOut)
    {
        // Coroutines run on the main thread, so the first waiter to resume sets switching and any
        // others keep waiting.
        while (switching)
        {
            yield return null;
        }
        switching = true;
        Debugger.Log("SwitchState", state, "->", next);
        FadeIn(0.3f);
        // The loading screen is shown and given 0.3 seconds before the old scene is unloaded.
        yield return new WaitForSeconds(0.3f);
        // The Start state has no scene of its own to unload.
        if (state != SceneState.Start && SceneManager.GetSceneByName(state.ToString()).isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync(state.ToString());
        }
        if (next == SceneState.Lobby && !LobbyServer.Instance.Connected)
        {
            yield return StartCoroutine(Relogin());
        }
        if (next == SceneState.Title && restart)
        {
            yield return StartCoroutine(Reboot());
        }
        state = next;
        // Loading additively keeps the scene that holds this controller alive.
        yield return SceneManager.LoadSceneAsync(next.ToString(), LoadSceneMode.Additive);
        // switching is cleared before the fade-out. With fadeOut false, the loading screen stays
        // until the new scene closes it.
        switching = false;
        if (fadeOut)
        {
            FadeOut();
        }
    }

    /// <summary>
    /// 対戦に入る時に抜けたロビーサーバ (とそれが知らせるデータサーバ) に入り直し、アバターの情報 (対戦の報酬も) が届くのを待つ
    /// </summary>
    private IEnumerator Relogin()
    {
        var before = Player.Instance.Avatar;
        LobbyServer.Instance.Connect();
        LobbyServer.Instance.Negotiation();
        // The loop ends only when Player.Avatar refers to a different object than it did before
        // the connect.
        while (Player.Instance.Avatar == before)
        {
            yield return null;
        }
    }

    /// <summary>
    /// ロード画面を出す
    /// </summary>
    public void FadeIn(float time)
    {
        loading.Show(time);
    }

    /// <summary>
    /// ロード画面を閉じる。閉じ終わったらactを呼ぶ
    /// </summary>
    public void FadeOut(float time = 1f, Action act = null)
    {
        loading.Hide(time);
        if (act != null)
        {
            // WaitForSeconds uses scaled time, so act fires later when Time.timeScale is small.
            StartCoroutine(AfterWait(time, act));
        }
    }

    private IEnumerator AfterWait(float time, Action act)
    {
        yield return new WaitForSeconds(time);
        act();
    }

    public static Tween GetWaitTween(float time)
    {
        // An empty sequence holding only the interval, usable as a delay.
        return DOTween.Sequence().AppendInterval(time);
    }

    /// <summary>
    /// サーバからのエラー番号を表示する
    /// </summary>
    public void ErrorNo(int no)
    {
        Debugger.LogAlert("ErrorNo", no, "last command", lastCommand);
        Alerter.Instance.Show(ErrorMessages.Get(no));
    }

    /// <summary>
    /// サーバとの接続が切れた: リスタート画面へ
    /// </summary>
    public void SocketClose(string serverName)
    {
        Debugger.LogAlert("SocketClose", serverName, "last command", lastCommand);
        // Checking target rather than state keeps a second disconnect from queuing another switch
        // to Restart.
        if (target != SceneState.Restart)
        {
            SwitchState(SceneState.Restart, true);
        }
    }

    public void GotoTitleFromError()
    {
        SwitchState(SceneState.Title, true);
    }

    /// <summary>
    /// 次にタイトルへ移る時に、接続を閉じ、モデルを初期化して、サインインし直す (保存されたアカウントで)
    /// </summary>
    public void Restart()
    {
        // Only sets the flag. Switch runs Reboot on the next change to Title.
        restart = true;
    }

    /// <summary>
    /// 起動時にアセットが取れていなければ取り直してからサインインする (失敗すればタイトルの後にリスタート画面)
    /// </summary>
    private IEnumerator Reboot()
    {
        // The flag is cleared first, so a later switch to Title does not reboot again.
        restart = false;
        AuthServer.Instance.Close();
        LobbyServer.Instance.Close();
        DataServer.Instance.Close();
        ResetModels();
        // Assets are fetched again only when the downloader holds no bundles, and that path also
        // reloads master data.
        if (!GetComponent<AssetBundleDownloader>().HasBundles)
        {
            yield return StartCoroutine(LoadAssets());
        }
        SignIn();
    }

    /// <summary>
    /// Also run from Awake, so the models are reset before any scene reads them.
    /// </summary>
    private static void ResetModels()
    {
        Player.Instance.Reset();
        AvatarPartInventory.ResetData();
        Game.ResetData();
        Story.ResetData();
        CardInventory.__cardInventories.Clear();
    }

    /// <summary>
    /// オプションからの移行コード処理 (返答をそのオプションへ返す)
    /// </summary>
    public void NewTransitionCode(OptionManager option, string pass)
    {
        // Only the last caller is kept, and replies reach it through TransitionCodeOption.
        optionManager = option;
        LobbyServer.Instance.CsNewTransitionCode(pass);
    }

    public void SetTransitionCode(OptionManager option, string code)
    {
        optionManager = option;
        LobbyServer.Instance.CsSetTransitionCode(code);
    }

    public void SaveTrasitionCodeOk(OptionManager option, string code)
    {
        optionManager = option;
        LobbyServer.Instance.CsSaveTrasitionCodeOk(code);
    }

    /// <summary>
    /// 移行コードの返答を受けるオプション画面 (無ければnull)
    /// </summary>
    public OptionManager TransitionCodeOption
    {
        get { return optionManager; }
    }
}
