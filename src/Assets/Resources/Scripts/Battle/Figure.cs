/*
 * Shows a card as a battle piece: a figure sprite on a stand tinted by card color, a collider
 * sized to the sprites, and HP, BP, GP and SP labels. SetData clears the labels and hands the card
 * to updateData, which reloads sprites only when the card id changes and then refreshes labels.
 * Which labels appear depends on both the Holder (Stack or Table) and the card kind. The effect
 * getters return tweens from three BattleEffectPlayer fields, picking the S, M or L variant from
 * the card's BaseSize. DefeatMonster chains stop effects, the defeat effect, a sound, hiding and,
 * after two seconds, returning the figure to CardPoolManager.
 */
using DG.Tweening;
using Unlight;
using Unlight.Models;
using UnityEngine;

public class Figure : MonoBehaviour
{
    /// <summary>
    /// Indexed by BaseSize in ChangeStand, so only sizes 0, 1 and 2 are valid; any other index
    /// throws.
    /// </summary>
    private readonly string[] baseName = new string[]
    { Figure.baseSsizeName, Figure.baseMsizeName, Figure.baseLsizeName };

    /// <summary>
    /// Parallel to baseName: the tinted overlay sprite for the same stand size.
    /// </summary>
    private readonly string[] colorName = new string[]
    { Figure.colorSsizeName, Figure.colorMsizeName, Figure.colorLsizeName };

    //Prefab
    [SerializeField]
    [Tooltip("フィギュア画像")]
    private SpriteRenderer figureImg;

    [SerializeField]
    [Tooltip("フィギュア台画像")]
    private SpriteRenderer standImg;

    [SerializeField]
    [Tooltip("フィギュアのカラー")]
    private SpriteRenderer colorImg;
    
    [SerializeField]
    [Tooltip("フィギュアのコリジョン（フィギュア画像によって自動伸縮）")]
    private BoxCollider figureCollider;

    [SerializeField]
    [Tooltip("HP")]
    private TMPro.TextMeshPro hpText;
    [SerializeField]
    [Tooltip("HP")]
    private GameObject hpObj;
    [SerializeField]
    [Tooltip("BP")]
    private TMPro.TextMeshPro bpText;
    [SerializeField]
    [Tooltip("BP")]
    private GameObject bpObj;
    [SerializeField]
    [Tooltip("GP")]
    private TMPro.TextMeshPro gpText;
    [SerializeField]
    [Tooltip("GP")]
    private GameObject gpObj;
    [SerializeField]
    [Tooltip("SP")]
    private TMPro.TextMeshPro spText;
    [SerializeField]
    [Tooltip("SP")]
    private GameObject spObj;

    /// <summary>
    /// When set, updateData also swaps the stand sprites to match the card's BaseSize.
    /// </summary>
    [SerializeField]
    [Tooltip("テーブルかどうか")]
    private bool isTable;

	// Effect player.
    [SerializeField]
    private BattleEffectPlayer effectPlayer;
    /// <summary>
    /// Plays color-on, monster-light, defeat and boss-pop effects; its color-on state is also what
    /// IsPlayingOnColorEffect reads.
    /// </summary>
    [SerializeField]
    private BattleEffectPlayer deadEffectPlayer;
    /// <summary>
    /// Used only for the droppable-card effect.
    /// </summary>
    [SerializeField]
    private BattleEffectPlayer cardDropEffectPlayer;
    /// <summary>
    /// Show and Hide toggle this object, or the figure's own GameObject when this reference is
    /// null.
    /// </summary>
    [SerializeField]
    private GameObject viewFigure;

    [SerializeField]
    private Transform cardPopPosition;
    public Transform CardPopPosition { get { return cardPopPosition; } }

    // カード画像CRC
    public int ID;
    /// <summary>
    /// Character sprite names pad the id to three digits with {0,3:D3}: id 7 gives
    /// battle_piece_ch_007, while 1234 keeps all four digits.
    /// </summary>
    private const string imageNamePrefix = "battle_piece_";

    // フィギュア台CRC
    private const string baseSsizeName = "card_frame_base_mon1";
    private const string baseMsizeName = "card_frame_base_mon3";
    private const string baseLsizeName = "card_frame_base_mon5";

    // フィギュア台カラーCRC
    private const string colorSsizeName = "card_frame_base_mon2";
    private const string colorMsizeName = "card_frame_base_mon4";
    private const string colorLsizeName = "card_frame_base_mon6";


    // 配置位置
    private Card.CardHolder holder;

