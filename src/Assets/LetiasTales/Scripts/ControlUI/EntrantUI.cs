/*
 * Drives the battle screen's entrant panels and the player's controls. It wires each game
 * entrant's shard-point, HP, damage and death events to an avatar panel, counts turns, gates the
 * turn-end button and runs a countdown bar. Start subscribes to game start, which in turn hooks
 * the play-phase events: each phase start enables the turn-end button, starts the timer and bumps
 * the turn count, and each phase end undoes these. The choice panel builds DOTween sequences that
 * show one button per ElectItem, keeps the chosen IDs in choiceIds under the must/may rules and
 * reports every change to BattleController. Update handles a long press that opens a card list of
 * the table's BuryCardIDList, and an idle counter that highlights the turn-end button.
 */
using System.Linq;
using Unlight;
using Unlight.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// 出場者UI管理
/// </summary>
public class EntrantUI : MonoBehaviour
{
  [SerializeField]
  private EntrantPlayer entrantPlayer = null;

  /// <summary>
  /// Slot i serves entrant index i; GameStartHandler wires only as many slots as both EntrantNum
  /// and this array's length allow.
  /// </summary>
  [SerializeField]
  private EntrantAvatar[] entrantsAvatar = null; // キャラ変更してる場合でも、ここには最大の4人分で登録をする

  [SerializeField]
  private Button turnEndButton = null;

  [SerializeField]
  private GameObject endturnButtonEffect = null;

  #region 選択UI

  [SerializeField]
  private CanvasGroup selectEndButton = null;

  [SerializeField]
  private Button selectEndButtonButton = null;

  [SerializeField]
  private GridLayoutGroup selectLayout = null;

  [SerializeField]
  private CanvasGroup[] selectButtonCanvasGroup = null;

  [SerializeField]
  private Text[] selectButtonText = null;

  [SerializeField]
  private Button[] selectButton = null;

  [SerializeField]
  private Text selectCaption = null;

  /// <summary>
  /// A value of 1 means exactly one choice, where a new pick replaces the old one; any other value
  /// lets choices toggle freely up to choiceMay.
  /// </summary>
  private int choiceMust = 0;
  private int choiceMay = 0;
  /// <summary>
  /// IDs currently selected, in selection order; SelectChoice reads index 0 when it overwrites a
  /// single choice.
  /// </summary>
  private List<int> choiceIds = new List<int>();

  [SerializeField] private Color NonSelectColor;
  [SerializeField] private Color SelectedColor;

  #endregion 選択UI

  #region 情報の表示UI

  [SerializeField]
  private GameObject AvatarInfoSet;

  [SerializeField]
  private AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

  #endregion 情報の表示UI

  #region 残りターンUI

  [SerializeField]
  private UIActiveTimer timer = null;

  [SerializeField]
  private TextMeshProUGUI turnSign = null;

  [SerializeField]
  private TextMeshProUGUI maxTurnSign = null;

  private int maxTurn = 0;   // ゲーム終了までのターン数 (なし＝0)
  private int nowTurn = 0;   // 選択されてるターン数
  #endregion 残りターンUI

  #region プレイヤー関連

  /// <summary>
  /// 表示操作の場合で使われるインデックス
  /// </summary>
  private int nowIndex = 0;

  /// <summary>
  /// 選択が無効の場合
  /// </summary>
  private readonly int NON_ELECT_INDEX = -1;

  /// <summary>
  /// アバターの再出場IDリスト
  /// </summary>
  private int[] electIds = null;

  #endregion プレイヤー関連

  #region バストトラッキング

  //UI操作システムプレイヤ側
  //バストキャンセル
  readonly float LongTouchTime = 1.7f;
  /// <summary>
  /// touchTime counts seconds while the pointer is held; longTouchDown makes the long press fire
  /// only once per press until PointerUp clears it.
  /// </summary>
  float touchTime;
  bool touchDown;
  bool longTouchDown;

  #endregion バストトラッキング

  #region エンドターン通知

  /// <summary>
  /// エンドターンボタンを通知するまで
  /// </summary>
  float endturnAlertTime = 10;

  /// <summary>
  /// 操作の自動的に行われていない時間
  /// </summary>
  float handOffTime = 0;

  #endregion エンドターン通知

  #region 情報取得系

