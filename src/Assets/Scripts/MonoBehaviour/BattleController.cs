/*
 * Runs the battle scene on the client and ties it to the server and to the game events. In online
 * mode, Start connects and chains coroutines: connect, heartbeat and negotiation, login, wait for
 * a match room id, request the battle, wait for all avatar info, wait for the Battle state, and
 * finally load the stage. In tutorial mode it waits for the player entrant and then starts room 1.
 * Play-phase events and the untouchable event switch input gestures, slide the player UI and run
 * the sun/moon mark loop. The public action methods log in green and forward to
 * BattleServerSwitcher, and OnDestroy undoes what Start attached to the main camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using Unlight;
using Unlight.Models;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Exposes itself through the static Instance. Instance is only valid between Start and OnDestroy,
/// so callers reached before Start or after destruction get null.
/// </summary>
public class BattleController : BaseController
{
    /// <summary>
    /// PlayerUIバーのUI
    /// </summary>
    [SerializeField] private Transform playerUIBar = null;
    /// <summary>
    /// このクラスの instance
    /// </summary>
	static BattleController instance;
    /// <summary>
    /// 現在のバトル状況を表示するためのテキストオブジェクト
    /// </summary>
    [SerializeField] public TextMeshProUGUI battleUICardText;
    /// <summary>
    /// 現在のバトル状況を表示するためのテキストオブジェクト
    /// </summary>
    [SerializeField] public TextMeshProUGUI battleUICardName;
    /// <summary>
    /// shows battle ui text panel.
    /// </summary>
    [SerializeField] private AlphaFader battleUICardPanel;
    /// <summary>
    /// フィールド紋章
    /// </summary>
    [SerializeField] private BattleController.SunMoonMark sunMoonMark;
    /// <summary>
    /// プレイヤーUIの Transform
    /// </summary>
    private Transform playerUI;
    /// <summary>
    /// switch back Vector3.
    /// </summary>
    private Vector3 playerUIStartLocalPosision;
    /// <summary>
    /// Effect用のUIカメラ
    /// </summary>
    [SerializeField] public Camera UIEffectCamera;
    /// <summary>
    /// Dice用のカメラ
    /// </summary>
    [SerializeField] public Camera DiceCamera;
    /// <summary>
    /// リザルト画面
    /// </summary>
    [SerializeField] public BattleResult result;
    /// <summary>
    /// 場の情報を見るためのリスト
    /// </summary>
    [SerializeField] private FeaturedCardView featuredCardView;
    /// <summary>
    /// バトルで使うかもしれないリストの表示view
    /// </summary>
    [SerializeField] private BattleCardListView battleCardListView;
    /// <summary>
    /// ent1 all cards.
    /// </summary>
    [SerializeField]private string[] ent1AllCards;
    /// <summary>
    /// ent2 all cards.
    /// </summary>
    [SerializeField]private string[] ent2AllCards;
    /// <summary>
    /// ent3 all cards.
    /// </summary>
    [SerializeField]private string[] ent3AllCards;
    /// <summary>
    /// ent4 all cards.
    /// </summary>
    [SerializeField]private string[] ent4AllCards;
    /// <summary>
    /// buried cards.
    /// </summary>
    [SerializeField]private string[] buriedCards;
    /// <summary>
    /// ステージ
    /// </summary>
    [SerializeField]private GameObject stage;
    /// <summary>
    /// ステージのデータ
    /// </summary>
    [SerializeField]private Stage stageData;
    /// <summary>
    /// piled card watcher
    /// </summary>
    [SerializeField] private PiledCardWatcher piledCardWatcher = null;

    /// <summary>
    /// Opened by BeginBattleCardListView and force-closed when a play phase ends.
    /// </summary>
    [SerializeField] private CardListWatcher cardListWatcher = null;

    /// <summary>
    /// These three texts are written only through the write-only count properties below.
    /// </summary>
    [SerializeField] private TextMeshProUGUI deckCountInfo;
    [SerializeField] private TextMeshProUGUI discardCountInfo;
    [SerializeField] private TextMeshProUGUI graveCountInfo;
    /// <summary>
    /// Moved and played by the tutorial mark and tutorial card methods near the end of the class.
    /// </summary>
    [SerializeField] BattleEffectPlayer tutorialTapEffect;

    [SerializeField] BattleEffectPlayer tutorialCardEffect;

    /// <summary>
    /// PlayerUIバーの移動量
    /// </summary>
    private float playerUIMoveLength = 150.0f;

	/// <summary>
	/// 前に使ったカードを出す下地の移動量
	/// </summary>
	public float frameMoveLength = -60.0f;

	/// <summary>
	/// このクラスのインスタンスを取得する
	/// </summary>
	/// <value>イベント処理モデルのインスタンス</value>
	static public BattleController Instance
	{
		get{ return instance; }
	}

    /// <summary>
    /// Not read or written elsewhere in this class.
    /// </summary>
    private List<Text> avatarNameTextList = new List<Text>();

    /// <summary>
    /// Reset to false in Start, so every new battle begins with the selector marked closed.
    /// </summary>
    public bool IsCardSelectorOpened { get; set; }

	/// <summary>
	/// The static instance is set before any coroutine starts, so handlers that go through Instance
	/// find this object.
	/// </summary>
	void Start()
	{

		instance = this;
        if (!Unlight.Models.Player.Instance.IsTutorial)
        {//online
            // Connect only begins the connection; WaitConnect polls until it reports Connected.
            BattleServer.Instance.Connect();
            StartCoroutine(WaitConnect());
        }
        else
        {//tutorial
            IBattleServer temp=TutorialServer.Instance;//静的初期化
            // The tutorial path has no timeout check and skips login and room matching entirely.
            StartCoroutine(WaitTutorialReady());
        }

        // Finds the UI by its scene object name, so renaming that object makes playerUI null and
        // the next line throws.
        playerUI = GameObject.Find("PlayerUI").transform;
        this.playerUIStartLocalPosision = this.playerUI.localPosition;

        // Passing false keeps the bar's local values, then overrides them. The Y of -0.67 matches
        // the lowered bar position used in MovePlayerUI, so the bar starts in its down state.
        playerUIBar.SetParent(Camera.main.transform, false);
        playerUIBar.localPosition = new Vector3(0.0f, -0.67f, 0.0f);
        playerUIBar.localRotation = default(Quaternion);

        // Gestures stay off until an untouchable event with Untouchable false turns them on.
        InputGestureManager.Instance.AllOff("BattleController:Start");
        featuredCardView.Init ();
        battleCardListView.Init ();
        IsCardSelectorOpened = false;

        // Both cameras now follow the main camera and are no longer under this object, which is
        // why OnDestroy destroys them explicitly.
        UIEffectCamera.transform.SetParent(Camera.main.transform, false);
        DiceCamera.transform.SetParent(Camera.main.transform, false);
        // Each setter writes the number through ToString, so the counters show "0" until updated.
        DeckCountInfo = 0;
        DiscardCountInfo = 0;
        GraveCountInfo = 0;
	}

    void Update()
    {
        // Forwards the per-frame update to BaseController, which has its own Update.
        base.Update();
    }
  

    /// <summary>
    /// These properties are write-only; the displayed text is the only record of the counts.
    /// </summary>
    public int DeckCountInfo { set { deckCountInfo.text = value.ToString(); }}
    public int DiscardCountInfo { set { discardCountInfo.text = value.ToString(); } }
    public int GraveCountInfo { set { graveCountInfo.text = value.ToString(); } }




    /// <summary>
    /// Coroutine，只用于儿教程用的WaitConnect
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitTutorialReady()
    {
        // Yielding 0 resumes next frame, so this polls once per frame with no time limit until the
        // player entrant exists.
        while(Game.Instance.PlayerEntrant()==null)
        {
            Debug.Log("まだ");
            yield return 0;

        }
        BattleServerSwitcher.Instance.CsBattleStart(1);
        // Subscribing DeadEvent means the player's death runs the same cleanup as the end of a
        // play phase.
        Game.Instance.PlayerEntrant().DeadEvent += EndPlayPhaseHandler;

        Debug.Log("BattleController:wait get otherAvatarInfo ok");
        // The prefab path is built from the stage's StageImage; a missing resource makes
        // Resources.Load return null and Instantiate fail.
        var stage = (GameObject)Instantiate(Resources.Load("Prefabs/Stages/" + Stage.ID(Game.Instance.StageId).StageImage));
        stage.transform.SetParent(this.stage.transform);
        MainController.Instance.FadeOut();
        Sound.SwitchBgm(Game.Instance.StageId);
        // Here the handlers are added after the stage is shown, whereas the online path adds them
        // right after requesting the battle.
        Game.Instance.StartPlayPhaseEvent += this.StartPlayPhaseHandler;
        Game.Instance.EndPlayPhaseEvent += this.EndPlayPhaseHandler;
        Game.Instance.UpdateUntouchableEvent += this.UpdateUntouchableHandler;

    }
    /// <summary>
    /// Wait the connect.
    /// </summary>
    IEnumerator WaitConnect()
    {
        // Polls once per second; when TimeOutCheck reports true the coroutine ends and the whole
        // startup chain stops there.
        while(!BattleServer.Instance.Connected)
        {
            Debug.Log("BattleController:wait connection ...");

            yield return new WaitForSeconds(1f);

            if (this.TimeOutCheck())
            {
                yield break;
            }
        }
        // The heartbeat is started only once a connection exists, because its loop exits as soon
        // as Connected is false.
        StartCoroutine(BattleHeartBeatConnect());
        Debug.Log("BattleController:wait Connect ok");

        BattleServer.Instance.Negotiation ();

        // Login is awaited only after Negotiation has been sent.
        StartCoroutine (WaitLogin ());
    }

    IEnumerator WaitLogin()
    {
        while (!BattleServer.Instance.IsLogin)
        {
            Debug.Log("BattleController:wait login ...");

            yield return new WaitForSeconds(1f);

            if (this.TimeOutCheck())
            {
                yield break;
            }
        }
        // A MatchRoomID of -1 means no room yet; this wait is per frame and has no timeout.
        while (Player.Instance.MatchRoomID == -1)
        {
            Debug.Log("MatchRoomID:check ...");
            yield return 0;
        }
        var roomId = Player.Instance.MatchRoomID;
        Debug.Log("BattleController:wait Login ok");
        // The room id is read once, after it stops being -1, and passed to the battle start
        // request.
        BattleServer.Instance.CsBattleStart(roomId);

        StartCoroutine(WaitOtherAvatarInfoCheck());
        // Handlers are attached after the start request, so events raised earlier are not seen
        // here.
        Game.Instance.StartPlayPhaseEvent += this.StartPlayPhaseHandler;
        Game.Instance.EndPlayPhaseEvent += this.EndPlayPhaseHandler;
        Game.Instance.UpdateUntouchableEvent += this.UpdateUntouchableHandler;
    }

    IEnumerator BattleHeartBeatConnect()
    {
        // Connected is tested before each 20-second wait, so one keep-alive is still sent after a
        // wait during which the connection dropped.
        while (BattleServer.Instance.Connected)//ログアウト時に止めないならどっちでもいい
        {
            Debugger.LogRed("CS_HEART_BEAT");
            yield return new WaitForSeconds(20f);
            BattleServer.Instance.CsKeepAlive();
        }
    }

    IEnumerator WaitOtherAvatarInfoCheck()
    {
        // Same one-second polling with timeout as the connect and login waits.
        while (!Game.Instance.IsAllAvatarOK())
        {
            Debug.Log("BattleController:wait get otherAvatarInfo ...");

            yield return new WaitForSeconds(1f);

            if (this.TimeOutCheck())
            {
                yield break;
            }
        }
        Game.Instance.PlayerEntrant().DeadEvent += EndPlayPhaseHandler;
        // The state is set to Battle just before WaitBattleStart starts, so that loop only waits
        // if GetState reports something else.
        Player.Instance.SetState (PlayerState.Battle);
        Debug.Log("BattleController:wait get otherAvatarInfo ok");
        StartCoroutine(WaitBattleStart());

        yield break;
    }

    IEnumerator WaitBattleStart()
    {
        // In tutorial mode the condition is false at once and the stage loads without waiting.
        while (!Player.Instance.IsTutorial && Player.Instance.GetState() != PlayerState.Battle)
        {
            Debug.Log("BattleController:wait battle start ...");

            yield return new WaitForSeconds(1f);

            if (this.TimeOutCheck())
            {
                yield break;
            }
        }
        //ここなら観戦が入る余地がある。
        var stage = (GameObject)Instantiate(Resources.Load("Prefabs/Stages/" + Stage.ID(Game.Instance.StageId).StageImage));
        // After the stage is shown and the music switched, the client logs out of the lobby and
        // data servers.
        stage.transform.SetParent(this.stage.transform);
        MainController.Instance.FadeOut();
        Sound.SwitchBgm(Game.Instance.StageId);
        LobbyServer.Instance.CsLogOut();
        DataServer.Instance.CsLogOut();
    }

    /// <summary>
    /// プレイヤーがカードのプレイを始められるようになる段階
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="args">引数</param>
    public void StartPlayPhaseHandler(object sender, StartPlayPhaseArgs args)
    {
        for(int i = 0; i < Game.Instance.EntrantSet.Count;++i)
        {
            int id = Game.Instance.EntrantSet[i].ID;
            OtherAvatar avatar = OtherAvatar.GetOtherAvatar(id);
            if (avatar != null)
            {
            }
        }
        // Gesture shutdown is queued through AddFunc rather than run at once, keeping it in order
        // with other queued work.
        Instance.AddFunc(() => InputGestureManager.Instance.AllOff("StartPlayPhaseHandler")); 
        if (Game.Instance.PlayerEntrant().IsAlive)
        {
            // The player UI is raised only for a living player entrant; the tween is handed to
            // JoinTween.
            Instance.JoinTween(this.MoveUpPlayerUI());
        }
        // Builds a new looping sun/moon sequence each time a play phase starts.
        sunMoonMark.Start();
    }

    /// <summary>
    /// プレイヤーがプレイを終えた段階
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="args">引数</param>
    public void EndPlayPhaseHandler(object sender, System.EventArgs args)
    {
      
        // Runs both at the end of a play phase and on the player entrant's DeadEvent. It queues
        // closing of both card watchers and lowers the player UI.
        Instance.AddFunc(() => InputGestureManager.Instance.AllOff("EndPlayPhaseHandler"));
        Instance.AddFunc(() => EndFeaturedCardView());
        Instance.AddFunc(() => EndBattleCardListView ());
        Instance.JoinTween(this.MoveDownPlayerUI());
      

        // Kills the looping sequence so the next StartPlayPhaseHandler starts it from the down
        // positions.
        sunMoonMark.Stop();
    }
    public void UpdateUntouchableHandler(object sender, UntouchableEventArgs args)
    {
        // This is the only place in the class that turns gestures back on.
        if (args.Untouchable)
	    {
            InputGestureManager.Instance.AllOff();
	    }
        else
        {
            InputGestureManager.Instance.AllOn();
        }

    }

    /// <summary>
    /// Moves up the player UI.
    /// </summary>
    private Tween MoveUpPlayerUI()
    {
            return this.MovePlayerUI(true);
    }

    /// <summary>
    /// Moves down the player UI.
    /// </summary>
    public Tween MoveDownPlayerUI()
    {
       return this.MovePlayerUI(false);
    }
    private Tween MovePlayerUI(bool bUp)
    {
        int index = Game.Instance.MyIndex;
     
        // Example: with a start Y of 10, moving up targets 160 and moves the bar to 0; moving down
        // returns to 10 and -0.67, the same bar height set in Start.
        float u = this.playerUIStartLocalPosision.y + (bUp ? this.playerUIMoveLength : 0.0f);
        float b = bUp ? 0.0f : -0.67f;
     
        var seq=DOTween.Sequence();
        // Both moves last 0.2 s and are joined, so the player UI and the bar move together.
        seq.Append(playerUI.DOLocalMoveY(u, 0.2f));
        seq.Join(playerUIBar.DOLocalMoveY(b, 0.2f));

        return seq;
    }
  
    /// <summary>
    /// Updates the card text User interface.
    /// </summary>
    /// <param name="str">String.</param>
    public void UpdateCardTextUI(string str,string n)
    {
        // str fills the body text and n fills the name text.
        battleUICardText.text = str;
        battleUICardName.text = n;
    }

    /// <summary>
    /// Fades the card text panel in.
    /// </summary>
    public void FadeInCardTextPanel()
    {
        battleUICardPanel.FadeIn();
    }

    /// <summary>
    /// Fades the card text panel out.
    /// </summary>
    public void FadeOutCardTextPanel()
    {
        battleUICardPanel.FadeOut();

    }
		

    /// <summary>
    /// Dice Roll the specified color.
    /// </summary>
    /// <param name="color">Color.</param>
    public void DiceRoll(int[] colors)
    {
       
    }
        
    /// <summary>
    /// Test this instance.
    /// </summary>
    public void Test()
    {
       
        DiceRoll(new int[]{3,1,3,1});
    }

    /// <summary>
    /// Forwards the battle-ready confirmation to the server switcher.
    /// </summary>
    public void StartOk()
    {
        BattleServerSwitcher.Instance.CsBattleOk();
    }

    /// <summary>
    /// ログにカードをドロップした情報を送信する
    /// </summary>
    /// <param name="cardID">Card I.</param>
    /// <param name="index">Index.</param>
    public void DropCard(int card_id,int card_index,int dist_type,int dist_index)
    {
        // Every action method below follows this pattern: log the arguments in green, then forward
        // them unchanged to BattleServerSwitcher.
        Debugger.LogGreen("CsEntrantDropCardAction id:" + card_id + " index:" + card_index
            + " dist_type:" + dist_type+ " dist_index:" + dist_index);
        BattleServerSwitcher.Instance.CsEntrantDropCardAction(card_id,card_index,dist_type,dist_index);
    }
    /// <summary>
    /// サプライカードを手札に加えたことをログに送信
    /// </summary>
    /// <param name="cardID">カードID</param>
    /// <param name="index">カードの山の位置</param>
    public void GetSupply(int id, int index)
    {
        Debugger.LogGreen("CsEntrantGetSupplyAction id:" + id + " index:" + index);
        BattleServerSwitcher.Instance.CsEntrantGetSupplyAction(id,index);
    }

    /// <summary>
    /// テーブルカードを手札に加えたことをログに送信
    /// </summary>
    /// <param name="index">カードの山の位置</param>
    public void GetTable(int id, int index)
    {
        Debugger.LogGreen("CsEntrantGetTableAction id:" + id + " index:" + index);
        BattleServerSwitcher.Instance.CsEntrantGetTableAction(id,index);
    }

    /// <summary>
    /// プレイヤーがキャンセルボタンを押した時にログに送信
    /// </summary>
    public void OnPlayerCancel()
    {
        Debugger.LogGreen("CsEntrantOnCancelAction");
        BattleServerSwitcher.Instance.CsEntrantOnCancelAction();
    }

    public void BattleTable(int id, int index)
    {
        Debugger.LogGreen("CsEntrantBattleTableAction id:" + id + " index:" + index);
        BattleServerSwitcher.Instance.CsEntrantBattleTableAction(id,index);
    }

    /// <summary>
    /// The index selects a temporary choice; ClearSelectChoice withdraws one and
    /// FinishTmpSelectChoice ends the selection.
    /// </summary>
    public void SelectSelectChoice(int index)
    {
        Debugger.LogGreen("CsEntrantSelectTmpChoice index:" + index);
        BattleServerSwitcher.Instance.CsEntrantSelectTmpChoice(index);
    }
    public void ClearSelectChoice(int index)
    {
        Debugger.LogGreen("CsEntrantClearTmpChoice index:" + index);

        BattleServerSwitcher.Instance.CsEntrantClearTmpChoice(index);
    }
    public void FinishTmpSelectChoice()
    {
        Debugger.LogGreen("CsEntrantFinishTmpSelectChoice");

        BattleServerSwitcher.Instance.CsEntrantFinishTmpSelectChoice();
    }

    /// <summary>
    /// The card, dice and choice selections each have the same select, clear and finish trio of
    /// calls.
    /// </summary>
    public void SelectTmpCard(int id, int index)
    {
        Debugger.LogGreen("CsEntrantSelectTmpCard id:" + id + " index:" + index); 

        BattleServerSwitcher.Instance.CsEntrantSelectTmpCard(id, index);
    }
    public void ClearTmpCard(int id, int index)
    {
        Debugger.LogGreen("CsEntrantClearTmpCard id:" + id + " index:" + index); 

        BattleServerSwitcher.Instance.CsEntrantClearTmpCard(id, index);
    }

  
    public void FinishTmpSelectCard()
    {
        Debugger.LogGreen("CsEntrantFinishTmpSelectCard");

        BattleServerSwitcher.Instance.CsEntrantFinishTmpSelectCard();
    }

    public void SelectTmpDice(int id, int index)
    {
        Debugger.LogGreen("CsEntrantSelectTmpDice id:" + id + " index:" + index); 

        BattleServerSwitcher.Instance.CsEntrantSelectTmpDice(id, index);
    }
    public void ClearTmpDice(int id, int index)
    {
        Debugger.LogGreen("CsEntrantClearTmpDice id:" + id + " index:" + index); 

        BattleServerSwitcher.Instance.CsEntrantClearTmpDice(id, index);
    }

    public void FinishTmpSelectDice()
    {
        Debugger.LogGreen("CsEntrantFinishTmpSelectDice");

        BattleServerSwitcher.Instance.CsEntrantFinishTmpSelectDice();
    }





    /// <summary>
    /// Begins the featured card view.
    /// </summary>
    /// <param name="fCard">F card.</param>
    public void BeginFeaturedCardView(Card fCard, int[] dropedCardIDs)
    {
        
        // Opens the piled card watcher with the featured card and the ids of the dropped cards.
        piledCardWatcher.Open(fCard, dropedCardIDs);
	}

	/// <summary>
	/// Ends the featured card view.
	/// </summary>
	public void EndFeaturedCardView()
	{  
        // Also queued by EndPlayPhaseHandler, so the watcher is closed whenever a play phase ends.
        piledCardWatcher.ForceClose();
    }

    public void BeginBattleCardListView(int[] viewCardIDs, string title, string caption)
    {
        cardListWatcher.Open(viewCardIDs, title, caption);
    }

    /// <summary>
    /// 情報を表示するためのリストを終わらせる
    /// </summary>
    public void EndBattleCardListView ()
    {
		cardListWatcher.ForceClose ();
    }


    /// <summary>
    /// Begins the result.
    /// </summary>
    /// <param name="ranking">Ranking.</param>
    public void BeginResult(int[] ranking)
    {
        
		// The background capture coroutine starts immediately, while the result screen is queued
		// through AddFunc with the ranking captured by the lambda.
		StartCoroutine(result.CaptureResultBG());
		AddFunc(() => result.GetBeginResult(ranking));
    }

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Clearing the static field makes Instance null for any code that runs after this scene
        // closes.
        BattleController.instance = null;
        // These objects were reparented under the main camera in Start, so they are not destroyed
        // along with this object's hierarchy.
        if (this.UIEffectCamera != null && this.UIEffectCamera.gameObject != null)
        {
            Destroy(this.UIEffectCamera.gameObject);
        }
        if (this.DiceCamera != null && this.DiceCamera.gameObject != null)
        {
            Destroy(this.DiceCamera.gameObject);
        }
        if (this.playerUIBar != null && this.playerUIBar.gameObject != null)
        {
            Destroy(this.playerUIBar.gameObject);
        }

        // Logs out of the battle server, turns gestures off and clears the game model.
        BattleServerSwitcher.Instance.CsLogOut();

        InputGestureManager.Instance.AllOff("OnDestroy");
        Game.Instance.OnDestroy();
        // Only the Battle state is rolled back to AvatarReady; any other state is left as it is.
        if( Player.Instance.GetState() == PlayerState.Battle )
            Player.Instance.SetState (PlayerState.AvatarReady);

    }


    public void GoToLobby()
    {
        MainController.Instance.SwitchState(MainController.SceneState.Lobby);
    }

    public void GoToMatch()
    {
        MainController.Instance.SwitchState(MainController.SceneState.Match);
    }

    public void PlayTutorialMarkEffect(Vector3 pos)
    {
        // Moves the tap effect to the given world position before playing it.
        tutorialTapEffect.transform.position = pos;
        tutorialTapEffect.GetPlayTween(BattleEffectManager.EffectType.TutorialTap);
    }
    public void StopTutorialMarkEffect()
    {
        
        tutorialTapEffect.GetStopTween(BattleEffectManager.EffectType.TutorialTap);
    }



    public void PlayTutorialCardEffect(Vector3 sPos, Quaternion sRot, Vector3 ePos, Quaternion eRot)
    {
        tutorialCardEffect.transform.localPosition = sPos;

        // Killing earlier tweens first stops the infinite loops from a previous call from
        // stacking.
        tutorialCardEffect.transform.DOKill();
        // Example: sPos (0,0,0) and ePos (30,0,0) give points (0,0,0), (2,1.5,0), (15,2,0) and
        // (30,0,0), a low arc peaking near the middle.
        Vector3[] path = new Vector3[]
        {
            sPos,
            sPos+(ePos-sPos)/15f+Vector3.up*1.5f,
            sPos+(ePos-sPos)/2f+Vector3.up*2.0f,
            ePos
        };

        // A 0.01 s snap to the start comes first; only when it completes does the 2 s Catmull-Rom
        // path begin, with resolution 10, looping forever.
        tutorialCardEffect.transform.DOLocalMove(sPos, 0.01f).OnComplete(
            () =>
            {
                tutorialCardEffect.transform.DOLocalPath(path, 2f, PathType.CatmullRom, PathMode.Full3D,10).SetEase(Ease.InOutQuart).SetLoops(-1);
            }
        );
        // Rotation follows the same pattern, snapping to sRot and then turning to eRot over 2 s in
        // an endless loop.
        tutorialCardEffect.transform.DORotateQuaternion(sRot, 0.01f).OnComplete(
           () =>
           {
               tutorialCardEffect.transform.DORotateQuaternion(eRot, 2f).SetEase(Ease.InOutQuart).SetLoops(-1);
           }
        );
        tutorialCardEffect.GetPlayTween(BattleEffectManager.EffectType.TutorialCard);
    }
    public void StopTutorialCardEffect()
    {
        // DOKill ends the looping path and rotation tweens before the stop tween runs.
        tutorialCardEffect.transform.DOKill();
        tutorialCardEffect.GetStopTween(BattleEffectManager.EffectType.TutorialCard);
    }

    public void PlayerToAI(int index)
    {
        // The index goes straight into EntrantSet, so an index outside the set throws.
        Game.Instance.EntrantSet[index].ToAI();
    }
    public void AIToPlayer(int index)
    {
        Game.Instance.EntrantSet[index].ToPlayer();
    }
    
    [System.Serializable]
    private class SunMoonMark
    {

        [SerializeField] private Transform SunImage;
        [SerializeField] private float SunUpY;
        [SerializeField] private float SunDownY;
        [SerializeField] private Transform MoonImage;
        [SerializeField] private float MoonUpY;
        [SerializeField] private float MoonDownY;
        [SerializeField] private float SunMoonShowTime=10.0f;
        [SerializeField] private float SunMoonMoveTime = 25.0f;

        private Sequence moveSequence;
        public void Start()
        {
            // Both images are snapped to their down Y first, so every restart begins the cycle
            // from the bottom.
            SunImage.localPosition = (Vector3.up * SunDownY);
            MoonImage.localPosition = (Vector3.up * MoonDownY);

            moveSequence = DOTween.Sequence();
            moveSequence.Append(SunImage.DOLocalMoveY(SunUpY, SunMoonMoveTime).SetEase(Ease.Linear));
            moveSequence.AppendInterval(SunMoonShowTime);
            moveSequence.Append(SunImage.DOLocalMoveY(SunDownY, SunMoonMoveTime).SetEase(Ease.Linear));
            moveSequence.Append(MoonImage.DOLocalMoveY(MoonUpY, SunMoonMoveTime).SetEase(Ease.Linear));
            moveSequence.AppendInterval(SunMoonShowTime);
            moveSequence.Append(MoonImage.DOLocalMoveY(MoonDownY, SunMoonMoveTime).SetEase(Ease.Linear));
            moveSequence.SetLoops(-1);
        }
        public void Stop()
        {
            // Kill stops the loop, and the null field lets Stop be called again safely before any
            // Start.
            if( moveSequence != null) moveSequence.Kill();
            moveSequence = null;
        }
    }

}