    /// <summary>
    /// Stays -1 until a monster card is loaded; the setter also refreshes the HP label.
    /// </summary>
    private int monsterHP = -1;

    /// <summary>
    /// フィギュアカードデータ
    /// </summary>
    private Unlight.Models.Card cardData;

    public void Show()
    {
        (viewFigure ?? gameObject).SetActive(true);
    }
    public void Hide()
    {
        (viewFigure ?? gameObject).SetActive(false);
    }

    /// <summary>
    /// Kind 4 is treated as a monster and Kind 2 as an artifact; both checks are false while no
    /// card data is set.
    /// </summary>
    public bool IsMonster {
        get {
            return cardData != null && cardData.Kind == 4;
        }
    }
    public bool IsArtifact {
        get {
            return cardData != null && cardData.Kind == 2;
        }
    }


    public int MonsterHP {
        get {
            return monsterHP;
        }
        set 
        {
            monsterHP = value;
            UpdateHP();
        }
    }

    /// <summary>
    /// Setting the holder refreshes every label, because which labels apply depends on it.
    /// </summary>
    public Card.CardHolder Holder {
        get {
            return holder;
        }
        set {
            holder = value;
            UpdateAllParams();
        }
    }

    public int HolderIndex { get; set; }
    public Card AttachedCard { get; set; }
    public bool IsBoss { get; set; }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// カードに応じたデータをセットする
    /// </summary>
    /// <param name="attachCard"></param>
    public void SetData(Card attachCard)
    {
        ClearParam();
        if (attachCard != null && attachCard.CardData != null)
        {
            updateData(attachCard.CardData);
            AttachedCard = attachCard;
        }
    }
    
    public void SetSupplyChara(int charactorID)
    {
        // Changes only the sprite; cardData, ID and the labels are left untouched.
        ChangeImage(imageNamePrefix + "ch_" + string.Format("{0,3:D3}", charactorID));
    }

    /// <summary>
    /// Sprites, stand and stand color load only when the id differs from ID. On a matching id, the
    /// cardData stored earlier is kept and used. Monsters then always get HP reset from cardData
    /// and all labels refreshed, artifacts get a label refresh, and other kinds get none here.
    /// </summary>
    private void updateData(Unlight.Models.Card card)
    {
        if (ID == card.Id)
        {
            // IDが同じだったら画像とか読み込まない
        }
        else
        {
            cardData = card;
            ID = cardData.Id;
            if (cardData != null)
            {
                // Kind 1 takes its sprite from the character id; every other kind uses the card's
                // own image name.
                if (cardData.Kind == 1) {
                    ChangeImage(imageNamePrefix + "ch_" + string.Format("{0,3:D3}", cardData.CharactorID));
                } else {
                    ChangeImage(imageNamePrefix + cardData.CardImage);
                }
            }

            if (this.isTable)
            {
                ChangeStand(cardData.BaseSize);
            }
            // The stand overlay is tinted from the constant color set, indexed by the card's color
            // value.
            ChangeStandColor(ULConstant.Instance.ColorSet[cardData.Color]);

            if(IsMonster)
            {
                monsterHP = cardData.HP;
            }
        }
        if (IsMonster || ID != card.Id) {
            monsterHP = cardData.HP;
            UpdateAllParams();
        }
        else if (IsArtifact)
        {
            UpdateAllParams();
        }
    }

    /// <summary>
    /// The collider width is the larger of the figure and stand sprite widths, and its height comes
    /// from the figure sprite. For example, a figure 1.2 wide on a stand 1.5 wide gives 1.5. Depth
    /// is fixed at 0.1 and the center is raised by the stand's local y. With no figure sprite the
    /// collider is left unchanged; standImg is expected to have a sprite.
    /// </summary>
    private void ChangeColliderSize()
    {
        if (figureImg.sprite == null)
        {
            return;
        }
        var bounds = this.figureImg.sprite.bounds.size;
        bounds.x = bounds.x > standImg.sprite.bounds.size.x ? bounds.x : standImg.sprite.bounds.size.x;
        bounds.z = 0.1f;

        var center = figureImg.sprite.bounds.center;
        center.y += standImg.transform.localPosition.y;

        figureCollider.size = bounds;
        figureCollider.center = center;
    }

    /// <summary>
    /// フィギュアの絵だけを非表示にする（エフェクトは表示したまま、フィギュア台あり）
    /// </summary>
    public void HideFigure()
    {
        figureImg.enabled = false;
    }