  /// <summary>
  /// 出場者アバター情報を取得
  /// </summary>
  /// <param name="idx"> アバターのインデックス </param>
  public EntrantAvatar GetEntrantAvatar(int idx)
  {
    // Plain array access, so an index outside the inspector-assigned slots throws
    // IndexOutOfRangeException.
    return entrantsAvatar[idx];
  }

  /// <summary>
  /// 再選出ID配列からインデックスに変換
  /// </summary>
  private int ElectID2Idx(int id)
  {
    //ElectIdsから対象を探して返す。無かったら-1
    return electIds != null ? System.Array.IndexOf(electIds, id) : NON_ELECT_INDEX;
  }

  #endregion 情報取得系

  #region Unity

  /// <summary>
  /// 初期化
  /// </summary>
  private void Start()
  {
    InitTurnSign();
    Debugger.LogBlue();

    // The button stays disabled until the first play phase starts.
    this.turnEndButton.interactable = false;

    //ゲームに入ったら、必要な初期化の処理
    Game.Instance.GameStartEvent += GameStartHandler;
  }

  /// <summary>
  /// ゲームは開始時
  /// </summary>
  public void GameStartHandler(object sender, System.EventArgs args)
  {
    Debugger.LogRed("+++++++++++++++=");
    // Subscribed here rather than in Start, so play-phase handling only begins once a game has
    // started.
    Game.Instance.StartPlayPhaseEvent += StartPlayPhaseHandler;
    Game.Instance.EndPlayPhaseEvent += EndPlayPhaseHandler;
    // With no player entrant, the hook that ends the turn on the player's death is skipped.
    if (Game.Instance.PlayerEntrant() != null)
    {
      Game.Instance.PlayerEntrant().DeadEvent += DeadHandler;
    }

    // キャラ変更してる場合でも、ここには最大の4人分で登録をする
    for (int i = 0; i < Game.Instance.EntrantNum && i < entrantsAvatar.Count(); ++i)
    {
      // For example, 3 entrants and 4 slots wire slots 0 to 2 and leave slot 3 without
      // subscriptions.
      Game.Instance.Entrant(i).UpdateSherdPointEvent += this.entrantsAvatar[i].UpdateSherdPointHandler;
      Game.Instance.Entrant(i).UpdateHpEvent += this.entrantsAvatar[i].UpdateHitPointHandler;
      Game.Instance.Entrant(i).DamageEvent += this.entrantsAvatar[i].DamageHandler;
      Game.Instance.Entrant(i).DeadEvent += entrantsAvatar[i].DeadHandler;
    }
  }
  #endregion Unity

  #region ターン関連

  /// <summary>
  /// ターン用初期化
  /// </summary>
  private void InitTurnSign()
  {
    this.nowTurn = 0;
    this.maxTurn = 0;

    UpdateTurnSignText();
  }

  /// <summary>
  /// 残りターン数を最新状態にしてテキストデータを更新させる
  /// </summary>
  private void UpdateTurnSignText()
  {
    this.turnSign.text = this.nowTurn.ToString();
    this.maxTurnSign.text = this.maxTurn.ToString();
  }

  /// <summary>
  /// 自分(プレイヤーの)インデックスを登録
  /// </summary>
  /// <param name="index"></param>
  public void SetPlayerIndex(int index)
  {
    entrantPlayer.EntrantIndex = index;

    // Every entrant's panel is set up, and only the slot whose index matches the player's is
    // flagged as the player.
    for (int i = 0; i < Game.Instance.EntrantNum; ++i)
    {
      entrantsAvatar[i].SetUp(i, i == index);
    }
    //シェードの位置を修正(MaximizationVC)
    var rt = AvatarInfoSet.GetComponent<RectTransform>();
    // The target comes from the current local position, so each call moves the set another 250
    // units left, eased by animCurve over 0.2 s.
    Vector3 movePos = new Vector3(rt.localPosition.x - 250 ,rt.localPosition.y, rt.localPosition.z);
    rt.DOLocalMove(movePos, 0.2f, false).SetEase(animCurve);

    // The turn limit is read from Game at this point, after the panels are set up.
    SetMaxTurn(Game.Instance.MaxTurn);
  }

  /// <summary>
  /// 最大ターン数を登録
  /// </summary>
  public void SetMaxTurn(int max)
  {
    maxTurn = max;
    UpdateTurnSignText();
  }

  /// <summary>
  /// ターン数を更新
  /// </summary>
  public void UpdateTurn()
  {
    // Each turn increment also clears the idle counter and hides the turn-end highlight.
    ResetHandoffTime();
    ++nowTurn;
    UpdateTurnSignText();
  }

