/*
 * Drives one avatar's status panel in battle: its name, rank, victory points, HP text and face,
 * plus effect tweens for healing, damage, death, point gain and artifact pickup. Most visible
 * changes are queued on BattleController as tweens or callbacks under a per-index name, so they
 * play in order with other battle steps. SetIndex ties the panel to an entrant of Game.Instance
 * and subscribes to its player/AI switch event, and the hand view and AI face swap depend on that
 * index. iNowHP and sp keep the last values so updates can size their effects from the change.
 * Holding the panel for 1.7 seconds opens a list of that entrant's cards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unlight;
using Unlight.Models;
using DG.Tweening;

public class AvatarInfo : MonoBehaviour
{
    // アバター名
    [SerializeField, Tooltip("アバターネーム")]
    public Text NameText;

    /// 勝利点
    [SerializeField, Tooltip("勝利点")]
    public TMPro.TextMeshProUGUI SPText;

    // HP
    [SerializeField, Tooltip("ヒットポイント")]
    public TMPro.TextMeshProUGUI HPText;

	/// HPBar
	[SerializeField, Tooltip("ヒットポイントバー")]
	public GameObject HPBar;

    /// HPBar1
    [SerializeField, Tooltip("ヒットポイント50−100")]
    public Color StartColor;

    /// HPBar2
    [SerializeField, Tooltip("ヒットポイント20-50")]
    public Color MiddleColor;

    /// HPBar3
    [SerializeField, Tooltip("ヒットポイント0-20")]
    public Color DangerColor;

    // ランク
    [SerializeField, Tooltip("ランク")]
    public TMPro.TextMeshProUGUI RankText;

    // ネームベース
    [SerializeField]
    private Image namebase;

    // プレイヤー時のネームベースの色
    [SerializeField]
    private Color playerNamebaseColor;

    // プレイヤー以外のネームベースの色
    [SerializeField]
    private Color otherNamebaseColor;

    // バトルエフェクト
    [SerializeField]
    private BattleEffectPlayer effectPlayer;

    /// <summary>
    /// Used only by GetPlayEffecPointUpTween and ResetEffect.
    /// </summary>
    [SerializeField]
    private BattleEffectPlayer spEffectPlayer;

    /// <summary>
    /// Plays heal effects; effectPlayer covers damage, death and artifact effects.
    /// </summary>
    [SerializeField]
    private BattleEffectPlayer hpEffectPlayer;

    // 自分のアバターかどうか？
    private bool isPlayer = false;

    /// <summary>
    /// Set by SetupHP and UpdateHP; UpdateHP compares new values against it to tell whether HP went
    /// up.
    /// </summary>
    private int iNowHP;

    // 顔
    [SerializeField]
    private AvatarImage avatarFace;

    // 顔画像を格納しているオブジェクト
    [SerializeField]
    public GameObject FaceObj;

    /// <summary>
    /// Indexed by MyIndex in ChangePlayerEventHandler, so it needs an entry for every index passed
    /// to SetIndex.
    /// </summary>
    [SerializeField]
    public System.Collections.Generic.List<GameObject> AIFaceSet = new System.Collections.Generic.List<GameObject>(4);

    private int MyIndex;

    /// <summary>
    /// Starts at 0 and changes only in UpdateSP; SetupSP writes the text without touching it, so
    /// UpdateSP measures gain from the last UpdateSP value.
    /// </summary>
    private int sp;

    public bool IsPlayer
    {
        get
        {
            return this.isPlayer;
        }

        set
        {
            this.isPlayer = value;
            // Changing the flag also recolors the name base.
            this.namebase.color = this.isPlayer ? this.playerNamebaseColor : this.otherNamebaseColor;
        }
    }

    public AvatarImage AvatarFace { get { return avatarFace; } }

    // Use this for initialization
    private void Start()
    {
        // Any IsPlayer value assigned before Start runs is overwritten here.
        IsPlayer = false;
    }

    public void SetIndex(int i)
    {
        this.MyIndex = i;
        // C# events keep each subscription, so calling SetIndex twice makes the handler run twice
        // per event.
        Game.Instance.EntrantSet[MyIndex].ChangePlayerEvent += this.ChangePlayerEventHandler;
    }

    private string getTweenName()
    {
        // Index 2 gives "avatar_info_2"; BattleController receives this name with this panel's HP
        // text updates and heal and damage tweens.
        return "avatar_info_" + MyIndex.ToString();
    }

    public void SetTutorialAvatar( int[] ids )
    {
        avatarFace.SetAvatar(ids);
        // Tutorial avatars always show rank 13.
        this.SetupRank( 13 );
    }
    
    public void ChangeAI()
    {
    }

    public void ChangePlayer()
    {
    }

    public void SetAvatar(OtherAvatar oa)
    {
        // A null avatar is ignored, leaving the previous face and rank.
        if (oa == null)
        {
            return;
        }
        this.avatarFace.SetAvatar(oa);
        this.SetupRank( oa.Rank );
    }

    public void SetName(string name)
    {
        this.NameText.text = name;
    }

    public void SetupSP(int newSP)
    {
        SPText.text = newSP.ToString();
    }

    public void SetupRank(int newRank)
    {
        RankText.text = newRank.ToString();
    }

    public void UpdateSP(int newSP, bool effect = true)
    {
        // With sp at 3 and newSP 7, point is 4, which selects PointUpB.
        int point = newSP - sp;
        sp = newSP;
        Sequence sequence = DOTween.Sequence();
        // The text changes 0.2 seconds into the sequence whether or not effects are appended. This
        // sequence is not queued on BattleController.
        sequence.InsertCallback(0.2f, () =>
        {
            SPText.text = newSP.ToString();
        });
        if(effect){
            sequence.AppendCallback(() => {
                Sound.PlaySe(Sound.SE.PointUp, -1);
            });
            // A zero or negative change still falls into the first threshold and plays PointUpA.
            sequence.Append(GetPlayEffecPointUpTween(point));
        }
    }

    public void SetupHP(int maxHP)
    {
        // Sets the HP baseline with no effect.
        iNowHP = maxHP;
        this.HPText.text = maxHP.ToString();
    }

    public void UpdateHP( int newHP, int maxHP )
    {
        Debugger.LogRed(newHP, maxHP);
        // Only a rise plays a heal effect; a drop just updates the text, since damage effects come
        // through Damage.
        if (newHP > this.iNowHP)
		{
			this.Heal(newHP - this.iNowHP);
		}
        // The text change is queued behind earlier queued tweens, while iNowHP below updates at
        // once, so the next call compares against the new value even before the text shows it.
        BattleController.Instance.AddFunc(() => {
            this.HPText.text = newHP.ToString();
        }, getTweenName() );
        iNowHP = newHP;
    }

	public void Heal(int healNum)
    {
        Sequence sequence = DOTween.Sequence();
        // A zero amount still queues a 0.5 second wait, keeping a step in the queue.
        if (healNum == 0) {
            sequence.Append(MainController.GetWaitTween(0.5f));
        } else {
            sequence.AppendCallback(() => {
                Sound.PlaySe(Sound.SE.Popup, -1);
            });
            sequence.Append(GetPlayEffectHPHealTween(healNum));
        }
        BattleController.Instance.AddTween(sequence, getTweenName() );
    }

    //// ダメージ
    public void Damage(int damageNum, int damageType, int damageFrom, int fromIndex)
    {
        Sequence sequence = DOTween.Sequence();
        if (damageNum == 0) {
            sequence.Append(MainController.GetWaitTween(0.5f));
        } else {
            // Random.Range with integers excludes the upper bound, so this yields 0 or 1 and picks
            // one of the two damage effects.
            int rnd = 2;
            sequence.AppendCallback(() => {
                Sound.PlaySe(Sound.SE.Slash, -1);
            });
            switch (UnityEngine.Random.Range(0, rnd))
            {
                case 0:
                    sequence.Append(GetPlayEffecDamageMonster1Tween());
                    break;
                case 1:
                    sequence.Append(GetPlayEffecDamageMonster2Tween());
                    break;
            }
                // Join runs the damage number popup at this panel's position alongside the damage
                // effect just appended.
                sequence.Join(CardPoolManager.Instance.GetFreeDamage().Damage(this.transform.position, damageNum ));
        }
        BattleController.Instance.AddTween(sequence, getTweenName());
        // Adds a 0.07 second gap after each damage entry.
        BattleController.Instance.AppendInterval(0.07f);
    }

    /// 死亡時
    public void Dead()
    {
        // Chooses the self or other death effect by IsPlayer; the dead face is queued to appear
        // after it.
        if (IsPlayer)
        {
            BattleController.Instance.AddTween(GetPlayEffectDeadSelfTween());
        }
        else
        {
            BattleController.Instance.AddTween(GetPlayEffectDeadOtherTween());
        }
        BattleController.Instance.AddFunc(avatarFace.SetDeadFace);
    }

    // 他人のお宝ゲット時
    public void GotArtifact( int cid )
    {
        BattleController.Instance.AddTween(GetPlayEffecOtherGotArtifactTween());
    }

    /// <summary>
    /// ＨＰが回復する演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffectHPHealTween(int healHP)
    {
        // 1 or less plays A, 2 to 4 plays B, 5 to 9 plays C, 10 or more plays D; healing 6 plays
        // HPHealC.
        if (healHP <= 1)
        {
            return hpEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.HPHealA);
        }

        if (healHP <= 4)
        {
            return hpEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.HPHealB);
        }

        if (healHP <= 9)
        {
            return hpEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.HPHealC);
        }

        return hpEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.HPHealD);
    }

    /// <summary>
    /// 他人の死亡演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffectDeadOtherTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadOther);
    }

    /// <summary>
    /// 自分の死亡演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffectDeadSelfTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadSelf);
    }

    /// <summary>
    /// ダメージを受けた際の演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffecDamageMonster1Tween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageMonster1);
    }

    /// <summary>
    /// ダメージを受けた際の演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffecDamageMonster2Tween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageMonster2);
    }

    /// <summary>
    /// 他人のお宝ゲットの演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffecOtherGotArtifactTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.OtherGetArtifactUI);
    }

    /// <summary>
    /// 勝利点が入ったときの演出を再生するトゥイーンを取得する
    /// </summary>
    /// <returns>トゥイーン</returns>
    public Tween GetPlayEffecPointUpTween(int upSP)
    {
        // Same thresholds as the heal effect: a gain of 12 plays PointUpD.
        if (upSP <= 1)
        {
            return spEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.PointUpA);
        }

        if (upSP <= 4)
        {
            return spEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.PointUpB);
        }

        if (upSP <= 9)
        {
            return spEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.PointUpC);
        }

        return spEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.PointUpD);
    }


    /// <summary>
    /// 非表示トゥイーンを取得する
    /// </summary>
    /// <param name="time">非表示トゥイーンの実行時間</param>
    /// <returns>非表示トゥイーン</returns>
    public Tween GetHideTween(float time)
    {
        // Moves the panel to local X 480; GetShowTween returns it to 48.
        return transform.DOLocalMoveX(480, time);
    }

    /// <summary>
    /// 表示トゥイーンを取得する
    /// </summary>
    /// <param name="time">表示トゥイーンの実行時間</param>
    /// <returns>表示トゥイーン</returns>
    public Tween GetShowTween(float time)
    {
        return transform.DOLocalMoveX(48, time);
    }

	/// <summary>
	/// Seconds the pointer must stay down before the card list opens.
	/// </summary>
	private readonly float LongTouchTime = 1.7f;

	private float touchTime;

	private bool touchDown;

	/// <summary>
	/// Keeps the card list from reopening every frame while the same press continues.
	/// </summary>
	private bool longTouchDown;

    public void PointerDown()
    {
        this.touchTime = 0.0f;
        this.touchDown = true;
    }

    public void PointerUp()
    {
        // Clearing all three fields ends the press, so the next PointerDown starts timing from
        // zero.
        this.touchTime = 0.0f;
        this.touchDown = false;
        this.longTouchDown = false;
    }

	private void Update()
	{
		// While all gestures are off the timer does not advance, so that time does not count
		// toward a long press.
		if (InputGestureManager.Instance.IsAllOff)
		{
			return;
		}

		if (this.touchDown)
		{
			this.touchTime += Time.deltaTime;
            if (touchTime >= this.LongTouchTime && !this.longTouchDown)
			{
				this.longTouchDown = true;
				// Card ids of this panel's entrant, sorted ascending.
				int[] hand = Unlight.Models.Game.Instance.Entrant(this.MyIndex).AllCardList.Select(c => c.Id).OrderBy(i => i).ToArray();
				// The list title is the displayed avatar name followed by a fixed phrase.
				BattleController.Instance.BeginBattleCardListView(hand, NameText.text + ConstPhrase.HandCardWatchTitle, ConstPhrase.HandCardWatchCaption);
			}
		}
	}

    /// <summary>
    /// エフェクトをリフレッシュする
    /// </summary>
    public void ResetEffect()
    {
        // Restores all three effect players.
        effectPlayer.RestitutionEffect();
        spEffectPlayer.RestitutionEffect();
        hpEffectPlayer.RestitutionEffect();
    }

    private void OnDisable()
    {
        // Effects are restored whenever the panel is disabled.
        this.ResetEffect();
    }

    /// <summary>
    /// ユーザーのAI切り替えイベントハンドラ
    /// </summary>
    /// <param name="sender">イベントハンドラ</param>
    /// <param name="args">引数</param>
    private void ChangePlayerEventHandler(object sender, ChangePlayerEventArgs args)
    {
        Sequence sequence = DOTween.Sequence();
        // Switching to AI slides the face to X 160 over 0.5 seconds, swaps in the AI face for this
        // index, then slides back to 60. Switching back swaps the images immediately with no
        // slide, and this sequence is not queued on BattleController.
        if (args.isAI == true)
        {
            sequence.Append(FaceObj.transform.DOLocalMoveX(160, 0.5f));
            sequence.AppendCallback(() => {
                avatarFace.ImageEnable(false);
            });
            sequence.AppendCallback(() => {
                AIFaceSet[this.MyIndex].SetActive(true);
            });
            sequence.Append(FaceObj.transform.DOLocalMoveX(60, 0.5f));
        }
        else
        {
            sequence.AppendCallback(() => {
                avatarFace.ImageEnable(true);
            });
            sequence.AppendCallback(() => {
                AIFaceSet[this.MyIndex].SetActive(false);
            });
        }
    }
}