    /// <summary>
    /// フィギュアの絵だけを表示する
    /// </summary>
    public void ShowFigure()
    {
        figureImg.enabled = true;
    }

    /// <summary>
    /// If the lookup fails twice, a fixed fallback sprite is shown tinted black; a found sprite is
    /// shown untinted in white.
    /// </summary>
    private void ChangeImage(string name)
    {
        this.figureImg.sprite = SpriteManager.Instance.GetSprite(name);
        figureImg.color = Color.white;
        if (this.figureImg.sprite == null)
        {
            figureImg.sprite = SpriteManager.Instance.GetSprite(name);
            if (this.figureImg.sprite == null)
            {
                figureImg.sprite = SpriteManager.Instance.GetSprite("monster_001_fig");
                figureImg.color = Color.black;
            }
            else
            {
                Debugger.LogYellow(this.figureImg.sprite.name);
            }
        }
        // The collider is resized first, so the effect player can then be centered on the new
        // collider center.
        ChangeColliderSize();

        if(effectPlayer != null) {
            effectPlayer.transform.localPosition = figureCollider.center;
        }
    }

    public void ChangeStand(int size)
    {
        this.standImg.sprite = SpriteManager.Instance.GetSprite(baseName[size]);
        this.colorImg.sprite = SpriteManager.Instance.GetSprite(colorName[size]);
    }

    public void ChangeStandColor(Color c)
    {
        if (colorImg != null) colorImg.color = c;
    }

    #region パラメータ管理
    /// <summary>
    /// Hides each label object and blanks its text; the objects come back through PopParamTween.
    /// </summary>
    public void ClearParam()
    {
        if (hpObj != null)
        {
            hpObj.SetActive(false);
        }
        UpdateParam("", hpObj, hpText);
        if(bpObj != null) {
            bpObj.SetActive(false);
        }
        UpdateParam("", bpObj, bpText);
        if(gpObj != null) { 
            gpObj.SetActive(false);
        }
        UpdateParam("", gpObj, gpText);
        if (spObj != null)
        {
            spObj.SetActive(false);
        }
        UpdateParam("", spObj, spText);
    }

    /// <summary>
    /// Each needed label's pop is joined, so all of them start together; when none apply, the
    /// sequence is empty.
    /// </summary>
    public Tween PopAllParamTween()
    {
        var seq = DOTween.Sequence();
        if(IsNeedHP()) {
            seq.Join(PopParamTween(hpObj));
        }
        if(IsNeedGP()) { 
            seq.Join(PopParamTween(gpObj));
        }
        if (IsNeedBP())
        {
            seq.Join(PopParamTween(bpObj));
        }
        if(IsNeedSP()) { 
            seq.Join(PopParamTween(spObj));
        }
        return seq;
    }

    /// <summary>
    /// The current scale is read and zeroed as soon as the tween is built, not when it plays. A
    /// second call before the first finishes would therefore take zero as its target. Once played,
    /// the object is activated and scales back over 0.2 s with an elastic overshoot.
    /// </summary>
    public Tween PopParamTween(GameObject obj)
    {
        var scale = obj.transform.localScale;
        obj.transform.localScale = Vector3.zero;
        var seq = DOTween.Sequence();
        seq.AppendCallback(()=> { obj.SetActive(true); });
        seq.Append(obj.transform.DOScale(scale, 0.2f).SetEase(Ease.OutElastic, 1.2f));
        return seq;
    }


    /// <summary>
    /// HP and BP show only for monsters on the Stack, GP only for artifacts on the Stack, and SP
    /// for any card on the Table.
    /// </summary>
    private bool IsNeedHP()
    {
        return holder == Card.CardHolder.Stack && IsMonster;
    }
    private bool IsNeedBP()
    {
        return cardData != null && holder == Card.CardHolder.Stack && IsMonster;
    }
    private bool IsNeedGP()
    {
        return cardData != null && holder == Card.CardHolder.Stack && IsArtifact;
    }

    private bool IsNeedSP()
    {
        return cardData != null && holder == Card.CardHolder.Table;
    }


    /// <summary>
    /// Also refreshes the attached card's own point display, so the figure and its card stay in
    /// step.
    /// </summary>
    public void UpdateAllParams()
    {
        UpdateHP();
        UpdateBP();
        UpdateGP();
        UpdateSP();
        if(AttachedCard != null) {
            AttachedCard.UpdateAppPoint();
        }
    }

    public void UpdateParamAndColor()
    {
        UpdateAllParams();
        ColorUpdate();
    }