  /// <summary>
  /// ターン終了ボタンを押されたときの判定
  /// </summary>
  public void OnPlayerTurnEnd()
  {
    // The guards run in order, and any of them returns without touching the button, so the press
    // is simply ignored.
    if (BattleController.Instance == null || BattleController.Instance.IsCardSelectorOpened)
    {
      return;
    }

    //ジェスチャー操作しているか(ピンチ着手したか）検出
    var action = InputGestureManager.Instance;
    // While gestures are all off, for example after EndPlayPhaseHandler has queued AllOff, turn
    // end is refused.
    if (action.IsAllOff) return;

    //チュートリアルでターン終了が許可されていない場合は何もしない
    if (Player.Instance.IsTutorial == true && TutorialServer.Instance.IsEndTurnEnable() == false)
    {
      return;
    }

    this.turnEndButton.interactable = false;

    StopEndturnEffect();

    // The end of turn itself is handed to BattleController.OnPlayerCancel; this method only
    // updates the UI and plays the sound.
    BattleController.Instance.OnPlayerCancel();

    Sound.PlaySe(Sound.SE.Button2, -1);
  }

  /// <summary>
  /// ターン終了ボタンエフェクト
  /// </summary>
  public void PlayEndturnEffect()
  {
    //Effect Player
    endturnButtonEffect.SetActive(true);
  }
  public void StopEndturnEffect()
  {
    endturnButtonEffect.SetActive(false);
  }

  /// <summary>
  /// 第n回のプレイフェイズ開始
  /// プレイフェイズが開始された回数を参照できる
  /// </summary>
  public void StartPlayPhaseHandler(object sender, StartPlayPhaseArgs args)
  {
    // プレイヤーの開始ならば釣りボタン操作可能
    bool isPlayerStart = (nowIndex == entrantPlayer.EntrantIndex);
    Debugger.LogBlue(turnEndButton.interactable, isPlayerStart);
    this.turnEndButton.interactable = true;

    // The countdown runs for the phase's WaitSec seconds.
    timer.Start(args.WaitSec);

    //ターン数を更新する
    UpdateTurn();

    //ジェスチャー操作を有効化
    BattleController.Instance.AddFunc(() =>
    {
      // Gesture enabling is passed to BattleController.AddFunc instead of being done directly, so
      // when it runs depends on that controller.
      InputGestureManager.Instance.AllOn("StartPlayPhaseHandler");
    });
  }

  /// <summary>
  /// プレイフェイズ終了
  /// </summary>
  public void EndPlayPhaseHandler(object sender, System.EventArgs args)
  {
    this.turnEndButton.interactable = false;
    StopEndturnEffect();

    // A forced end skips the time-up image and the one-second hold.
    timer.End(bForce: true);

    //ジェスチャー操作を無効化
    BattleController.Instance.AddFunc(() =>
    {
      InputGestureManager.Instance.AllOff("EndPlayPhaseHandler");
    });
  }

  #endregion ターン関連

  #region 選択UI

  /// <summary>
  /// The setter is public and the getter private; OnSelectEndButton invokes it, and both end-tween
  /// builders clear it.
  /// </summary>
  public System.Action SelectEndButtonAction { private get; set; } = null;

  /// <summary>
  /// 選択肢ボタン
  /// </summary>
  public void OnSelectButton(int targetIdx)
  {
    // The button index maps to an ID through electIds, which StartSelectChoiceTween fills in the
    // same order as the buttons.
    this.SelectChoice(targetIdx, this.electIds[targetIdx]);
  }

  /// <summary>
  /// ボタンを押せない状態に
  /// </summary>
  private void DisableButton()
  {
    var b = false;
    foreach (var sb in selectButtonCanvasGroup)
    {
      // Turning off blocksRaycasts makes the group ignore clicks while leaving it visible.
      sb.blocksRaycasts = b;
    }
    selectEndButton.blocksRaycasts = b;
  }

  /// <summary>
  /// ボタンを押せる状態に
  /// </summary>
  public void EnableButton()
  {
    var b = true;
    foreach (var sb in selectButtonCanvasGroup)
    {
      sb.blocksRaycasts = b;
    }
    selectEndButton.blocksRaycasts = b;
  }

