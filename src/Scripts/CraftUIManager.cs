/*
 * Animates the deck editor between edit mode and craft mode and runs the surplus decomposition
 * panel. Start records the resting positions that the mode switches and the panel hide return to,
 * so it has to run before them. Each transition is built as a DOTween sequence and passed to
 * DeckEditController.JoinTween, and the mode button stays disabled until that sequence's last
 * callback. Decomposition goes from ClickSurplusDecompoButton, which locks the UI, through
 * ShowSurplusDecompositionPanel to HideSurplusDecompositionPanel, which unlocks it.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CraftUIManager : MonoBehaviour
{
    [SerializeField]
    private GameObject builderBg;
    private Vector3 builderBgBasePosition;
    [SerializeField]
    private RectTransform builderBgImageRect;
    [SerializeField]
    private Card[] cardsOnEditMode;
    [SerializeField]
    private Card[] cardsOnCraftMode;
    [SerializeField]
    private Card[] cardsOnCraftModeOnly;

    [SerializeField]
    private Button modeChangeButton;
    [SerializeField]
    private Image craftButtonImage;
    [SerializeField]
    private Image editButtonImage;

    [SerializeField]
    private RectTransform nextButtonImageRect;
    private Vector3 nextButtonBasePosition;
    private float nextButtonExtendPositionX;
    [SerializeField]
    private RectTransform prevButtonImageRect;

    [SerializeField]
    private Button surplusDecompoButton;
    [SerializeField]
    private SurplusDecompositionPanel surplusDecompoPanel;
    [SerializeField]
    private RectTransform surplusDecompoPanelRect;
    private float surplusDecompoPanelBasePositionY;
    [SerializeField]
    private Toggle goldCardLockButton;
    [SerializeField]
    private CanvasGroup surplusUIGroup;
    [SerializeField]
    private Text goldCardContainText;
    [SerializeField]
    private Image dontTouch;

    // スクリプトで表示を調整をするときに使わないといけない
    private readonly int BaseScreenWidth = 1280;
    private readonly int BaseScreenHeight = 720;

    void Start ()
    {
        initBasePosition();
    }

    private void initBasePosition()
    {
        builderBgBasePosition = builderBgImageRect.localPosition;
        nextButtonBasePosition = nextButtonImageRect.localPosition;
        // Mirrors the previous button's x about the parent's origin; for example, a previous
        // button at -500 gives 500.
        nextButtonExtendPositionX = -prevButtonImageRect.localPosition.x;
        surplusDecompoPanelBasePositionY = surplusDecompoPanelRect.localPosition.y;
    }

    /// <summary>
    /// Fades the edit cards out while the background slides right and the next button moves to its
    /// extended position over 0.5 seconds. It then activates the craft-only cards, reloads the
    /// binder, fades in the surplus UI and finally fades the craft cards back in. The background
    /// offset is sizeDelta.x scaled by Screen.width over 1280 and by 1.3: a width of 400 on a 1920
    /// screen moves it 400 * 1920 * 1.3 / 1280 = 780 units.
    /// </summary>
    public void ToCraftMode()
    {
        // Kept disabled until the final callback so the button cannot start a second switch
        // mid-transition.
        this.modeChangeButton.interactable = false;

        var seq = DOTween.Sequence();

        // モード切替ボタンの画像を切り替え
        seq.PrependCallback(() =>
        {
            this.editButtonImage.gameObject.SetActive(true);
            this.modeChangeButton.image = this.editButtonImage;
            this.craftButtonImage.gameObject.SetActive(false);
            this.surplusUIGroup.gameObject.SetActive(true);
        });

        // 既存のカードをフェードアウト
        foreach(var card in this.cardsOnEditMode) 
        {
            seq.Join(card.CardFader.DoFade(0, 0.5f));
        }

        // 背景を移動
        seq.Join(
            this.builderBgImageRect.DOLocalMoveX(
                builderBgBasePosition.x + builderBgImageRect.sizeDelta.x * Screen.width * 1.3f / BaseScreenWidth,
                0.5f
            ).SetEase(Ease.InExpo)
        );

        // 既存のクラフトボタン移動
        seq.Join(
            this.nextButtonImageRect.DOLocalMoveX(
                this.nextButtonExtendPositionX,
                0.5f
            ).SetEase(Ease.InExpo)
        );

        // クラフトモード専用のカードを順番に表示する
        foreach(var card in this.cardsOnCraftModeOnly)
        {
            seq.AppendInterval(0.01f);
            seq.AppendCallback(() => {
                card.gameObject.SetActive(true);
                // Alpha 0 keeps each newly activated card invisible until the final fade; each
                // callback captures its own card because foreach declares a fresh variable per
                // iteration.
                card.CardFader.SetAlpha(0);
            });
        }

        // クラフトモードで使うカードを表示
        seq.AppendInterval(0.01f);
        
        seq.AppendCallback(() => {
            DeckEditController.Instance.ReloadBinder();
        });
        
        seq.AppendInterval(0.5f);
        seq.Append(this.surplusUIGroup.DOFade(1, 0.5f));

        // クラフトモードのカードを、表示されているものだけ同時に半透明からもとに戻す
        var s = DOTween.Sequence();

        // This filter runs when ToCraftMode is called, before any queued callback, so it picks the
        // cards that are active at that moment.
        foreach(var card in this.cardsOnCraftMode.Where(c => c.gameObject.activeInHierarchy))
        {
            s.Join(card.CardFader.DoFade(1, 0.5f));
        }

        // Appending the nested sequence makes all these fades start together after the surplus
        // fade.
        seq.Append(s);

        seq.AppendCallback(() => {
            this.modeChangeButton.interactable = true;
            this.surplusUIGroup.interactable = true;
        });

        DeckEditController.Instance.JoinTween(seq);
    }
    /// <summary>
    /// Reverses ToCraftMode: fades out the craft cards and surplus UI, hides the craft-only cards,
    /// reloads the binder, returns the background and next button to their recorded positions, then
    /// fades the edit cards back in and hides the surplus group.
    /// </summary>
    public void ToEditMode()
    {
        this.modeChangeButton.interactable = false;

        var seq = DOTween.Sequence();

        // モード切替ボタンの画像を切り替え
        seq.PrependCallback(() =>
        {
            this.craftButtonImage.gameObject.SetActive(true);
            this.modeChangeButton.image = this.craftButtonImage;
            this.editButtonImage.gameObject.SetActive(false);
            this.surplusUIGroup.interactable = false;
        });

        // 既存のカードをフェードアウト
        foreach(var card in this.cardsOnCraftMode) 
        {
            seq.Join(card.CardFader.DoFade(0, 0.5f));
        }

        seq.Join(surplusUIGroup.DOFade(0f, 0.5f));

        // クラフトモード専用のカードを非表示
        foreach(var card in this.cardsOnCraftModeOnly)
        {
            seq.AppendCallback(() => {
                card.gameObject.SetActive(false);
            });
        }
        seq.AppendCallback(() => {
            DeckEditController.Instance.ReloadBinder();
        });
        seq.AppendInterval(0.5f);

        // Join places these moves at the start of the preceding 0.5 second interval, so they run
        // during it, not after it.
        seq.Join(
            this.builderBgImageRect.DOLocalMoveX(
                builderBgBasePosition.x,
                0.5f
            ).SetEase(Ease.InExpo)
        );

        // 既存のクラフトボタン移動
        seq.Join(
            this.nextButtonImageRect.DOLocalMoveX(
                this.nextButtonBasePosition.x,
                0.5f
            ).SetEase(Ease.InExpo)
        );

        // エディットモードのカードを同時に半透明からもとに戻す
        var s = DOTween.Sequence();

        foreach(var card in this.cardsOnEditMode)
        {
            s.Join(card.CardFader.DoFade(1, 0.5f));
        }

        seq.Append(s);

        // コントロールを有効化
        seq.AppendCallback(() => {
            this.modeChangeButton.interactable = true;
            this.surplusUIGroup.gameObject.SetActive(false);
        });

        DeckEditController.Instance.JoinTween(seq);
    }

    /// <summary>
    /// Locks the decomposition button, the gold lock toggle and all input before asking
    /// DeckEditController to decompose, passing whether gold cards are locked.
    /// </summary>
    public void ClickSurplusDecompoButton()
    {
        this.surplusDecompoButton.interactable = false;
        this.goldCardLockButton.enabled = false;

        activateDontTouch(true);
        
        DeckEditController.Instance.SurplusDecomposition(this.goldCardLockButton.isOn);
    }

    public void ShowSurplusDecompositionPanel(int chaosiumWhite, int chaosiumGreen, int chaosiumBlue, int chaosiumRed, int chaosiumYelllow)
    {
        // The gold card note shows only when the lock toggle is on.
        this.goldCardContainText.gameObject.SetActive(this.goldCardLockButton.isOn);
        surplusDecompoPanel.ChaosiumWhite = chaosiumWhite;
        surplusDecompoPanel.ChaosiumGreen = chaosiumGreen;
        surplusDecompoPanel.ChaosiumBlue = chaosiumBlue;        
        surplusDecompoPanel.ChaosiumRed = chaosiumRed;        
        surplusDecompoPanel.ChaosiumYellow = chaosiumYelllow;

        var seq = DOTween.Sequence();

        seq.Join(
            this.surplusDecompoPanelRect.DOLocalMoveY(
                0,
                0.5f
            ).SetEase(Ease.OutExpo)
        );

        DeckEditController.Instance.JoinTween(seq);
    }

    /// <summary>
    /// Returns the sequence without running it, so the caller has to pass it to JoinTween; its
    /// closing callback releases every lock set by ClickSurplusDecompoButton and re-enables the
    /// panel's buttons.
    /// </summary>
    public Sequence HideSurplusDecompositionPanel()
    {
        var seq = DOTween.Sequence();
        seq.Join(
            this.surplusDecompoPanelRect.DOLocalMoveY(
                surplusDecompoPanelBasePositionY,
                0.5f
            ).SetEase(Ease.InExpo)
        );
        seq.AppendCallback(() => {
            activateDontTouch(false);
            this.surplusDecompoButton.interactable = true;
            this.goldCardLockButton.enabled = true;
            surplusDecompoPanel.SetButtonInteractable(true);
        });

        return seq;
    }
    
    public void CancelSurplusDecomposition()
    {
        DeckEditController.Instance.JoinTween(HideSurplusDecompositionPanel());
    }

    /// <summary>
    /// True shows the blocking image and switches all gestures off; false hides it and switches
    /// them back on.
    /// </summary>
    private void activateDontTouch(bool a)
    {
        this.dontTouch.gameObject.SetActive(a);
        
        if(a)
        {
            InputGestureManager.Instance.AllOff();
        }
        else
        {
            InputGestureManager.Instance.AllOn();
        }
    }
}