    /// <summary>
    /// Work is queued on BattleController rather than run now. It starts the color-on effect when
    /// the color condition holds and it is not already playing; otherwise it stops the effect.
    /// Non-monsters always take the stop branch.
    /// </summary>
    void ColorUpdate()
    {
        if (checkOnColor())
        {
            // おいてみたらなった
            BattleController.Instance.AddFunc(() =>
            {
                if (!IsPlayingOnColorEffect())
                {
                    GetPlayOnColorEffectTween().Play();
                }
            });
        }
        else
        {
            // ならなかった
            BattleController.Instance.AddFunc(() =>
            {
                GetStopOnColorEffectTween().Play();
            });
        }
    }

    public void UpdateParam(int v, GameObject o, TMPro.TextMeshPro t)
    {
        UpdateParam(v.ToString(), o, t);
    }

    /// <summary>
    /// Writes the text only when both the object and the text are assigned; visibility is left as
    /// it is.
    /// </summary>
    public void UpdateParam(string s, GameObject o, TMPro.TextMeshPro t)
    {
        if (o != null && t != null)
        {
            t.text = s;
        }
    }

    bool checkOnColor() {
        return IsMonster ? Card.CheckOnColor(cardData.Color, cardData.ColorCondition) : false;
    }

    public void UpdateHP()
    {
        if (IsNeedHP())
        {
            int w = monsterHP;

            UpdateParam(w, hpObj, hpText);
        }
    }
    public void UpdateBP()
    {
        if (IsNeedBP())
        {
            int w = cardData.BP;
            // Zero is shown as a plain "0"; other values are formatted together with the card
            // color.
            var text = w == 0 ? "0" : Card.XToxPointStr(w, cardData.Color) ;
            UpdateParam(text, bpObj, bpText);
        }
    }
    public void UpdateGP()
    {
        if (IsNeedGP())
        {
            int w = cardData.Price;
            // A zero price leaves the label unchanged, so after ClearParam it stays blank.
            if (w != 0)
            {
                UpdateParam(Card.XToxPointStr(w, cardData.Color), gpObj, gpText);
            }
        }
    }
    public void UpdateSP()
    {
        if (IsNeedSP())
        {
            int w = cardData.Point;
            UpdateParam(w, spObj, spText);
        }
    }
    #endregion

    /// <summary>
    /// These gesture handlers only log, and every gesture is accepted.
    /// </summary>
    public bool IsGestureProcess(GestureInfo info) {
        Debugger.LogRed();
        return true;
    }

    public void OnGestureDown(GestureInfo info) {
        Debugger.LogRed();
    }
    public void OnGestureUp(GestureInfo info) {
        Debugger.LogRed();
    }
    public void OnGestureDrag(GestureInfo info) {
        Debugger.LogRed();
    }
    public void OnGestureFlick(GestureInfo info) {
        Debugger.LogRed();
    }

    public int Order {
        get {
            return 100;
        }
    }

    /// <summary>
    /// BaseSize 0 selects the S variant, 1 the M variant, and any other value the L variant; the
    /// same mapping is used by every size-based effect getter below.
    /// </summary>
    public bool IsPlayingOnColorEffect()
    {
        var type = cardData.BaseSize == 0 ? BattleEffectManager.EffectType.ColorOnS :
                    cardData.BaseSize == 1 ? BattleEffectManager.EffectType.ColorOnM : BattleEffectManager.EffectType.ColorOnL;
        return deadEffectPlayer.IsPlaying(type);
    }