  /// <summary>
  /// 選択ボタン
  /// </summary>
  public void SelectSelectChoice(int targetID)
  {
    // Each selection blocks all choice and end buttons until EnableButton is called, so one
    // selection is sent per unlock.
    this.DisableButton();
    // ElectID2Idx returns -1 for an ID not in electIds, and SetSelectButtonColor ignores -1, so
    // the list and BattleController are still updated.
    this.SetSelectButtonColor(ElectID2Idx(targetID), true);
    this.choiceIds.Add(targetID);
    BattleController.Instance.SelectSelectChoice(targetID);
  }

  /// <summary>
  /// 選択ボタンクリア
  /// </summary>
  public void ClearSelectChoice(int targetID)
  {
    this.SetSelectButtonColor(ElectID2Idx(targetID));
    // List.Remove drops only the first match and does nothing if the ID is absent.
    this.choiceIds.Remove(targetID);
    BattleController.Instance.ClearSelectChoice(targetID);
  }

  /// <summary>
  /// 選択肢を選ぶ
  /// </summary>
  public void SelectChoice(int targetIdx, int targetID)
  {
    // Cases: with must 1, clicking the chosen ID does nothing; otherwise it deselects. For a new
    // ID, must 1 replaces, and any other must adds only while fewer than choiceMay are chosen,
    // e.g. may 2 with [5, 7] ignores a click on 9.
    if (this.choiceIds.Contains(targetID))
    {
      // 既に選択されてる
      if (choiceMust != 1)
      {
        // 選び直し可ならば再選択
        this.ClearSelectChoice(targetID);
      }
    }
    else
    {
      if (choiceMust == 1)
      {
        // 必ず１つしか選ばない場合は上書き
        if (this.choiceIds.Count != 0)
        {
          // For example, with choiceIds [4], clicking ID 6 clears 4 and then selects 6.
          this.ClearSelectChoice(choiceIds[0]);
        }
        this.SelectSelectChoice(targetID);
      }
      else if (this.choiceIds.Count < this.choiceMay)
      {
        // 選択可能数まで選択できる
        this.SelectSelectChoice(targetID);
      }
    }
  }

  /// <summary>
  /// 選択終了
  /// </summary>
  public void OnSelectEndButton()
  {
    this.DisableButton();
    // Buttons are blocked before the callback, so a second press can't trigger it again.
    if (this.SelectEndButtonAction != null)
    {
      this.SelectEndButtonAction();
    }
  }

  /// <summary>
  /// 選択時のキャプションテキスト 
  /// </summary>
  private void SetSelectCaption(string cap)
  {
    this.selectCaption.text = cap;
  }

  /// <summary>
  /// 選択肢を選ぶ
  /// </summary>
  public Tween StartSelectChoiceTween(int powerID, ElectItem[] electItems, int may, int must, float width = 400)
  {
    // State is reset as soon as the tween is built, not when the sequence plays.
    choiceMust = must;
    choiceMay = may;
    choiceIds.Clear();

    // Only the cell width changes; the height keeps its current value.
    this.selectLayout.cellSize = new Vector2(width, this.selectLayout.cellSize.y);

    var s = DOTween.Sequence();

    s.AppendCallback(() => SetSelectCaption(ConstPhrase.GetSelectPhrase(powerID, new[] { may, must })));
    s.AppendCallback(() => turnEndButton.interactable = false);

    // This loop runs immediately: every button is made transparent and unclickable, unused ones
    // are deactivated, and colours reset to unselected.
    for (int i = 0; i < selectButtonCanvasGroup.Length; i++)
    {
      selectButtonCanvasGroup[i].gameObject.SetActive(i < electItems.Length);
      selectButtonCanvasGroup[i].interactable = false;
      selectButtonCanvasGroup[i].blocksRaycasts = false;
      selectButtonCanvasGroup[i].alpha = 0;
      SetSelectButtonColor(i);
      if (i < electItems.Length)
      {
        selectButtonText[i].text = electItems[i].Text;
      }
    }

    // Rebuilt on each call, so ID lookups always follow the latest set of items.
    electIds = new int[electItems.Length];
    for (int i = 0; i < electItems.Length; ++i)
    {
      electIds[i] = electItems[i].ID;
      var cg = this.selectButtonCanvasGroup[i];
      // Inserted at time 0, so all buttons fade in together over 0.1 s, and each becomes clickable
      // only when its own fade completes.
      s.Insert(0,
          DOTweenShortcut.DOFade(cg, 1, 0.1f).OnComplete(() =>
          {
            cg.blocksRaycasts = true;
            cg.interactable = true;
          })
      );
    }

    // Appended after the 0.1 s fades, so it fires once they finish, and goes through
    // SelectSelectChoice, which locks the buttons and notifies BattleController.
    s.AppendCallback(() => SelectSelectChoice(1)); //初期選択はデフォルト(1を指定しているけど本当は指定無し版）
    // Also inserted at 0, so the end button fades alongside the choices without lengthening the
    // sequence.
    s.Insert(0, DOTweenShortcut.DOFade(this.selectEndButton, 1.0f, 0.1f)
        .OnComplete(() =>
        {
          this.selectEndButton.interactable = true;
          this.selectEndButton.blocksRaycasts = true;
        })
    );

    return s;
  }

