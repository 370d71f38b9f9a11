/*
 * Drives one card object in a 3D scene. It renders a card's model data onto meshes, images and
 * text. It also turns touch gestures into drags, drops and card previews for the Battle and
 * DeckEdit scene states. SetCard loads the model by id and draws the static face, then calls
 * SetAllPoint. Assigning Holder re-runs SetAllPoint, which shows or hides the price, point and
 * current-value pieces for that zone. On the input side, OnGestureDrag calls drag, which starts a
 * follow tween toward a world point taken from the pointer. OnGestureUp then either tweens the
 * card back to its home location (beforePosition/beforeRotation) or sends a drop to
 * BattleController, so a home location must be set before a drag ends.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Linq;
using System.Collections.Generic;

public class Card : MonoBehaviour, IInputGesture {

    /// <summary>
    /// Fraction of Screen.height. In Pickup mode, a pointer below this line makes the card hold
    /// above its own screen point instead of following the pointer. On a 1080-pixel-high screen the
    /// line is at 216 pixels.
    /// </summary>
    public static readonly float DropBorder = 0.2f;

    /// <summary>
    /// Duration in seconds of the battle follow tween. Because its end value is retargeted on every
    /// update, this acts as a short lag behind the pointer rather than a fixed trip.
    /// </summary>
    public static readonly float MoveFollowSpeed = 0.1f;

    /// <summary>
    /// Height step between stacked cards in BattleDropJudge. With dropCount 2 the card sits at y
    /// 0.15 and z -0.1.
    /// </summary>
    public static readonly float Thickness = 0.05f;

    public static readonly float HalfHight = 0.75f;

    // カード情報feild
    [SerializeField]
    public CardParamShow cardParamShow;
        
    [SerializeField]
    [Tooltip("価格")]
    public GameObject PRC;

    [SerializeField]
    [Tooltip("価格Text")]
    public TextMeshProUGUI PRCText;

    [SerializeField]
    [Tooltip("勝利点")]
    public GameObject SHP;

    [SerializeField]
    [Tooltip("勝利点Text")]
    public TextMeshProUGUI SHPText;

    [SerializeField]
    [Tooltip("カードフレーム")]
    public UnityEngine.UI.Image CardFrame;

    [SerializeField]
    [Tooltip("イメージ")]
    public UnityEngine.UI.Image CardImage;

    [SerializeField]
    [Tooltip("名前")]
    TextMeshProUGUI NameText;

    [SerializeField]
    [Tooltip("能力解説")]
    TextMeshProUGUI PowerText;

    [SerializeField]
    [Tooltip("キャラ名")]
    TextMeshProUGUI CharaText;

    [SerializeField]
    [Tooltip("所持枚数")]
    public UnityEngine.UI.Text NumText;

    [SerializeField]
    [Tooltip("カラースター")]
    public UnityEngine.UI.Image ColorStar;

    [SerializeField]
    [Tooltip("カラーBP")]
    public UnityEngine.UI.Image ColorBP;

    [SerializeField]
    [Tooltip("カラーGP")]
    public UnityEngine.UI.Image ColorGP;

    [SerializeField]
    [Tooltip("必要ダイス")]
    public UnityEngine.UI.Image ColorDice;

    [SerializeField]
    [Tooltip("必要ダイスのスペース")]
    public float ColorDiceSpace;

    [SerializeField]
    [Tooltip("レアリティ")]
    public UnityEngine.UI.Image RarityStar;

    [SerializeField]
    [Tooltip("レアリティのスペース")]
    public float RarityStarSpace;

    [SerializeField]
    [Tooltip("現在の攻撃値")]
    public GameObject CurrentBP;

    [SerializeField]
    [Tooltip("現在の攻撃値Text")]
    TextMeshProUGUI CurrentBPText;

    [SerializeField]
    [Tooltip("現在の購入値")]
    public GameObject CurrentGP;

    [SerializeField]
    [Tooltip("現在の購入値Text")]
    TextMeshProUGUI CurrentGPText;

    [SerializeField]
    [Tooltip("攻撃速度星")]
    UnityEngine.UI.Image[] attackSpeed;

    [SerializeField]
    [Tooltip("攻撃速度星色")]
    Color[] attackSpeedColor;

    [SerializeField]
    [Tooltip("CurretPのX")]
    float curentPointX;

    [SerializeField]
    [Tooltip("CurretPのWidth")]
    float curentPointW;

    [SerializeField]
    [Tooltip("ActionCardSize")]
    Vector2 ActionCardSize;

    [SerializeField]
    [Tooltip("ArtifactCardSize")]
    Vector2 ArtifactCardSize;

    [SerializeField]
    [Tooltip("ActionCardPos")]
    Vector2 ActionCardPos;

    [SerializeField]
    [Tooltip("ArtifactCardPos")]
    Vector2 ArtifactCardPos;

    [SerializeField]
    [Tooltip("BGMesh")]
    MeshFilter BGMesh;

    [SerializeField]
    [Tooltip("SupplyPRCScale")]
    Vector3 PRCScale;

    // カード情報field
    
    [SerializeField]
    [Tooltip("Newマーク")]
    public UnityEngine.UI.Image NewMark;

    [SerializeField]
    [Tooltip("NewマークDR")]
    public UnityEngine.UI.Image NewMarkDR;

    [SerializeField]
    [Tooltip("フェーダー")]
    public CardFader CardFader;

    [SerializeField]
    [Tooltip("シェーダー")]
    public CardShader CardShader;

    [SerializeField]
    [Tooltip("PriceText")]
    TextMeshProUGUI TextLeftPrice;
    int leftPrice;
    /// <summary>
    /// The setter needs cardData loaded, because it compares against the card's printed price. When
    /// the values differ, only the left-price text is visible; when they match, only the normal
    /// price text is. For example, price 5 and leftPrice 3 shows "3" in TextLeftPrice and hides
    /// PRCText.
    /// </summary>
    public int LeftPrice
    {
        get => leftPrice;
        set
        {
            leftPrice = value;
            TextLeftPrice.text = leftPrice.ToString();
            if (cardData.Price != leftPrice)
            {
                PRCText.gameObject.SetActive(false);
                TextLeftPrice.gameObject.SetActive(true);
            }
            else
            {
                PRCText.gameObject.SetActive(true);
                TextLeftPrice.gameObject.SetActive(false);
            }
        }
    }

    readonly Color[] colorSet = new Color[]
    {
        Color.gray,
        Color.white,
        Color.green,
        Color.blue,
        Color.red,
        Color.yellow,
    };

    /// <summary>
    /// Id last passed to SetCard. SetCard does nothing when called with the same id, so on a fresh
    /// card SetCard(0) is skipped.
    /// </summary>
    public int ID = 0;

    /// <summary>
    /// カードオブジェクトが乗られている時です
    /// </summary>
    public bool OnHit = false;

    GameObject parent;

    Unlight.Models.Card cardData;

    SpriteRenderer spriteRenderer;
    
    /// <summary>
    /// Raised directly in deck edit when a Clickable card is released.
    /// </summary>
    public event System.EventHandler ClickCardEvent;

    public Unlight.Models.Card CardData
    {
        get => cardData;
    }

    /// <summary>
    /// The getter is private, so outside code can only assign this callback.
    /// </summary>
    public System.Action<Card> SelectCallback
    {
        private get;
        set;
    }

    /// <summary>
    /// Kind is stored as an int and compared against the enum cast to int. With no card data all
    /// three kind checks are false.
    /// </summary>
    public bool IsMonster => cardData != null && cardData.Kind == (int)Unlight.Models.Kind.MONSTER;

    public bool IsAction => cardData != null && cardData.Kind == (int)Unlight.Models.Kind.ACTION;

    public bool IsArtifact => cardData != null && cardData.Kind == (int)Unlight.Models.Kind.ARTIFACT;

    /// <summary>
    /// Bit 1 of the drop type marks an attack card and bit 2 a purchase card. A non-negative
    /// tmpDropType replaces cardData.DropType. For example, tmpDropType 2 makes IsAttackCard false
    /// and IsPurchaseCard true whatever the model says.
    /// </summary>
    public bool IsAttackCard => tmpDropType < 0 ? cardData != null && (cardData.DropType & 1) != 0 : cardData != null && (tmpDropType & 1) != 0;

    public bool IsPurchaseCard => tmpDropType < 0 ? cardData != null && (cardData.DropType & 2) != 0 : cardData != null && (tmpDropType & 2) != 0;

    /// <summary>
    /// Stack shares value 0 with Table, so every switch case and dictionary key written for Table
    /// also covers Stack.
    /// </summary>
    public enum CardHolder
    {
        Table,
        Stack = Table,
        Supply,
        Hand,
        Drop,
        Trash,
        Bury,
        Select,
        Binder,
        CardInfo,
        DarkRoom,
        Ignore
    }

    CardHolder holder;

    /// <summary>
    /// Every assignment, even of the same value, runs SetAllPoint. That also clears tmpDropType, so
    /// set the holder before any temporary drop type. Nothing visible changes until cardData is
    /// loaded.
    /// </summary>
    public CardHolder Holder {
        get => holder;
        set
        {
            holder = value;
            SetAllPoint();
        }
    }

    /// <summary>
    /// Slot number within the holder. It is sent as the source and destination index of
    /// DropCardAction and used to look up piled cards.
    /// </summary>
    public int HolderIndex { get; set; }

    /// <summary>
    /// カードのタッチモード
    /// </summary>
    public enum CardTouchMode
    {
        Ignore,
        Figure,
        Feature,
        SpecialFeature,
        LargeFeature,
        ListUp,
        Pickup,
        Clickable
    }

    CardTouchMode touchMode;

    /// <summary>
    /// The glow quad is on only while the mode is Pickup. Assigning the property rather than the
    /// field keeps the two in step.
    /// </summary>
    public CardTouchMode TouchMode
    {
        get => touchMode;
        set
        {
            touchMode = value;
            if (glowQuad != null)
            {
                glowQuad.SetActive(touchMode == CardTouchMode.Pickup);
            }
        }
    }

    int incBP;
    int incGP;
    int incAP;

    /// <summary>
    /// Copy of the card's Max taken in SetCard. In deck edit it is passed to CheckMaxNumPerCards
    /// before a card is added.
    /// </summary>
    int max;

    /// <summary>
    /// Home location as local position and rotation. GestureUpHandler tweens back to it, and the
    /// deck edit add path snaps to it at once. Set it with SetBasePosition, SetHomeLocation,
    /// DropPile or BattleDropJudge.
    /// </summary>
    Vector3 beforePosition;
    Quaternion beforeRotation;

    Vector3 mousePosition;

    /// <summary>
    /// Set on the first drag call so that the follow tween is created only once. It is cleared by
    /// GestureUpHandler, GestureUpDontMoveHandler and the deck edit release path.
    /// </summary>
    bool dragged;// ドラッグされているか。

    int inventoryId;
    public int InventoryId {
        get => inventoryId;
        set
        {
            inventoryId = value;
        }
    }

    /// <summary>
    /// Looked up with the current scene state, and only inside drag's DeckEdit branch, so that
    /// state's key must be present.
    /// </summary>
    readonly Dictionary<MainController.SceneState, Quaternion> selectedRotation
        = new Dictionary<MainController.SceneState, Quaternion>
        {
            { MainController.SceneState.Battle, Quaternion.Euler(33f, 180f, 0) },
            { MainController.SceneState.DeckEdit, Quaternion.Euler(90f, 180f, 0) },
        };

    /// <summary>
    /// Screen-pixel lift added to the card's y while held. In Battle a held card rises 100 pixels,
    /// or 30 pixels when the value is scaled by 0.3.
    /// </summary>
    readonly Dictionary<MainController.SceneState, float > selectedPositionY
        = new Dictionary<MainController.SceneState, float>
        {
            { MainController.SceneState.Battle, 100},
            { MainController.SceneState.DeckEdit, 10 }
        };

    /// <summary>
    /// Follow target shared between drag, HandFeature and the follow tween's OnUpdate closure.
    /// Writing it moves the tween's end point on the next update.
    /// </summary>
    Vector3 screenToWorldPointPosition;
    /// <summary>
    /// Most recent follow tween. It is killed on release so it no longer pulls the card toward the
    /// pointer.
    /// </summary>
    Tweener moveTween;

    // 価格関連の情報
    List<UnityEngine.UI.Image> colorDiceList;
    Vector3 colorDicePosition;

    // レアリティ関連の情報
    List<UnityEngine.UI.Image> rarityStarList;
    Vector3 rarityStarPosition;

    /// <summary>
    /// -1 means no override. Any value from SetTmpDropType replaces the model's drop type in
    /// IsAttackCard and IsPurchaseCard until ClearTmpDropType or SetAllPoint resets it.
    /// </summary>
    int tmpDropType = -1;

    /// <summary>
    /// Caches SetAllPoint uses to skip redundant updates. They start at id 0 and holder Ignore so
    /// the first call with real data redraws everything.
    /// </summary>
    int beforeCardID = 0;
    CardHolder beforeHolder = CardHolder.Ignore;
    string beforeCurrentBP = string.Empty;
    string beforeCurrentGP = string.Empty;

    /// <summary>
    /// Release handlers in battle, keyed by holder and built in Awake. GestureUpBattleHandler
    /// indexes this map with the current Holder.
    /// </summary>
    Dictionary<CardHolder, System.Action> GestureUpBattleHandlers;

    void Awake()
    {
        // Hides the current-value pieces, builds the release map and puts the card in Ignore mode.
        // It then records the prefab scale and seeds the dice and rarity pools with their template
        // images.
        this.parent = this.transform.root.gameObject;

        CurrentGP.SetActive(false);
        CurrentBP.SetActive(false);

        GestureUpBattleHandlers = new Dictionary<CardHolder, System.Action>
        {
            { Card.CardHolder.Table, GestureUpBattleTableHandler },
            { Card.CardHolder.Supply, GestureUpBattleSupplyHandler },
            { Card.CardHolder.Hand, GestureUpBattleHandHandler },
            { Card.CardHolder.Drop, GestureUpBattleDropHandler },
            { Card.CardHolder.Trash, GestureUpBattleTrashHandler },
            { Card.CardHolder.Bury, GestureUpBattleRejectHandler },
            { Card.CardHolder.Select, GestureUpBattleSelectHandler },
            { Card.CardHolder.Ignore, GestureUpBattleIgnoreHandler },
        };

        // Assigned through the property so the glow quad is switched off as well.
        TouchMode = CardTouchMode.Ignore;

        SetBaseScale();

        // 価格設定用のリストの作成
        colorDiceList = new List<UnityEngine.UI.Image>();
        // The template image is element 0 of the pool, so a card needing one dice reuses it and
        // SetCard clones only the extras. The template's local position is the anchor the others
        // are offset from.
        colorDiceList.Add(ColorDice);
        colorDicePosition = ColorDice.transform.localPosition;

        // レアリティ設定用のリストの作成
        rarityStarList = new List<UnityEngine.UI.Image>();
        rarityStarList.Add(RarityStar);
        rarityStarPosition = RarityStar.transform.localPosition;

        SetShowParamNon();
    }

    public void SetTmpDropType(int v)
    {
        tmpDropType = v;
    }

    /// <summary>
    /// Zero or negative values give empty text. Both results are stored in the before caches, so a
    /// later SetAllPoint overwrites them only when the computed string differs. For example,
    /// SetTmpPoint(3, 0) shows "3" for BP and clears GP.
    /// </summary>
    public void SetTmpPoint(int tbp, int tgp)
    {
        if ( tgp > 0 )
        {
            CurrentGPText.text = tgp.ToString();
        }
        else
        {
            CurrentGPText.text = string.Empty;
        }
        beforeCurrentGP = CurrentGPText.text;

        if ( tbp > 0 )
        {
            CurrentBPText.text = tbp.ToString();
        }
        else
        {
            CurrentBPText.text = string.Empty;
        }
        beforeCurrentBP = CurrentBPText.text;

        bool cgp = CurrentGPText.text != string.Empty;
        bool cbp = CurrentBPText.text != string.Empty;
        // Tells the parameter display which of the two current values have text.
        cardParamShow.SetCHand( cgp, cbp );
    }

    public void ClearTmpDropType()
    {
        tmpDropType = -1;
    }

    private void OnEnable()
    {
        // Registers with the gesture manager while enabled and unregisters when disabled. Both
        // steps are skipped when no manager instance exists.
        OnGesture();
    }

    private void OnDisable()
    {
        OffGesture();
    }

    public void OnGesture()
    {
        if (InputGestureManager.Instance != null) InputGestureManager.Instance.RegisterGesture(this);
    }

    public void OffGesture()
    {
        if (InputGestureManager.Instance != null) InputGestureManager.Instance.UnregisterGesture(this);
    }

    public bool IsGestureProcess(GestureInfo info)
    {
        return true;        // カード入力可
    }

    public int Order { get { return 100; } }

    /// <summary>
    /// 裏を向いているかの判定
    /// </summary>
    public bool IsReverse()
    {
        // The card counts as face-down when its up vector points level or downward in world space.
        return this.transform.up.y <= 0;
    }

    /// <summary>
    /// pickableかつ裏を向いていないか
    /// </summary>
    public bool IsPickable()
    {
        // Face-down cards and cards in Ignore mode cannot be picked up.
        if (IsReverse()) return false;

        return touchMode != CardTouchMode.Ignore;
    }

    public void OnGestureDown(GestureInfo info)
    {
        // Hand cards ignore pointer down and pointer drag. They move only through the TmpPickUp
        // methods.
        if (holder == CardHolder.Hand) return;

        if (MainController.Instance.State == MainController.SceneState.DeckEdit)
        {
            // Segment buttons stay disabled until the deck edit release path enables them again.
            DeckEditController.Instance.Builder.SetEnabledSegmentButtons(false);
        }

        // A Clickable card responds even when face-down or not pickable.
        if (IsPickable() || touchMode == CardTouchMode.Clickable)
        {
            this.onClick();
        }
    }

    public void OnGestureUp(GestureInfo info)
    {
        // Scene-specific release handling runs only after drag has marked the card as dragged. The
        // Select check below runs on every release in battle.
        if (dragged)
        {
            if (MainController.Instance.State == MainController.SceneState.DeckEdit)
            {
                GestureUpDeckEditHandler(info);
            }
            else if (MainController.Instance.State == MainController.SceneState.Battle)
            {
                GestureUpBattleHandler();
            }
        }
        
        if (MainController.Instance.State == MainController.SceneState.Battle && Holder == CardHolder.Select)
        {
            GestureUpBattleSelectHandler();
        }
    }

    private void GestureUpDeckEditHandler(GestureInfo info)
    {
        // Raises ClickCardEvent and returns before the common cleanup at the end of this method,
        // so dragged and the controller's Dragging flag keep their values on this path.
        if (touchMode == CardTouchMode.Clickable)
        {
            DeckEditController.Instance.Builder.SetEnabledSegmentButtons(true);
            ClickCardEvent(this, System.EventArgs.Empty);
            return;
        }
        else if(info.ScreenPosition.x > DeckEditController.DropDeckX && DeckEditController.Instance.CheckMaxNumPerCards(cardData.CardUniqueId, max) && !DeckEditController.Instance.IsActiveCardInfo())
        {
            Sound.PlaySe(Sound.SE.CardSteal1);
            moveTween.Kill();
            this.transform.localPosition = beforePosition;
            this.transform.localRotation = beforeRotation;
            DeckEditController.Instance.AddDeck(ID);
        }
        else
        {
            GestureUpHandler();
        }
        dragged = false;
        DeckEditController.Instance.Dragging = false;
        DeckEditController.Instance.Builder.OffIndicator();
        DeckEditController.Instance.Builder.SetEnabledSegmentButtons(true);
    }

    private void GestureUpBattleHandler()
    {
        // Stops both drop-hint effects, then dispatches on Holder.
        GetStopCanDropCardEffectTween();
        GetStopCanDropEffectTween();
        GestureUpBattleHandlers[Holder]();
    }

    private void GestureUpBattleBaseHandler()
    {
        // A pickable card tweens home and the text panel fades. A card that is not pickable was
        // never moved by drag, so nothing is needed.
        if (IsPickable())
        {
            GestureUpHandler();

            BattleController.Instance.FadeOutCardTextPanel();
        }
    }

    private void GestureUpBattleTableHandler()
    {
        // Table releases use the same path as Supply.
        GestureUpBattleSupplyHandler();
    }

    private void GestureUpBattleSupplyHandler()
    {
        if (IsPickable())
        {
            bool bDrop = false;
            // A drop happens only when the card is in the hand and IsCanDrop finds a target.
            // Otherwise the card returns home.
            if (holder == CardHolder.Hand && IsCanDrop(this.Holder))
            {
                bDrop = true;
            }
            if( !bDrop )
            {
                GestureUpHandler();
            }
            else
            {
                // Casts the ray again to find the target. Since IsCanDrop returned true for a hand
                // card, the result is not null. A supply target is sent as DIST_SUPPLY (2) and any
                // other target as DIST_TABLE (1).
                var card = GetCardCameraRaycast();
                DropCardAction(this.ID, HolderIndex, card.Holder == CardHolder.Supply ? DIST_SUPPLY : DIST_TABLE, card.HolderIndex);
            }
            BattleController.Instance.FadeOutCardTextPanel();
        }
    }

    private void GestureUpBattleHandHandler()
    {
        if (IsPickable())
        {
            bool bDrop = false;
            // Same as the Supply path. The card is sent to the card under it only when IsCanDrop
            // succeeds, otherwise it goes home.
            if( Holder == CardHolder.Hand && IsCanDrop(this.Holder))
            {
                bDrop = true;
            }
            if (!bDrop)
            {
                GestureUpHandler();
            }
            else
            {
                var card = GetCardCameraRaycast();
                DropCardAction(this.ID, HolderIndex, card.Holder == CardHolder.Supply ? DIST_SUPPLY : DIST_TABLE, card.HolderIndex);
            }
            BattleController.Instance.FadeOutCardTextPanel();
        }
    }

    private void GestureUpBattleDropHandler()
    {
        GestureUpBattleBaseHandler();
    }

    private void GestureUpBattleTrashHandler()
    {
        GestureUpBattleBaseHandler();
    }

    private void GestureUpBattleRejectHandler()
    {
        GestureUpBattleBaseHandler();
    }

    private void GestureUpBattleIgnoreHandler()
    {
        GestureUpBattleBaseHandler();
    }

    private void GestureUpBattleSelectHandler()
    {
    }

    /// <summary>
    /// Destination codes passed as dist_type to BattleController.DropCard.
    /// </summary>
    readonly int DIST_TABLE = 1;
    readonly int DIST_SUPPLY = 2;

    Vector3 dropPosition = Vector3.zero;
    Quaternion dropRotation = Quaternion.identity;

    /// <summary>
    /// 溜まるカードを生成する
    /// </summary>
    public void DropPile(Vector3 dropPileWorldPos)
    {
        TouchMode = CardTouchMode.Ignore;

        // Subtracting the parent's world position turns the pile point into an offset from the
        // parent, which GestureUpHandler then applies as localPosition. The card ends 0.8 below
        // and 0.8 behind the pile point, turned 180 degrees about y, and is in Ignore mode.
        this.dropPosition = dropPileWorldPos - this.transform.parent.position
            - (Vector3.up * 0.8f) - (Vector3.forward * 0.8f);
        this.dropRotation = Quaternion.AngleAxis(180f, Vector3.up);
        SetHomeLocation(this.dropPosition, this.dropRotation);

        GestureUpHandler();
    }

    /// <summary>
    /// カードドロップの成否処理
    /// </summary>
    public void BattleDropJudge(bool success, int dropCount = 0)
    {
        // On success the card gets a new stack slot and Feature mode. On failure it keeps its
        // previous home. In both cases it tweens home. With dropCount 1 the slot is (0.6, 0.1,
        // -0.05).
        if (success)
        {
            TouchMode = CardTouchMode.Feature;

            dropPosition = new Vector3(0.6f * dropCount, Thickness *(dropCount+1), -(Thickness * dropCount));
            dropRotation = Quaternion.AngleAxis(180f, Vector3.up);
            SetHomeLocation(this.dropPosition, this.dropRotation);
        }
        GestureUpHandler();
    }

    /// <summary>
    /// 行動カード獲得時処理
    /// </summary>
    public void BattleGotAction(bool success)
    {
        // Switches the card to Feature mode whatever success is.
        TouchMode = CardTouchMode.Feature;
    }

    /// <summary>
    /// アーティファクトカード獲得時処理
    /// </summary>
    public void BattleGotArtifact(bool success)
    {
        TouchMode = CardTouchMode.Feature;
    }

    public void GestureUpDontMoveHandler()
    {
        // Stops following and leaves the card where it is, without tweening home.
        moveTween.Kill();
        dragged = false;
    }

    public void GestureUpHandler()
    {
        // Kills the follow tween, then tweens position and rotation home over 0.2 seconds. In
        // Figure mode the visual child turns to -90 degrees about x first. On completion the
        // child's rotation is zeroed and the child is hidden if the mode is Figure. dragged clears
        // at once, not when the tween ends.
        moveTween.Kill();
        if (touchMode == CardTouchMode.Figure)
        {
            cardObject.transform.DOLocalRotate(-Vector3.right * 90f, 0.2f, RotateMode.FastBeyond360)
                .SetEase(Ease.OutQuad);
        }

        transform.DOLocalMove(beforePosition, 0.2f)
            .SetEase(Ease.OutQuad);

        transform.DOLocalRotate(beforeRotation.eulerAngles, 0.2f)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => 
            {
                cardObject.transform.DOLocalRotate(Vector3.zero, 0f);
                cardObject.SetActive(touchMode != CardTouchMode.Figure);
            });

        dragged = false;
    }

    public void SetBasePosition()
    {
        // Takes the current local transform as the home location. Call it once the card has
        // settled in its slot.
        this.beforePosition = transform.localPosition;
        this.beforeRotation = transform.localRotation;
    }

    public void SetHomeLocation(Vector3 pos, Quaternion rot)
    {
        this.beforePosition = pos;
        this.beforeRotation = rot;
    }

    public void OnGestureDrag(GestureInfo info)
    {
        if (holder == CardHolder.Hand) return;

        drag(info.ScreenPosition);
    }

    public void OnGestureFlick(GestureInfo info)
    {
    }

    public void Open()
    {
        // Tweens world rotation over 0.2 seconds. Close turns 180 degrees about z, so once
        // finished up.y is negative and IsReverse is true.
        transform.DORotate(new Vector3(0, 0, 0), 0.2f);
    }

    public void Close()
    {
        transform.DORotate(new Vector3(0, 0, 180), 0.2f);
    }
                
    public void onClick()
    {
        if (MainController.Instance.State == MainController.SceneState.Battle)
        {
            // Stops tweens without completing them, so the card stays where it is. The caption
            // goes to the text panel only for cards with power data.
            this.transform.DOKill(false);
            if (cardData != null)
            {
                if (cardData.PowerData != null)
                {
                    BattleController.Instance.UpdateCardTextUI(cardData.Caption, cardData.Name);
                }
            }
        }
    }

    public static string XToxPointStr(int p, int color)
    {
        // A negative value means a multiplier applied to the table's count of the given colour.
        // For example, p = -2 with 3 cards of that colour gives "6". Zero gives empty text, and so
        // does a negative value when no game is going.
        if (p < 0)//点数が負の場合（計算することを示す）
        {
            if (Unlight.Models.Game.Instance != null && Unlight.Models.Game.Instance.Going && Unlight.Models.Game.Instance.Table!=null)
            {
                return (-p * (Unlight.Models.Game.Instance.Table.CountColor(color))).ToString();//カードの色に応じて数値を変換して返す
            }
            else
            {
                return string.Empty;
            }
        }
        else if(p > 0)
        {
            return p.ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    public static bool CheckOnColor(int c, int cond)
    {
        // True when the table holds at least cond cards of colour c. Always false outside a
        // running game.
        if (Unlight.Models.Game.Instance != null && Unlight.Models.Game.Instance.Going && Unlight.Models.Game.Instance.Table != null)
        {
            return Unlight.Models.Game.Instance.Table.CountColor(c) >= cond;
        }
        return false;
    }

    string XToxPointStr(int p)
    {
        // Uses the card's own colour. Returns empty when there is no data or the id is 0.
        if ( cardData != null && cardData.Id != 0 )
        {
            return XToxPointStr(p, cardData.Color);
        }
        return string.Empty;
    }

    public void UpdateAppPoint()
    {
        SetAllPoint();
    }

    void SetAllPoint()
    {
        // Steps in order: clears tmpDropType, refreshes the BP and GP strings only when they
        // changed, redraws speed stars only when the card id changed, and redraws the holder
        // layout when holder or id changed.
        ClearTmpDropType();

        if ( cardData != null && cardData.Id != 0 )
        {
            string cgp = XToxPointStr(cardData.GP);
            if (cgp != beforeCurrentGP)
            {
                CurrentGPText.text = cgp;
                beforeCurrentGP = cgp;
            }

            string cbp = XToxPointStr(cardData.BP);
            if (cbp != beforeCurrentBP)
            {
                CurrentBPText.text = cbp;
                beforeCurrentBP = cbp;
            }

            if (beforeCardID != cardData.Id)
            {
                for (int i = 0; i < this.attackSpeed.Length; i++)
                {
                    // The first Speed stars get colour entry 1 and the rest entry 0, so
                    // attackSpeedColor needs at least two entries. With speed 2 and five stars the
                    // indices are 1,1,0,0,0.
                    this.attackSpeed[i].color = this.attackSpeedColor[ cardData.Speed > i ? 1 : 0 ];
                }
            }

            if (beforeHolder != Holder || beforeCardID != cardData.Id)
            {
                switch (Holder)
                {
                    // Price shows only when positive. The point text comes from ToString and is
                    // never empty, so SHP is always active here.
                    case CardHolder.Table:
         
                        PRCText.text = (cardData.Price > 0)?cardData.Price.ToString():string.Empty;
                        PRC.SetActive(PRCText.text != string.Empty);
                        SHPText.text = cardData.Point.ToString();
                        SHP.SetActive(SHPText.text != string.Empty);
                        PRC.transform.localScale = Vector3.one;
                        break;
                    case CardHolder.Supply:
                        // The price piece is shown even when its text is empty, and it is scaled
                        // by PRCScale. The point piece is left as it was.
                        PRCText.text = (cardData.Price > 0) ? cardData.Price.ToString() : string.Empty;
                        PRC.SetActive(true);
                        PRC.transform.localScale = PRCScale;
                        break;
                    case CardHolder.Hand:
                        // Printed price and points are hidden. The current BP and GP pieces appear
                        // only when they have text, which was refreshed above.
                        PRC.SetActive(false);
                        SHP.SetActive(false);
                        CurrentBP.SetActive(CurrentBPText.text != string.Empty);
                        CurrentGP.SetActive(CurrentGPText.text != string.Empty);
                        PRC.transform.localScale = Vector3.one;
                        break;
                    case CardHolder.Binder:
                        // Price is printed even when it is 0. Points are prepared but hidden.
                        PRCText.text = cardData.Price.ToString();
                        SHPText.text = cardData.Point > 0 ? cardData.Point.ToString() : string.Empty;
                        SHP.SetActive(false);
                        PRC.SetActive(true);
                        CurrentBP.SetActive(false);
                        CurrentGP.SetActive(false);
                        PRC.transform.localScale = Vector3.one;
                        break;
                    case CardHolder.CardInfo:
                        PRCText.text = cardData.Price.ToString();
                        SHPText.text = cardData.Point > 0 ? cardData.Point.ToString() : string.Empty;
                        // Hides the power caption as well as the current values.
                        PowerText.gameObject.SetActive(false);
                        PRC.SetActive(true);
                        PRC.transform.localScale = Vector3.one;
                        CurrentBP.SetActive(false);
                        CurrentGP.SetActive(false);
                        break;
                    case CardHolder.Select:
                        PRCText.text = cardData.Price.ToString();
                        PRC.transform.localScale = Vector3.one;
                        PRC.SetActive(PRCText.text != string.Empty);

                        // Monsters never show a price in the Select layout, whatever the text.
                        if (IsMonster)
                        {
                            PRC.SetActive(false);
                        }

                        SHPText.text = cardData.Point > 0 ? cardData.Point.ToString() : string.Empty;
                        SHP.SetActive(SHPText.text != string.Empty);
                        break;
                    case CardHolder.DarkRoom:
                        PRCText.text = cardData.Price.ToString();
                        SHP.SetActive(false);
                        break;
                    // Drop, Trash, Bury and Ignore land here. Stack shares Table's case.
                    default:
                        PRC.SetActive(false);
                        CurrentBP.SetActive(false);
                        CurrentGP.SetActive(false);
                        break;
                }
                // Updated only inside this block, so a later call with the same holder and id
                // skips the layout.
                beforeHolder = Holder;
            }

            beforeCardID = cardData.Id;
        }
    }

    void ChangeBGMeshUV(Unlight.Models.Card card)
    {
        // Picks one of four regions of the background texture. The checks run in order, so rare
        // wins over Tmp, and the artifact region applies only when neither is set. Writing through
        // MeshFilter.mesh gives this card its own mesh copy, so other users of the asset keep
        // their UVs.
        Vector2[] a = new Vector2[4];
        if (card.IsRare)
        {
            a[0] = new Vector2(0.71f, 0.5f);
            a[1] = new Vector2(0.355f, 0);
            a[2] = new Vector2(0.355f, 0.5f);
            a[3] = new Vector2(0.71f, 0);
        }
        else if (card.Tmp)
        {
            a[0] = new Vector2(0.355f, 1);
            a[1] = new Vector2(0, 0.5f);
            a[2] = new Vector2(0, 1);
            a[3] = new Vector2(0.355f, 0.5f);
        }
        else
        {
            if(card.Kind == (int)Unlight.Models.Kind.ARTIFACT)
            {
                a[0] = new Vector2(0.71f, 1f);
                a[1] = new Vector2(0.355f, 0.5f);
                a[2] = new Vector2(0.355f, 1f);
                a[3] = new Vector2(0.71f, 0.5f);
            }
            else
            {
                a[0] = new Vector2(0.355f, 0.5f);
                a[1] = new Vector2(0, 0);
                a[2] = new Vector2(0, 0.5f);
                a[3] = new Vector2(0.355f, 0);
            }
        }
        BGMesh.mesh.uv = a;
    }

    public void ResetCardPrice()
    {
        // Makes LeftPrice equal to the printed price, which shows PRCText and hides the left-price
        // text.
        LeftPrice = cardData.Price;
    }

    public void SetCard(int id)
    {
        // Returns early for the current id. When the lookup yields null, ID is already updated but
        // the visuals keep the previous card. A repeat call with that id then does nothing.
        if(ID != id)
        {
            ID = id;
            cardData = Unlight.Models.Card.ID(id);

            if (cardData == null)
            {
                return;
            }

            ChangeBGMeshUV(cardData);

            ChangeImage(cardData.CardImage);

            // Artifacts use their own image size and anchor. All other kinds share the action
            // layout.
            RectTransform rt = CardImage.rectTransform;

            if (cardData.Kind == (int)Unlight.Models.Kind.ARTIFACT)
            {
                rt.sizeDelta = ArtifactCardSize;
                rt.anchoredPosition = ArtifactCardPos;

            }
            else
            {
                rt.sizeDelta = ActionCardSize;
                rt.anchoredPosition = ActionCardPos;
            }

            PowerText.text = cardData.Caption;
            NameText.text = cardData.Name;
            

            CharaText.text = cardData.CharacterName;

            max = cardData.Max;

            // Runs before the colour setup, so the holder layout matches the new card. ColorSet is
            // indexed by the card's colour value, which must be in range.
            SetAllPoint();

            // カードフレームの色設定
            this.CardFrame.color = ULConstant.Instance.ColorSet[cardData.Color];

            // カラースターの色設定
            this.ColorStar.color = ULConstant.Instance.ColorSet[cardData.Color];

            // GPの色設定
            this.ColorGP.color = ULConstant.Instance.ColorSet[cardData.Color];

            // BPの色設定
            this.ColorBP.color = ULConstant.Instance.ColorSet[cardData.Color];

            // Reuses pooled dice images and clones the template only when the pool is short. They
            // are stacked downward from the template by ColorDiceSpace. With three dice and a
            // space of 10 the y offsets are 0, -10 and -20. Surplus images are hidden.
            if (cardData.ColorCondition > 0)
            {
                // インスタンスを生成
                for (int i = 0; i < cardData.ColorCondition; i++)
                {
                    if(i >= colorDiceList.Count)
                    {
                        colorDiceList.Add(Instantiate(ColorDice));
                    }
                    colorDiceList[i].gameObject.SetActive(true);
                    // SetParent keeps the world transform, and the local scale, position and
                    // rotation below then overwrite it to match the template.
                    colorDiceList[i].transform.SetParent(ColorDice.transform.parent, true);
                    colorDiceList[i].transform.localScale = ColorDice.transform.localScale;
                    colorDiceList[i].transform.localPosition = new Vector3(colorDicePosition.x, colorDicePosition.y - (i * ColorDiceSpace), colorDicePosition.z);
                    colorDiceList[i].transform.localRotation = ColorDice.transform.localRotation;
                    colorDiceList[i].color = ULConstant.Instance.ColorSet[cardData.Color];
                }

                for (int i = cardData.ColorCondition; i < colorDiceList.Count; i++)
                {
                    colorDiceList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < colorDiceList.Count; i++)
                {
                    colorDiceList[i].gameObject.SetActive(false);
                }
            }

            if (cardData.Rarity > 0)
            {
                // GetXSet supplies one x offset per star, added to the template's x. Stars beyond
                // Rarity are hidden, and the pool grows like the dice pool.
                List<float> pList = AlignCenter.GetXSet(RarityStarSpace, cardData.Rarity);

                // インスタンスを生成
                for (int i = 0; i < cardData.Rarity; i++)
                {
                    if (i >= rarityStarList.Count)
                    {
                        rarityStarList.Add(Instantiate(RarityStar));
                    }
                    rarityStarList[i].gameObject.SetActive(true);
                    rarityStarList[i].transform.SetParent(RarityStar.transform.parent, true);
                    rarityStarList[i].transform.localScale = RarityStar.transform.localScale;
                    rarityStarList[i].transform.localPosition = new Vector3(rarityStarPosition.x + pList[i], rarityStarPosition.y, rarityStarPosition.z);
                    rarityStarList[i].transform.localRotation = RarityStar.transform.localRotation;
                }

                for (int i = cardData.Rarity; i < rarityStarList.Count; i++)
                {
                    rarityStarList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < rarityStarList.Count; i++)
                {
                    rarityStarList[i].gameObject.SetActive(false);
                }
            }

            // Runs last so the LeftPrice setter sees the newly loaded card data.
            ResetCardPrice();
        }
    }

    void ChangeImage(string name)
    {
        CardImage.sprite = SpriteManager.Instance.GetSprite(name);
    }
    
    /// <summary>
    /// Seconds a held card must keep its follow tween running before a preview opens.
    /// </summary>
    readonly float OverFeatureTime = 1.7f;

    /// <summary>
    /// Last world position recorded in deck edit. Moving more than stayRange from it restarts the
    /// hold timer.
    /// </summary>
    Vector3 stayPositin = new Vector3(0,0,0);

    float stayRange = 30.0f;

    void drag(Vector3 mousePos)
    {
        // Battle branch: works only while pickable. It computes a screen target, orients the card
        // and starts the follow tween on the first call. DeckEdit branch: maps the pointer through
        // the UI camera on every call.
        switch (MainController.Instance.State)
        {
            case MainController.SceneState.Battle:
                {
                    if (IsPickable())
                    {
                        Vector3 screanPoint = mousePos;
                        // Pickup cards follow the pointer at depth 20 with a 30-pixel lift. Below
                        // the DropBorder line they hold at their own screen point, raised 100
                        // pixels at depth 10. On a 1080-pixel-high screen, a pointer at y 150 is
                        // under the 216-pixel line and holds.
                        if (touchMode == CardTouchMode.Pickup)
                        {
                            float y = screanPoint.y;

                            if (y <= Screen.height * DropBorder)
                            {
                                screanPoint = Camera.main.WorldToScreenPoint(transform.position);
                                screanPoint.z = 10.0f;
                                screanPoint.y += selectedPositionY[MainController.Instance.State];
                            }
                            else
                            {
                                screanPoint.z = 20.0f;
                                screanPoint.y += selectedPositionY[MainController.Instance.State] * 0.3f;
                            }
                        }
                        else if (touchMode == CardTouchMode.ListUp)
                        {
                            // Opens a list of the buried or used cards for Bury or Trash holders.
                            // The break then leaves the outer switch, so a ListUp card never
                            // moves.
                            switch (holder)
                            {
                                case CardHolder.Bury:
                                    BattleController.Instance.BeginBattleCardListView(Unlight.Models.Game.Instance.Table.BuryCardList.Select(c => c.Id).ToArray(), ConstPhrase.BurryCardWatchTitle, ConstPhrase.BurryCardWatchCaption);
                                    break;
                                case CardHolder.Trash:
                                    BattleController.Instance.BeginBattleCardListView(Unlight.Models.Game.Instance.PlayerEntrant().TrashList.Select(c => c.Id).ToArray(), ConstPhrase.UsedCardWatchTitle, ConstPhrase.UsedCardWatchCaption);
                                    break;
                            }
                            break;
                        }
                        else if (touchMode != CardTouchMode.Ignore)
                        {
                            // Other modes lift the card 30 pixels above its own screen point, at
                            // depth 5 for LargeFeature and 10 otherwise, and show the visual child
                            // flat.
                            screanPoint = Camera.main.WorldToScreenPoint(transform.position);
                            if (touchMode == CardTouchMode.LargeFeature)
                            {
                                screanPoint.z = 5.0f;
                            }
                            else
                            {
                                screanPoint.z = 10.0f;
                            }
                            screanPoint.y += selectedPositionY[MainController.Instance.State]*0.3f;
                            cardObject.transform.localEulerAngles = Vector3.zero;
                            cardObject.SetActive(true);
                        }

                        // The target is always computed on the first call. After that, only Pickup
                        // cards keep tracking, and only while the game is not untouchable, so the
                        // other modes hold the first target.
                        if (!dragged || (touchMode == CardTouchMode.Pickup && !Unlight.Models.Game.Instance.IsUntouchable()))
                        {
                            screenToWorldPointPosition = Camera.main.ScreenToWorldPoint(screanPoint);
                        }
                        // Reorients the card from the camera's axes on every battle drag call.
                        transform.up = -Camera.main.transform.forward;
                        transform.forward = -Camera.main.transform.up;

                        switch (Holder)
                        {
                            case CardHolder.Table:
                                break;
                            case CardHolder.Supply:
                                break;
                            case CardHolder.Hand:
                                // Only hand cards react. The drop hint starts when a target lies
                                // under the card and stops when it leaves. The IsPlaying check
                                // avoids restarting it on every frame.
                                if (IsCanDrop(Holder))
                                {
                                    if (!IsPlayingCanDropEffect())
                                    {
                                        GetPlayCanDropEffectTween();
                                    }
                                }
                                else if (IsPlayingCanDropEffect())
                                {
                                    GetStopCanDropEffectTween();
                                }
                                break;
                            case CardHolder.Drop:
                                break;
                            case CardHolder.Trash:
                                break;
                            case CardHolder.Bury:
                                break;
                            case CardHolder.Select:
                                break;
                        }

                        if (!dragged)
                        {
                            // On the first call: existing tweens are killed, the card is marked
                            // dragged, the text panel fades in and the hold timer resets. A follow
                            // tween then starts; each update it retargets to
                            // screenToWorldPointPosition and adds to the hold timer. Hand cards
                            // also get the CanDropCard effect.
                            transform.DOKill(false);
                            cardObject.transform.DOKill(false);
                            dragged = true;
                            BattleController.Instance.FadeInCardTextPanel();
                            ResetFeatureTime();
                            moveTween = transform.DOMove(screenToWorldPointPosition, MoveFollowSpeed)
                                .SetEase(Ease.OutQuad);
                            moveTween.OnUpdate(() =>
                            {
                                moveTween.ChangeEndValue(screenToWorldPointPosition, true);

                                UpdateFeatureTime();
                            }
                            );

                            if (Holder == CardHolder.Hand)
                            {
                                GetPlayCanDropCardEffectTween();
                            }
                        }
                    }
                    break;
                }
            case MainController.SceneState.DeckEdit:
                {
                    Vector3 screanPoint = mousePos;
                    // Depth 900 is passed to the UI camera's ScreenToWorldPoint.
                    screanPoint.z = 900.0f;
                    screenToWorldPointPosition = DeckEditController.Instance.UICamera.ScreenToWorldPoint(screanPoint);

                    if (!dragged)
                    {
                        dragged = true;
                        DeckEditController.Instance.Dragging = true;
                        // Clickable cards only set the drag flags. Other cards follow at a fixed
                        // 0.2-second tween and are given the DeckEdit rotation.
                        if (touchMode != CardTouchMode.Clickable)
                        {
                            moveTween = transform.DOMove(screenToWorldPointPosition, 0.2f)
                                .SetEase(Ease.OutQuad);
                            moveTween.OnUpdate(() =>
                            {
                                moveTween.ChangeEndValue(screenToWorldPointPosition, true);

                                UpdateFeatureTimeDeckEdit();
                            }
                            );
                            transform.rotation =  selectedRotation[MainController.Instance.State];
                        }
                    }
                    break;
                }
        }
    }

    void HandFeature()
    {
        {
            // Picks the card up without a pointer. It shows the caption, snaps home, lifts 100
            // pixels at depth 10 and starts the same kind of follow tween as drag. dragged is set
            // so later drag calls do not start a second tween.
            if (cardData != null)
            {
                if (cardData.PowerData != null)
                {
                    BattleController.Instance.UpdateCardTextUI(cardData.Caption, cardData.Name);
                }
            }

            this.transform.localPosition = beforePosition;
            this.transform.localRotation = beforeRotation;

            Vector3 screanPoint = Camera.main.WorldToScreenPoint(transform.position);
            screanPoint.z = 10.0f;
            screanPoint.y += selectedPositionY[MainController.Instance.State];
            transform.up = -Camera.main.transform.forward;
            transform.forward = -Camera.main.transform.up;
            transform.DOKill(false);
            cardObject.transform.DOKill(false);
            dragged = true;
            BattleController.Instance.FadeInCardTextPanel();
            screenToWorldPointPosition = Camera.main.ScreenToWorldPoint(screanPoint);

            GetPlayCanDropCardEffectTween();
            moveTween = transform.DOMove(screenToWorldPointPosition, 0.1f)
                .SetEase(Ease.OutQuad);
            moveTween.OnUpdate(() =>
            {
                moveTween.ChangeEndValue(screenToWorldPointPosition, true);

                UpdateFeatureTime();
            }
            );
        }
    }

    /// <summary>
    /// Seconds accumulated by the follow tween's updates since the last reset.
    /// </summary>
    float featureTime;

    void ResetFeatureTime()
    {
        featureTime = 0f;
    }

    void UpdateFeatureTime()
    {
        // Only SpecialFeature and Figure cards open a preview. The piled cards are fetched by
        // HolderIndex, with the boolean true when the card is on the table.
        featureTime += Time.deltaTime;
        if(touchMode == CardTouchMode.SpecialFeature || touchMode == CardTouchMode.Figure)
        {
            if (IsOverFeature())
            {
                bool t = holder == CardHolder.Table;
                int i = HolderIndex;
                int[] pc = Unlight.Models.Game.Instance.PlayerEntrant().GetPiledCards(i, t);
                BattleController.Instance.BeginFeaturedCardView(this, pc);
                        return;
            }
        }
    }

    void UpdateFeatureTimeDeckEdit()
    {
        // The timer runs only while the pointer is left of DropDeckX; over the deck area it stays
        // at zero. A move of more than stayRange world units also restarts it.
        if (Input.mousePosition.x > DeckEditController.DropDeckX)
        {
            featureTime = 0f;
        }
        else
        {
            featureTime += Time.deltaTime;
        }
        if (Vector3.Distance(stayPositin, this.transform.position) > stayRange)
        {
            stayPositin = this.transform.position;
            ResetFeatureTime();
            return;
        }

        // Once the threshold passes, the timer resets and the tween is killed so the card stops in
        // place, then the card info for ID opens.
        if (IsOverFeature())
        {
            ResetFeatureTime();
            moveTween.Kill(false);
            DeckEditController.Instance.ShowCardInfo(ID);
        }
    }

    bool IsOverFeature()
    {
        return featureTime > OverFeatureTime;
    }

    bool IsCanDrop( CardHolder cardHlder )
    {
        bool bCanDrop = false;
        // Decided by the card's current Holder. Table and Supply cards qualify when their screen y
        // is in the lower half, for example y 500 on a 1080-pixel-high screen. Hand cards need a
        // valid target under them. Every other holder returns false.
        switch (Holder)
        {
            case CardHolder.Table:
                bCanDrop = Camera.main.WorldToScreenPoint(this.transform.position).y <= (Screen.height / 2.0f);
                break;
            case CardHolder.Supply:
                bCanDrop = Camera.main.WorldToScreenPoint(this.transform.position).y <= (Screen.height / 2.0f);
                break;
            case CardHolder.Hand:
                bCanDrop = GetCardCameraRaycast() != null;
                break;
            case CardHolder.Drop:
                break;
            case CardHolder.Trash:
                break;
            case CardHolder.Bury:

                break;
            case CardHolder.Select:
                break;
        }
        return bCanDrop;
    }

    Card GetCardCameraRaycast()
    {
        // カメラからRayを飛ばして判定
        Card dcard = null;
        Camera camera = Camera.main;
        // The ray goes from the camera through the card's own screen point. RaycastAll returns
        // hits in no guaranteed order, so the first qualifying hit in the array wins, not the
        // nearest.
        Vector3 pos = camera.WorldToScreenPoint(this.transform.position);

        pos.z = 1.0f;
        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit[] hits = Physics.RaycastAll(ray);

        for (int i = 0; i < hits.Length && dcard == null; i++)
        {
            // A hit counts through a Card, or through a Figure's attached card. It must be on
            // Table or Supply, so a hand card hitting itself is rejected. Monsters need this card
            // to be an attack card, and other targets need it to be a purchase card.
            dcard = hits[i].collider.gameObject.GetComponent<Card>();
            if (dcard == null)
            {
                var fig = hits[i].collider.gameObject.GetComponent<Figure>();
                if (fig != null)
                {
                    dcard = fig.AttachedCard;
                }
            }
            if (dcard != null)
            {
                if (dcard.Holder == CardHolder.Table || dcard.Holder == CardHolder.Supply)
                {
                    if ((dcard.IsMonster && IsAttackCard) || (!dcard.IsMonster && IsPurchaseCard))
                    {
                        break;
                    }
                }

                dcard = null;
            }
        }

        return dcard;
    }

    void Discard()
    {
    }

    public void SetBaseScale()
    {
        // Records the scale ResetScale restores. It stays Vector3.one until Awake runs.
        baseScale = transform.localScale;
    }

    Vector3 baseScale = Vector3.one;

    public void ResetScale()
    {
        transform.localScale = baseScale;
    }

    /// <summary>
    /// Visual child. It is hidden in Figure mode after a return home and by the destroy sequence,
    /// and shown again by drag and ResetEffect.
    /// </summary>
    [SerializeField]
    public GameObject cardObject;

    [SerializeField]
    private GameObject glowQuad;

    [SerializeField]
    private BattleEffectPlayer effectPlayer;

    /// <summary>
    /// These wrappers return tweens from the effect player. The second argument is passed on
    /// unchanged.
    /// </summary>
    public DG.Tweening.Tween GetPlayDefeatMonsterEffectTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.DefeatMonster, true);
    }

    public DG.Tweening.Tween GetPlayGetCardEffectTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.GetCard, false);
    }

    public DG.Tweening.Tween GetPlayCanDropCardEffectTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.CanDropCard, false);
    }

    public DG.Tweening.Tween GetStopCanDropCardEffectTween()
    {
        return effectPlayer.GetStopTween(BattleEffectManager.EffectType.CanDropCard);
    }

    public DG.Tweening.Tween GetPlayCanDropEffectTween()
    {
        return effectPlayer.GetPlayTween(BattleEffectManager.EffectType.CanDrop, false);
    }

    public DG.Tweening.Tween GetStopCanDropEffectTween()
    {
        return effectPlayer.GetStopTween(BattleEffectManager.EffectType.CanDrop);
    }

    public bool IsPlayingCanDropEffect()
    {
        return effectPlayer.IsPlaying(BattleEffectManager.EffectType.CanDrop);
    }

    public void ResetEffect()
    {
        // Shows the visual child again, for example after the destroy sequence hid it.
        cardObject.SetActive(true);
        effectPlayer.RestitutionEffect();
    }

    public void DropCardAction(int card_id, int card_index, int dist_type, int dist_index)
    {
        // Queues a call that turns off all gestures, then sends the drop to BattleController. Both
        // use the same controller, queue first.
        BattleController.Instance.AddFunc(() => { InputGestureManager.Instance.AllOff("DropCardAction"); });
        BattleController.Instance.DropCard(card_id, card_index, dist_type, dist_index);
    }

    public Tween GetDestroyTweem()
    {
        // Disables touch, then builds a sequence: defeat effect, 0.2 seconds, sound, hide the
        // visual child, 2 seconds, return the card to the pool. That is 2.2 seconds after the
        // effect ends.
        TouchMode = CardTouchMode.Ignore;// 禁止

        var seq = DOTween.Sequence();
        seq.Append(GetPlayDefeatMonsterEffectTween());
        seq.AppendInterval(.2f);
        seq.AppendCallback(() => Sound.PlaySe(Sound.SE.CardSteal2) );
        seq.AppendCallback(() => cardObject.SetActive(false));
        seq.AppendInterval(2.0f);
        seq.AppendCallback(() => CardPoolManager.Instance.RestitutionCard(this));

        return seq;
    }

    public override string ToString()
    {
        // Produces "id:name:holder:index:". It needs cardData to be loaded.
        string r = string.Empty;

        r += cardData.Id + ":";
        r += cardData.Name + ":";
        r += Holder + ":";
        r += HolderIndex + ":";
        
        return r;
    }

    /// <summary>
    /// OKを確認しないでカードをつまむ
    /// </summary>
    public void TmpPickUpOn()
    {
        // Goes through HandFeature, so hand cards can be lifted without a gesture.
        HandFeature();
    }

    /// <summary>
    /// Set by TmpPickUpDrag and read and cleared by TmpPickUpOut.
    /// </summary>
    public bool bTmpPickUp = false;

    /// <summary>
    /// つまんで移動
    /// </summary>
    public void TmpPickUpDrag( Vector3 screanPoint )
    {
        // Calls drag directly, so hand cards skip the hand check in OnGestureDrag.
        bTmpPickUp = true;
        drag( screanPoint );
    }

    /// <summary>
    /// つまむのをやめた
    /// </summary>
    public void TmpPickUpOut()
    {
        // Does nothing unless a TmpPickUpDrag happened. Otherwise it stops the hints, sends the
        // card home if it is pickable, and lifts it again through HandFeature.
        if( bTmpPickUp )
        {
            GetStopCanDropCardEffectTween();
            GetStopCanDropEffectTween();
            GestureUpBattleBaseHandler();
            HandFeature();
            bTmpPickUp = false;
        }
    }

    public void TmpPickUpOff(bool bDrop = false)
    {
        // With bDrop the release goes through the holder dispatch and may drop the card. Otherwise
        // the card only goes home.
        BattleController.Instance.FadeOutCardTextPanel();
        GetStopCanDropCardEffectTween();
        GetStopCanDropEffectTween();
        if (bDrop)
        {
            GestureUpBattleHandler();
        }
        else
        {
            GestureUpBattleBaseHandler();
        }
    }

    UnityEngine.GameObject IInputGesture.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }


    public void ChangeLayerCard()
    {
        // NameToLayer returns -1 for a layer name that is not defined in the project.
        gameObject.SetLayer(LayerMask.NameToLayer("Card"), true);
    }

    public void ChangeLayerUI()
    {
        gameObject.SetLayer(LayerMask.NameToLayer("UI"), true);
    }

    public void ChangeLayerDice()
    {
        gameObject.SetLayer(LayerMask.NameToLayer("Dice"), true);
    }

    public void SetShowParam(CardParamShow.Kind k = CardParamShow.Kind.Non)
    {
        cardParamShow.Set(k);
    }

    public void SetShowParamArtifact()
    {
        cardParamShow.SetArtifact();
    }

    public void SetShowParamMonster()
    {
        cardParamShow.SetMonster();
    }

    public void SetShowParamSupply()
    {
        cardParamShow.SetSupply();
    }

    public void SetShowParamHand()
    {
        // Derives the flags from the current texts, as SetTmpPoint does.
        bool cgp = CurrentGPText.text != string.Empty;
        bool cbp = CurrentBPText.text != string.Empty;
        cardParamShow.SetCHand(cgp, cbp);
    }

    public void SetShowParamGet()
    {
        cardParamShow.SetGetCard();
    }

    public void SetShowParamSelect()
    {
        cardParamShow.SetSelect();
    }

    public void SetShowParamCheck()
    {
        cardParamShow.SetCheck();
    }

    public void SetShowParamNon()
    {
        cardParamShow.SetNon();
    }

}