    public Tween GetPlayOnColorEffectTween()
    {
        // The effect takes the stand overlay's current tint, so it matches the card color set in
        // updateData.
        if (cardData.BaseSize == 0)
            return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.ColorOnS, colorImg.color);
        if (cardData.BaseSize == 1)
            return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.ColorOnM, colorImg.color);

        return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.ColorOnL, colorImg.color);
    }
    public Tween GetStopOnColorEffectTween()
    {
        if (cardData.BaseSize == 0)
            return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.ColorOnS);
        if (cardData.BaseSize == 1)
            return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.ColorOnM);

        return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.ColorOnL);

    }
    
    public Tween GetPlayMonsterLightEffectTween()
    {
        if (cardData.BaseSize == 0)
            return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.MonsterLightS, colorImg.color);
        if (cardData.BaseSize == 1)
            return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.MonsterLightM, colorImg.color);

        return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.MonsterLightL, colorImg.color);
    }
    public Tween GetStopMonsterLightEffectTween()
    {
        if (cardData.BaseSize == 0)
            return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.MonsterLightS);
        if (cardData.BaseSize == 1)
            return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.MonsterLightM);

        return deadEffectPlayer.GetStopTween(BattleEffectManager.EffectType.MonsterLightL);
    }

    /// <summary>
    /// Open-pile effects play on effectPlayer, which ChangeImage keeps at the collider center.
    /// </summary>
    public Tween GetPlayOpenPileEffectTween()
    {
        if (cardData.BaseSize == 0)
            return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.OpenPileS);
        if (cardData.BaseSize == 1)
            return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.OpenPileM);

        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.OpenPileL);
    }
    public Tween GetStopOpenPileEffectTween()
    {
        if (cardData.BaseSize == 0)
            return effectPlayer.GetStopTween(BattleEffectManager.EffectType.OpenPileS);
        if (cardData.BaseSize == 1)
            return effectPlayer.GetStopTween(BattleEffectManager.EffectType.OpenPileM);

        return effectPlayer.GetStopTween(BattleEffectManager.EffectType.OpenPileL);

    }


    /// <summary>
    /// A monster picks its size variant, and BaseSize 1 uses a separate boss variant when IsBoss is
    /// set. A non-monster, or a monster with BaseSize outside 0 to 2, falls through to the
    /// artifact-taken effect.
    /// </summary>
    public Tween GetPlayDefeatMonsterEffectTween()
    {
        if (IsMonster)
        {
            if (cardData.BaseSize == 0)
                return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadMonsS, true);
            if (cardData.BaseSize == 1)
            {
                if (IsBoss)
                {
                    return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadMonsMBoss, true);
                }
                return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadMonsM, true);
            }
            if (cardData.BaseSize == 2)
                return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.DeadMonsL, true);
        }
        return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.OtherGetArtifactFig, true);
    }

    public Tween GetPlayDroppableCardEffect()
    {
        return cardDropEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.DroppableCard);
    }
    public Tween GetStopDroppableCardEffect()
    {
        return cardDropEffectPlayer.GetStopTween(BattleEffectManager.EffectType.DroppableCard);
    }

    public Tween GetPlayEffecDamageSwordTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageSword);
    }
    public Tween GetPlayEffecDamageGunTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageGun);
    }
    public Tween GetPlayEffecDamageMonster1Tween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageMonster1);
    }
    public Tween GetPlayEffecDamageMonster2Tween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageMonster2);
    }
    public bool IsPlayingCanDropEffect()
    {
        return effectPlayer.IsPlaying(BattleEffectManager.EffectType.CanDrop);
    }
    public Tween GetPlayEffecBossPopTween()
    {
        return deadEffectPlayer.GetPlayTween(BattleEffectManager.EffectType.BossPop, true);
    }

    /// <summary>
    /// Calls RestitutionEffect on each effect player that is assigned and skips any that is null.
    /// </summary>
    public void ResetEffect()
    {
        if(effectPlayer != null)
        {
            effectPlayer.RestitutionEffect();
        }
        if (deadEffectPlayer != null)
        {
            deadEffectPlayer.RestitutionEffect();
        }
        if(cardDropEffectPlayer != null)
        {
            cardDropEffectPlayer.RestitutionEffect();
        }
    }

    /// <summary>
    /// モンスターを倒す。
    /// </summary>
    public void DefeatMonster() {

        // Each step is appended, so the steps run one after another: stop color-on, stop monster
        // light, play defeat, wait 0.1 s, play the sound, hide. After a further 2 s the figure
        // goes back to CardPoolManager, so nothing should keep using it once this is queued.
        var seq = DOTween.Sequence();
        seq.Append(GetStopOnColorEffectTween());
        seq.Append(GetStopMonsterLightEffectTween());
        seq.Append(GetPlayDefeatMonsterEffectTween());
        seq.AppendInterval(0.1f);
        seq.AppendCallback(delegate() {
            Sound.PlaySe(Sound.SE.CardSteal2);
        });
        seq.AppendCallback(delegate () {
            Hide();
        });

        seq.AppendInterval(2f);
        seq.AppendCallback(() => {
            CardPoolManager.Instance.RestitutionFigure(this);
        });

        BattleController.Instance.AddTween(seq);
    }

    public void FailedDefeatMonster()
    {
        
    }

    /// <summary>
    /// Shows the card id last loaded, which is 0 until updateData has run.
    /// </summary>
    override public string ToString() {
        return "FigureID:" + ID.ToString();
    }

}