  /// <summary>
  /// 選択終了
  /// </summary>
  public Tween EndSelectChoiceTween()
  {
    var s = DOTween.Sequence();

    // Input is cut at the start of the sequence, before the 0.1 s fade-out.
    s.AppendCallback(() => this.selectEndButton.interactable = false);
    s.AppendCallback(() => this.selectEndButton.blocksRaycasts = false);

    for (int i = 0; i < this.selectButtonCanvasGroup.Length; i++)
    {
      s.Insert(0, DOTweenShortcut.DOFade(this.selectButtonCanvasGroup[i], 0.0f, 0.1f));
    }
    s.Insert(0, DOTweenShortcut.DOFade(this.selectEndButton, 0.0f, 0.1f));

    s.AppendCallback(() => turnEndButton.interactable = true);
    // Cleared while building, before the sequence plays, so the end action can't run again after
    // this call.
    this.SelectEndButtonAction = null;

    return s;
  }

  //選択ボタン色変更
  private void SetSelectButtonColor(int i, bool Select = false)
  {
    //初期値を出して、1番初めに渡された値の情報を変更し、変更した色を反映している
    if (i == NON_ELECT_INDEX) return;
    // Only the normal and highlighted colours change; the other button states keep their inspector
    // values.
    var colors = selectButton[i].colors;

    colors.normalColor = Select ? SelectedColor : NonSelectColor;
    colors.highlightedColor = Select ? SelectedColor : NonSelectColor;
    selectButton[i].colors = colors;
  }

  #region 選択カード

  /// <summary>
  /// 選択する。終了時はEndSelectChoiceを呼んで終了
  /// </summary>
  public Tween StartSelectCardTween(int powerID, int mayNum, int mustNum)
  {
    // Unlike the choice version, the choice buttons and choice state are left untouched; only the
    // caption and end button change.
    var s = DOTween.Sequence();

    s.AppendCallback(() => SetSelectCaption(ConstPhrase.GetSelectPhrase(powerID, new[] { mayNum, mustNum })));
    s.AppendCallback(() => this.turnEndButton.interactable = false);

    // Appended, so the end button fades in first and becomes clickable only after the fade.
    s.Append(DOTweenShortcut.DOFade(this.selectEndButton, 1.0f, 0.1f));
    s.AppendCallback(() => this.selectEndButton.interactable = true);
    s.AppendCallback(() => this.selectEndButton.blocksRaycasts = true);
    return s;
  }

  /// <summary>
  /// カード選択終了
  /// </summary>
  public Tween EndSelectCardTween()
  {
    var s = DOTween.Sequence();

    s.AppendCallback(() => this.selectEndButton.interactable = false);
    s.AppendCallback(() => this.selectEndButton.blocksRaycasts = false);

    s.Append(DOTweenShortcut.DOFade(this.selectEndButton, 0.0f, 0.1f));

    s.AppendCallback(() => turnEndButton.interactable = true);
    // Cleared at build time, as in EndSelectChoiceTween.
    this.SelectEndButtonAction = null;

    return s;
  }

  #endregion 選択カード

  #endregion 選択UI

  /// <summary>
  /// プレイヤータイマーの停止
  /// </summary>
  public void PausePlayerTimer(bool message = false)
  {
    // Without a timer assigned, pausing is a no-op.
    if (this.timer != null)
    {
      timer.Pause(message);
    }
  }

  /// <summary>
  /// プレイヤータイマーの再開
  /// </summary>
  public void ResumePlayerTimer(bool message = false)
  {
    if (this.timer != null)
    {
      timer.Resume(message);
    }
  }

  /// <summary>
  /// プレイヤーが死亡したら操作無効化
  /// </summary>
  public void DeadHandler(object sender, System.EventArgs e)
  {
    Debugger.LogRed();
    // Death goes through the same guards as a button press, so it is ignored while, for example,
    // the card selector is open.
    OnPlayerTurnEnd();
  }

  #region プレイヤー情報の格納と取得

  /// <summary>
  /// プレイヤー情報
  /// </summary>
  [System.Serializable]
  private class EntrantPlayer
  {
    public int EntrantIndex;

    #region 彩色

    /// <summary>
    /// 彩色シュリンク
    /// </summary>
    private void PlayRandomPointUpEffect(BattleEffectPlayer player)
    {
    }

    #endregion 彩色
  }

  #region 選択肢 思考ボタンとか

  /// <summary>
  /// プレイヤーのアバター情報
  /// </summary>
  [System.Serializable]
  public class EntrantAvatar
  {
    [Tooltip("アバターインフォ")]
    [SerializeField]
    public AvatarInfo AvataInfoUI = default;
    /// <summary>
    /// Set by SetUp; the SP, HP and death handlers read current values from Game.Instance.Entrant
    /// with this index rather than from the event.
    /// </summary>
    private int entrantIndex;

    /// <summary>
    /// 情報取得用配列からのインデックスで判定
    /// </summary>
    public void SetUp(int index, bool isPlayer)
    {
      AvataInfoUI.gameObject.SetActive(true);
      entrantIndex = index;
      AvataInfoUI.SetIndex(index);
      AvataInfoUI.SetName(Game.Instance.Entrant(entrantIndex).Name);

      //チュートリアルの場合
      if (Player.Instance.IsTutorial == true)
      {
        // In the tutorial, a random parts set from TutorialServer replaces the entrant's own
        // avatar.
        AvataInfoUI.SetTutorialAvatar(TutorialServer.Instance.GetTutorialRandomAvatarPartsSet());
      }
      else
      {
        AvataInfoUI.SetAvatar(OtherAvatar.GetOtherAvatar(Game.Instance.Entrant(entrantIndex).ID));
      }
      AvataInfoUI.SetupSP(Game.Instance.Entrant(entrantIndex).SherdPoint);
      AvataInfoUI.SetupHP(Game.Instance.Entrant(entrantIndex).MaxHP);
      AvataInfoUI.IsPlayer = isPlayer;


    }

    /// <summary>
    /// ゲーム開始時、イベントにも指定されたやつ
    /// シェードポイント更新
    /// </summary>
    public void UpdateSherdPointHandler(object sender, System.EventArgs e)
    {
      Debugger.LogRed();
      // Passes effect: true, unlike the plain setup in SetUp.
      AvataInfoUI.UpdateSP(Game.Instance.Entrant(entrantIndex).SherdPoint, effect: true);
    }

    /// <summary>
    /// ゲーム開始時、イベントにも指定されたやつ
    /// HP更新
    /// </summary>
    public void UpdateHitPointHandler(object sender, System.EventArgs e)
    {
      Debugger.LogRed();
      AvataInfoUI.UpdateHP(Game.Instance.Entrant(entrantIndex).HP, Game.Instance.Entrant(entrantIndex).MaxHP);
    }

    /// <summary>
    /// ゲーム開始時、イベントにも指定されたやつ
    /// ダメージ
    /// </summary>
    public void DamageHandler(object sender, EntrantDamageArgs e)
    {
      Debugger.LogRed();
      // Damage details come from the event arguments, unlike the other handlers.
      AvataInfoUI.Damage(e.DamageNum, e.DamageType, e.DamageFrom, e.FromIndex);
    }

    /// <summary>
    /// ゲーム開始時、イベントにも指定されたやつ
    /// 死亡
    /// </summary>
    public void DeadHandler(object sender, System.EventArgs e)
    {
      Debugger.LogRed();
      AvataInfoUI.Dead();
    }

    public void GotArtifact(int cid)
    {
      AvataInfoUI.GotArtifact(cid);
    }
  }

  #endregion 選択肢 ターンUI

  #endregion プレイヤー情報の格納と取得

  #region UI拡張のあれこれ

  /// <summary>
  /// アクティブ状態を表すタイマー
  /// </summary>
  [System.Serializable]
  private class UIActiveTimer
  {
    [SerializeField]
    private CanvasGroup messageCanvas;

    [SerializeField]
    private CanvasGroup timerCanvas;

    [SerializeField]
    private UnityEngine.UI.Image[] timerBars;

    [SerializeField]
    private UnityEngine.UI.Image timeUp;

    [SerializeField]
    private UnityEngine.UI.Image harryUp;

    /// <summary>
    /// The bars shrink from maxWidth to minWidth; baseHight is kept for both sizes.
    /// </summary>
    [SerializeField]
    private float maxWidth = 270;

    [SerializeField]
    private float baseHight = 0;

    [SerializeField]
    private float minWidth = 0;

    public bool IsActive { get; private set; }

    /// <summary>
    /// One sequence per timer; Start and End kill it before building a new one.
    /// </summary>
    private Sequence sequence = null;

    /// <summary>
    /// アクティブ状態を開始する
    /// </summary>
    public void Start(float MaxTime)
    {
      float stayTime= 0.0f;//プレイヤーのターン開始時に待つ。演出の待ちなどに使う
      float lastTime= 0.0f;//プレイヤーのターン終了時に待つ

      // stayTime and lastTime are both zero here, so sec equals MaxTime, and the branch below only
      // matters when MaxTime is zero or negative.
      var sec = MaxTime -stayTime -lastTime;
      // Computed before that fallback. For MaxTime 30: sec is 30, the hurry-up starts 21 s into
      // the sequence, and the bars, which begin at 0.2 s, finish at 30.2 s.
      var anxiousTime = sec * 0.7f;
      if (sec <= 0.0f)//タイムアウトが短い場合の時間調整用
      {
        stayTime = 0.0f;
        lastTime = 0.0f;
        sec = MaxTime;

      }

      var BaseSize = new Vector2(maxWidth, baseHight);
      var EndSize = new Vector2(minWidth, baseHight);

      // Killing any running countdown keeps two sequences from driving the same bars.
      if (this.sequence != null && this.sequence.IsActive())
      {
        this.sequence.Kill();
      }

      timeUp.enabled = false;

      this.sequence = DOTween.Sequence();
      // SetUpdate(true) runs the sequence on unscaled time, so Time.timeScale doesn't slow the
      // countdown.
      this.sequence.SetUpdate(true);

      // A zero-length fade hides the hurry-up image left visible by a previous run.
      this.sequence.Append(harryUp.DOFade(0, 0));
      {
        this.sequence.timeScale = 1;

        // フェードイン
        this.sequence.Append(timerCanvas.DOFade(0.5f, 0.2f));
        this.sequence.AppendInterval(stayTime); //プレイヤのターンの開始時間のインターバル
        this.sequence.Append(timerCanvas.DOFade(1.0f, 0.2f));

        // ばー
        for (int i = 0; i < timerBars.Length; i++)
        {
          var tb = timerBars[i];
          tb.rectTransform.sizeDelta = BaseSize;
          // Join starts every bar with the second fade, so all bars shrink together over sec; each
          // is first reset to full width.
          this.sequence.Join(
              tb.rectTransform.DOSizeDelta(EndSize, sec).SetEase(Ease.Linear)
          );
        }
       

        // 時間切れ
        this.sequence.AppendCallback(() =>
        {
          // Appended after the bars, so it fires when they reach minWidth and shows the time-up
          // image via a non-forced End.
          End(false);
        });

        // だらだらモーション
        //残りの時間演出を開始している
        this.sequence.InsertCallback(anxiousTime, () =>
        {
          // The pulse is a separate endless tween (fade to half, then yoyo to full), so it is
          // stopped by the DOKill call in End, not by killing the sequence.
          harryUp.DOFade(0.5f, 1.0f)
              .OnComplete(() =>
              {
                harryUp.DOFade(1.0f, 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
              });
        });
      }

      // IsActive is set as soon as the sequence is built.
      IsActive = true;
    }

    /// <summary>
    /// アクティブ状態を終了する
    /// </summary>
    public void End(bool bForce = false)
    {
      if (sequence != null && sequence.IsActive())
      {
        sequence.Kill();
      }

      sequence = DOTween.Sequence();

      if (bForce == false)
      {
        // timeUp stays enabled until the next Start hides it.
        this.timeUp.enabled = true;
        this.sequence.AppendInterval(1.0f);
      }
      sequence.AppendCallback(() =>
      {
        // Stops the endless hurry-up pulse, which isn't part of any sequence.
        harryUp.DOKill();
      });
      this.sequence.Append(harryUp.DOFade(0.0f, 0.2f));
      this.sequence.Append(timerCanvas.DOFade(0.0f, 0.2f));

      // IsActive turns false right away, before the fade-out finishes.
      IsActive = false;
    }

    /// <summary>
    /// タイマーの再開
    /// </summary>
    /// <param name="message"></param>
    public void Resume(bool message)
    {
      // Resuming only affects a sequence still alive; a finished or killed one is left alone.
      if (this.sequence != null && this.sequence.IsActive())
      {
        this.sequence.Play();
      }

      if (message)
      {
        // The message panel stops taking input first and then fades out; the tween is handed to
        // BattleController.AddTween.
        var s = DOTween.Sequence();
        s.AppendCallback(() => messageCanvas.interactable = false);
        s.AppendCallback(() => messageCanvas.blocksRaycasts = false);
        s.Append(messageCanvas.DOFade(0, 0.5f));

        BattleController.Instance.AddTween(s);
      }
    }
    /// <summary>
    /// タイマーの停止
    /// </summary>
    /// <param name="message"></param>
    public void Pause(bool message)
    {
      if (this.sequence != null && this.sequence.IsActive())
      {
        this.sequence.Pause();
      }

      if (message)
      {
        var s = DOTween.Sequence();
        // The reverse of Resume: fade in first, and only then allow input.
        s.Append(messageCanvas.DOFade(1, 0.5f));
        s.AppendCallback(() => messageCanvas.interactable = true);
        s.AppendCallback(() => messageCanvas.blocksRaycasts = true);
        BattleController.Instance.AddTween(s);
      }
    }
  }//end UIActiveTimer class

  #endregion UI拡張のあれこれ

  #region 情報表示切り替え

  /// <summary>
  /// non-active(
  /// </summary>
  /// <returns></returns>
  public Tween GetHideTween(int idx, float time)
  {
    // Delegates to the AvatarInfo of slot idx, so idx follows the same bounds as GetEntrantAvatar.
    return entrantsAvatar[idx].AvataInfoUI.GetHideTween(time);
  }


  /// <summary>
  /// active(通常(の状態に戻す)
  /// </summary>
  /// <returns></returns>
  public Tween GetShowTween(int idx, float time)
  {
    return entrantsAvatar[idx].AvataInfoUI.GetShowTween(time);
  }

  /// <summary>
  /// ターンエンドボタンの位置取得
  /// </summary>
  public Vector3 GetTurnEndButtonPos()
  {
    return turnEndButton.transform.position;
  }
  #endregion 情報表示切り替え

  #region バスト系

  public void PointerDown()
  {
    // Starts timing a press; Update adds elapsed time while touchDown is set.
    touchTime = 0;
    touchDown = true;

  }
  public void PointerUp()
  {
    touchTime = 0;
    touchDown = false;
    longTouchDown = false;
  }
  void Update()
  {
    var action = InputGestureManager.Instance;
    // While gestures are off, neither the long-press timer nor the idle counter advances.
    if (action.IsAllOff) return;

    if (touchDown)
    {
      touchTime += Time.deltaTime;
      // After 1.7 s held, the card list opens once; holding longer does nothing more until
      // PointerUp.
      if (touchTime >= LongTouchTime && longTouchDown == false)
      {
        longTouchDown = true;
        var buryCards = Game.Instance.Table.BuryCardIDList;
        BattleController.Instance.BeginBattleCardListView(buryCards, ConstPhrase.BurryCardWatchTitle, ConstPhrase.BurryCardWatchCaption);
      }
    }

    // Idle time only counts outside the tutorial, while the turn-end button is usable and not yet
    // highlighted.
    if (Player.Instance.GetState() != PlayerState.Tutorial
        && endturnButtonEffect.activeSelf == false
        && this.turnEndButton.interactable == true)
    {
      handOffTime += Time.deltaTime;
      // Strictly over 10 s; once the effect is shown, counting stops until ResetHandoffTime.
      if (handOffTime > this.endturnAlertTime)
      {
        PlayEndturnEffect();
      }
    }
  }

  public void ResetHandoffTime()
  {
    //操作リセット
    handOffTime = 0;
    // Clears the highlight along with the counter, so the alert can only reappear after another
    // full 10 s.
    StopEndturnEffect();
  }

  #endregion バスト系

} // end EntrantUI class

/// <summary>
/// 選択肢
/// </summary>
public class ElectItem
{
  /// <summary>
  /// ID is what electIds stores and what gets reported on selection; Text is shown on the matching
  /// button.
  /// </summary>
  public int ID;
  public string Text;
  public ElectItem(int id, string text)
  {
    ID = id;
    Text = text;
  }
}
