/*
 * Runs the darkroom shop and pack-opening screen. WaitIAP polls ULIAP until the store has loaded,
 * picks pack and panel sprites for the player's language, and fills the RealMoneyItems for the
 * selected tab (currentRev); ChangeRev swaps tabs with a short slide. OnPackOpenButton starts the
 * OpenPack coroutine, which works through the cards five at a time using CardProvider. It waits on
 * the playingCardAnimation flag, which StartCardsAnimation sets and CardsAnimationComplete clears,
 * and on the OK button being hidden. ClickSkipButton stops that coroutine and hands the cards to
 * LotCardViewer, and CloseLotSkip later restores the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;
using System;
using DG.Tweening;

public class DarkroomController : BaseController
{
	/// <summary>
	/// Assigned only near the end of WaitIAP, so Instance stays null until the store has loaded.
	/// </summary>
	private static DarkroomController instance;

	[SerializeField]
	public Text GemText;

	[SerializeField]
	public Animator LotAnime;

	[SerializeField]
	public Transform ItemView;

	[SerializeField]
	public RealMoneyItem[] RealMoneyItems;

	[SerializeField]
	public CanvasGroup uiCanvasGroup;

	#region Gatcha

	[SerializeField]
	public Camera GachaCamera;

	[SerializeField]
	public Vector3 GachaCameraRotStart;

	[SerializeField]
	public Vector3 GachaCameraRotEnd;

	[SerializeField]
	public GameObject[] GachaPacks;

	[SerializeField]
	public GameObject GachaPack;

	[SerializeField]
	public GameObject GachaPackCap;

	[SerializeField]
	public GameObject GachaPackCase;

	[SerializeField]
	public ULIAP ULIAP;

	/// <summary>
	/// Ids of the five cards currently shown. An empty array from CardProvider ends the OpenPack
	/// loop.
	/// </summary>
	[SerializeField]
	private int[] currentCardIds;

	[SerializeField]
	public Card[] GachaCards;

	[SerializeField]
	public GameObject CardObjects;

	[SerializeField]
	public Button BackButton;

	[SerializeField]
	public Button OptionButton;

	[SerializeField]
	public Button RateButton;

	[SerializeField]
	public Image DontTouch;

	/// <summary>
	/// Set by StartCardsAnimation and by the OpenPack loop, and cleared by CardsAnimationComplete.
	/// OpenPack polls it every frame.
	/// </summary>
	private bool playingCardAnimation;

	/// <summary>
	/// True while a pack opening is in progress, so OnPackOpenButton ignores new requests.
	/// resetLotUl clears it.
	/// </summary>
	private bool Staging;

	#endregion

	#region Gatcha - i2 Localization

	[SerializeField]
	public Animator PackOpenAnimator;

	[SerializeField]
	public Animator CameraAnimator;

	[SerializeField]
	public Animator CardsAnimator;

	#endregion

	[SerializeField]
	public Button TestButton;

	#region Gatcha - New UI

	[SerializeField]
	public RectTransform LotTouchButton;

	[SerializeField]
	public GameObject LotRate;

	private Vector3 lotTouchButtonBasePosition;

	[SerializeField]
	public RectTransform ProgressCounter;

	private Vector3 progressCounterBasePosition;

	[SerializeField]
	public RectTransform ProgressCounterImage;

	[SerializeField]
	public Text ProgressCountText;

	[SerializeField]
	public Button SkipButton;

	[SerializeField]
	public RectTransform SkipButtonRect;

	private Vector3 skipButtonBasePosition;

	[SerializeField]
	public RectTransform SkipButtonImage;

	[SerializeField]
	public Button LotOkButton;

	[SerializeField]
	public ParticleSystem[] CaseParticleEffects;

	[SerializeField]
	public ParticleSystem[] CaseOpenEffects;

	[SerializeField]
	public ParticleSystem CaseOpenFlashEffect0;

	[SerializeField]
	public ParticleSystem CaseOpenFlashEffect1;

	[SerializeField]
	public ParticleSystem[] RareCardEffects;

	/// <summary>
	/// Card count divided by five with integer division, so 15 cards give 3 packs.
	/// </summary>
	private int packsNum;

	private Unlight.Models.Card[] allCardsData;

	/// <summary>
	/// Incremented by CardAnimationStarted once per group of five and reset to 0 by resetLotUl.
	/// </summary>
	private int openedPacksNum = 0;

	private CardProvider cardProvider;

	#endregion
	#region 15th set
	[SerializeField]
	public Image GemPackPanel;
	[SerializeField]
	public Image FirstPackPanel;
	[SerializeField]
	public Image SecondPackPanel;
	[SerializeField]
	public Image HighLightPanel;
	[SerializeField]
	public Sprite[] FirstPackSprites;
	[SerializeField]
	public Sprite[] SecondPackSprites;
	[SerializeField]
	public Sprite[] GemPackSprites;

	[SerializeField]
	public Image[] MainPanelSet;
	[SerializeField]
	public Sprite[] FirstMainPanelSprites;
	[SerializeField]
	public Sprite[] SecondMainPanelSprites;
	[SerializeField]
	public Sprite[] GemMainPanelSprites;


	[SerializeField]
	public LotCardViewer LotCardViewer;
	[SerializeField]
	public CanvasGroup AnimationCardsCanvasGroup;

	/// <summary>
	/// Indexed by tab: 0 is the gem pack, 1 the first pack and 2 the second. A slot stays null when
	/// the language index has no sprite.
	/// </summary>
	private Sprite[] packSpriteSet;
	private Image[] packImageSet;
	private Sprite[] mainPanelSpriteSet; 
	/// <summary>
	/// World positions captured in ChangeRev and written back once its slide sequence ends.
	/// </summary>
	private Vector3 mainPos;
	private Vector3 fadePos;
	private Vector3 nextPos;

	/// <summary>
	/// Ids of every card shown by ShowNewMark. They are saved as DarkRoom flags when OpenPack
	/// finishes.
	/// </summary>
	private List<int> gotCardsId = new List<int>();

	#endregion

	/// <summary>
	/// Set by EvaluateCards when any rare card is present, and read by PlayPackOpenEffect.
	/// </summary>
	private bool gotAnyRareCard = false;

	/// <summary>
	/// A value from 0 to 3 used as an index into CaseOpenEffects and CaseParticleEffects, so both
	/// arrays need at least four entries.
	/// </summary>
	private int evaluation;

	/// <summary>
	/// Handle to the running OpenPack coroutine, kept so ClickSkipButton can stop it.
	/// </summary>
	private Coroutine coroutine;

	/// <summary>
	/// インスタンスを取得する
	/// </summary>
	public static DarkroomController Instance {

		get {
			return instance;
		}
	}
	/// <summary>
	/// Currently selected shop tab. 0 hides LotRate, and ClickLotRateButton only acts for 1 and 2.
	/// </summary>
	private int currentRev = 0;
	[SerializeField]
	public float OpenWidth = 1.0f;

	/// <summary>
	/// Reference resolution. UI offsets are scaled by Screen.width / 1280 or Screen.height / 720.
	/// </summary>
	private readonly int BaseScreenWidth = 1280;
	private readonly int BaseScreenHeight = 720;

	private void Awake ()
	{
	}

	// Use this for initialization
	protected new void Start ()
	{
        base.Start();
        StartCoroutine (WaitIAP ());
		// Starting off-screen slot for the second main panel, 1000 units to the right of the
		// first.
		nextPos = new Vector3 (MainPanelSet [0].gameObject.transform.position.x + 1000.0f, 
			MainPanelSet [0].gameObject.transform.position.y, 
			MainPanelSet [0].gameObject.transform.position.z);

	}
	/// <summary>
	/// Waits one frame at a time until ULIAP.Loaded is true, then sets up the items, sprites,
	/// input, BGM and UI positions before fading the screen in.
	/// </summary>
	private IEnumerator WaitIAP ()
	{
		packSpriteSet = new Sprite[3];
		mainPanelSpriteSet = new Sprite[3];
		packImageSet = new Image[3];
		while (!ULIAP.Loaded)
		{
			yield return 0;
		}	
		iapStarted();
		// Each sprite lookup is guarded so a language index beyond an array leaves that panel's
		// sprite unchanged.
		if (Player.Instance.Lang < GemPackSprites.Length)
		{	
			packImageSet[0] = GemPackPanel;
			GemPackPanel.sprite = GemPackSprites [Player.Instance.Lang];
			packSpriteSet [0] = GemPackSprites [Player.Instance.Lang];
		}
		if (Player.Instance.Lang < FirstPackSprites.Length)
		{	
			packImageSet[1] = FirstPackPanel;
			FirstPackPanel.sprite = FirstPackSprites [Player.Instance.Lang];
			packSpriteSet [1] = FirstPackSprites [Player.Instance.Lang];
		}
		if (Player.Instance.Lang < SecondPackSprites.Length)
		{	
			packImageSet[2] = SecondPackPanel;
			SecondPackPanel.sprite = SecondPackSprites [Player.Instance.Lang];
			packSpriteSet [2] = SecondPackSprites [Player.Instance.Lang];
		}

		if (Player.Instance.Lang < GemMainPanelSprites.Length)
		{	
			mainPanelSpriteSet [0] = GemMainPanelSprites [Player.Instance.Lang];

		}
		if (Player.Instance.Lang < FirstMainPanelSprites.Length)
		{	
			mainPanelSpriteSet [1] = FirstMainPanelSprites [Player.Instance.Lang];
		}
		if (Player.Instance.Lang < SecondMainPanelSprites.Length)
		{	
			mainPanelSpriteSet [2] = SecondMainPanelSprites [Player.Instance.Lang];
		}

		MainPanelSet [0].sprite = mainPanelSpriteSet [currentRev];
		LotRate.SetActive (false);
		instance = this;

		InputGestureManager.Instance.CurrentCamera = Camera.main;
		InputGestureManager.Instance.AllOn(string.Empty);

		Sound.SwitchBgm(Sound.BGM.DarkRoom);

		// Must run before resetLotUl, which writes these base positions back onto the transforms.
		initBasePositions();
		CardObjects.SetActive(false);
		resetLotUl();

		MainController.Instance.FadeOut (1.0f, null);
		LobbyController.Instance.CheckRealMoneyItemAny ();
	}

	//OnEnable
	private void OnEnable ()
	{
		// Paired with the removal in OnDisable, so a disabled controller receives no gem updates.
		Player.Instance.Avatar.UpdateGemEvent += this.updateGemHandler;
		this.updateGemText ();
	}

	//OnDisable
	private void OnDisable ()
	{
		Player.Instance.Avatar.UpdateGemEvent -= this.updateGemHandler;
	}
	/// <summary>
	/// Switches the shop tab. It reloads the item data and gem check, moves the highlight onto the
	/// chosen pack image, and slides panel 0 off to the left while panel 1 slides in with the new
	/// sprite over 0.1 s. The sequence then copies the sprite to panel 0 and puts both panels back,
	/// leaving panel 0 visible again. A repeat of the current tab does nothing.
	/// </summary>
	public void ChangeRev (int r)
	{
		if (currentRev == r)
		{
			return;
		}
		currentRev = r;
		if((currentRev == 0))
		{
			LotRate.SetActive (false);
			}
		else
			{
		LotRate.SetActive (true);
			}
		for (int i = 0; i < RealMoneyItems.Length; i++)
		{
			Unlight.Models.RealMoneyItem model= Unlight.Models.RealMoneyItem.Index (currentRev, i);
			RealMoneyItems [i].SetItemData (model, ULIAP);
		}
		HighLightPanel.gameObject.transform.DOMove (packImageSet [r].gameObject.transform.position, 0.1f).SetEase(Ease.InQuad);
		MainPanelSet [1].sprite = mainPanelSpriteSet [r];
		var seq = DOTween.Sequence ();

		seq.Append (MainPanelSet [0].transform.DOLocalMoveX (-1000.0f, 0.1f).SetEase (Ease.InQuad));
		seq.Join(MainPanelSet [1].transform.DOLocalMoveX (0.0f, 0.1f).SetEase (Ease.InQuad));
		// Read right after the tweens are created and before they advance, so these hold the
		// starting positions to restore.
		nextPos = new Vector3 (MainPanelSet [1].gameObject.transform.position.x, 
			MainPanelSet [1].gameObject.transform.position.y, 
			MainPanelSet [1].gameObject.transform.position.z);
		mainPos = new Vector3 (MainPanelSet [0].gameObject.transform.position.x, 
			MainPanelSet [0].gameObject.transform.position.y, 
			MainPanelSet [0].gameObject.transform.position.z);
		seq.AppendCallback (() => {
			MainPanelSet [0].sprite = mainPanelSpriteSet [r];
		});
		seq.AppendCallback (() => {	
			MainPanelSet [1].gameObject.transform.position = nextPos;
		});
		seq.AppendCallback (() => {	
			MainPanelSet [0].gameObject.transform.position = mainPos;
		});

		gemItemButtonSetIntaractable ();
	}

	public void UpdateRealMoneyItemData ()
	{
		for (int i = 0; i < RealMoneyItems.Length; i++)
		{
		}
	}

	#region iTunes

	// iTunesAPP ストア初期化
	private void iapStarted ()
	{
		Debug.Log("iapStareted");
		for (int i = 0; i < RealMoneyItems.Length; i++)
		{
			Unlight.Models.RealMoneyItem model= Unlight.Models.RealMoneyItem.Index (currentRev, i);
			RealMoneyItems [i].SetItemData (model, ULIAP);
		}
		gemItemButtonSetIntaractable ();
		LotOkButton.gameObject.SetActive (false);
		foreach (ParticleSystem particle in RareCardEffects)
		{
			particle.gameObject.SetActive (false);
		}
	}

	#endregion

	#region UI Control

	private void initBasePositions ()
	{
		lotTouchButtonBasePosition = LotTouchButton.localPosition;
		// Offsets are 1.2 times the image width, scaled to the screen. For example, width 200 at
		// 1920 px gives 200*1920*1.2/1280 = 360. The counter starts that far left and the skip
		// button that far right, and ShowProgressCounter moves them back by the same amount.
		progressCounterBasePosition = ProgressCounter.localPosition - new Vector3(
			ProgressCounterImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0, 0);
		skipButtonBasePosition = SkipButtonRect.localPosition + new Vector3(
			SkipButtonImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0, 0);
	}

	#endregion

	public void OnButtonGoLobby ()
	{
		Sound.PlaySe (Sound.SE.Button1);
		Player.Instance.OffRealMoneyShop ();
		MainController.Instance.SwitchState (MainController.SceneState.Lobby, true);
	}

	public void OnPackOpenButton (Unlight.Models.Card[] cardSet)
	{
		foreach (Unlight.Models.Card card in cardSet)
		{
			Debugger.LogBlue (card.Id);
		}
		// A request made while Staging is true is dropped.
		if (!Staging)
		{
			coroutine = StartCoroutine (OpenPack (cardSet));
		}
	}

	/// <summary>
	/// ジェムの表示更新ハンドラ
	/// </summary>
	public void updateGemHandler (object sender, EventArgs e)
	{
		// Runs the refresh through instance.Commands instead of updating the UI inside the event
		// call.
		instance.Commands += (() => {
			this.updateGemText ();
			this.gemItemButtonSetIntaractable ();
		});
	}

	/// <summary>
	/// ジェムの表示を更新する
	/// </summary>
	private void updateGemText ()
	{
		GemText.text = Player.Instance.Avatar.Gems.ToString ();
	}

	/// <summary>
	/// Gem Item Buttonをジェムの枚数によってインタラクティブにする
	/// </summary>
	private void gemItemButtonSetIntaractable ()
	{
		// Only gem-priced items are checked. For example, with 50 gems an item priced 100 is
		// disabled.
		var gemSeries = RealMoneyItems.Where (item => item.RmItemType == (int)Unlight.RealMoneyItemType.GEM_ITEM).ToArray ();
		foreach (var item in gemSeries) {
			item.SetInteractable (Player.Instance.Avatar.Gems >= item.Item.Price);
		}
	}

	#region LotUl

	/// <summary>
	/// Blocks input during an opening by disabling every item button and showing the DontTouch
	/// overlay.
	/// </summary>
	public void OnDontTouch (bool on)
	{
		foreach (RealMoneyItem item in RealMoneyItems)
		{
			item.Button.enabled = !on;
		}
		DontTouch.gameObject.SetActive (on);
	}

	private IEnumerator OpenPack (Unlight.Models.Card[] cardSet)
	{
		allCardsData = cardSet;
		// Cards come in packs of five.
		packsNum = cardSet.Length / 5;

		OnDontTouch (true);
		// EvaluateCards reads packsNum, so packsNum must be set before this call.
		evaluation = EvaluateCards (cardSet);

		cardProvider = new CardProvider (cardSet);
		foreach (Unlight.Models.Card card in cardSet)
		{
			Debugger.LogBlue (card.Id);
		}

		Staging = true;

		yield return 0;
		float animTime = 0.5f;

		var seq = DOTween.Sequence ();
		seq.Append (
			DG.Tweening.ShortcutExtensions46.DOFade (uiCanvasGroup, 0.0f, animTime)
		);
		seq.AppendCallback (() => {
			uiCanvasGroup.gameObject.SetActive (false);
		});
		Instance.JoinTween (seq);

		yield return new WaitForSeconds (animTime);

		// Holds until the player presses the mouse or touches the screen.
		while (!Input.GetMouseButtonDown (0))
		{
			yield return 0;
		}

		Sound.PlaySe (Sound.SE.Unlock);

		Instance.JoinTween (HideLotTouchButton ());
		PackOpenAnimator.SetTrigger ("StartOpenAnimation");

		// Waits for StartCardsAnimation to set the flag, meaning the first card animation has
		// begun.
		while (!playingCardAnimation)
		{
			yield return 0;
		}

		currentCardIds = cardProvider.GetCardIds ();

		while (currentCardIds.Length > 0)
		{
			// Raises the flag and waits until CardsAnimationComplete clears it.
			playingCardAnimation = true;
			while (playingCardAnimation)
			{
				yield return 0;
			}

			Instance.JoinTween (ShowNewMark ());

			animTime = 0.5f;
			yield return new WaitForSeconds (animTime);

			LotOkButton.gameObject.SetActive (true);

			// Skip is offered only while openedPacksNum is below packsNum, meaning more packs
			// remain.
			if (openedPacksNum < packsNum)
			{
				SkipButton.interactable = true;
			}
			// Released when ClickLotOkButton or ClickSkipButton hides the OK button.
			while (LotOkButton.gameObject.activeInHierarchy)
			{
				yield return 0;
			}

			resetEffects ();

			// The next group is fetched before the card animation restarts, so
			// CardAnimationStarted loads the new ids into the cards.
			currentCardIds = cardProvider.GetCardIds ();

			CardsAnimator.SetTrigger ("EndCardsAnimation");
			CardsAnimator.SetTrigger ("StartCardsAnimation");

		}

		CameraAnimator.SetTrigger ("EndCameraAnimation");

		animTime = 0.5f;

		seq = DOTween.Sequence ();
		seq.PrependCallback (() => {
			uiCanvasGroup.gameObject.SetActive (true);
		});
		seq.Append (
			DG.Tweening.ShortcutExtensions46.DOFade (uiCanvasGroup, 1.0f, animTime)
		);
		Instance.JoinTween (seq);

		// Saves the shown ids so ShowNewMark will not mark them as new again.
		FlagManager.Instance.SetFlag(gotCardsId.ToArray(), FlagManager.Kind.DarkRoom);
		yield return new WaitForSeconds (animTime);

		resetLotUl ();
	}

	/// <summary>
	/// Counts the pack, loads currentCardIds into the five cards and updates the progress text.
	/// </summary>
	public void CardAnimationStarted ()
	{
		openedPacksNum++;
		resetCardsId ();
		updatePacksCount ();
	}

	private void resetCardsId ()
	{
		HideNewMark ();
		for (int i = 0; i < 5; i++)
		{
			GachaCards [i].SetCard (currentCardIds [i]);
			GachaCards [i].Holder = Card.CardHolder.DarkRoom;
		}
	}

	/// <summary>
	/// Shown only for multi-pack openings, for example "2/3 Packs". The counter slides in when the
	/// first pack starts.
	/// </summary>
	private void updatePacksCount ()
	{
		if (packsNum > 1)
		{
			ProgressCountText.text = string.Format ("{0}/{1} Packs", openedPacksNum, packsNum);
			if (openedPacksNum == 1)
			{
				Instance.JoinTween (ShowProgressCounter ());
			}
		}
	}

	public Tween ShowProgressCounter ()
	{
		var seq = DOTween.Sequence ();

		seq.Join (ProgressCounter.DOLocalMoveX (
			progressCounterBasePosition.x + ProgressCounterImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0.4f).SetEase (Ease.InExpo));
		seq.Join (SkipButtonRect.DOLocalMoveX (
			skipButtonBasePosition.x - SkipButtonImage.sizeDelta.x * Screen.width * 1.2f / BaseScreenWidth, 0.4f).SetEase (Ease.InExpo));

		return seq;
	}

	/// <summary>
	/// Marks a card as new when its id has not been seen this session and has neither a Card nor a
	/// DarkRoom flag. gotCardsId is updated only after the loop, so two copies in the same five
	/// both get the mark, while a copy in a later group does not.
	/// </summary>
	public Tween ShowNewMark ()
	{
		var seq = DOTween.Sequence ();
		for (int i = 0; i < 5; i++)
		{
			int id = GachaCards [i].ID;
			if (!gotCardsId.Contains (id)
				&& !FlagManager.Instance.HasFlag (id, FlagManager.Kind.Card)
				&& !FlagManager.Instance.HasFlag (id, FlagManager.Kind.DarkRoom))
			{
				GachaCards [i].NewMarkDR.gameObject.SetActive (true);
				seq.Join (GachaCards [i].NewMarkDR.rectTransform.DOPunchScale (new Vector3 (0.5f, 0.5f), 0.7f, 10, 1.0f));
			}
		}
		gotCardsId.AddRange (GachaCards.Select (c => c.ID).ToArray ());
		return seq;
	}

	public Tween HideLotTouchButton ()
	{
		var seq = DOTween.Sequence ();
		// Integer arithmetic: at 1080 px high the button drops 200*1080/720 = 300 units, and at
		// 1000 px it drops 277 because the division truncates.
		seq.Join (LotTouchButton.DOLocalMoveY (
			lotTouchButtonBasePosition.y - 200 * Screen.height / BaseScreenHeight, 0.3f).SetEase (Ease.InBack));
		return seq;
	}

	/// <summary>
	/// Returns the screen to idle: hides the cards, clears Staging and the pack count, moves the
	/// touch button, counter and skip button back, and unlocks input.
	/// </summary>
	private void resetLotUl ()
	{
		CardObjects.SetActive (false);
		Staging = false;
		openedPacksNum = 0;
		LotTouchButton.localPosition = lotTouchButtonBasePosition;
		ProgressCounter.localPosition = progressCounterBasePosition;
		SkipButtonRect.localPosition = skipButtonBasePosition;

		OnDontTouch (false);
	}

	public void HideNewMark ()
	{
		for (int i = 0; i < 5; i++)
		{
			GachaCards [i].NewMarkDR.gameObject.SetActive (false);
		}
	}

	public void StartCameraAnimation ()
	{
		CameraAnimator.SetTrigger ("StartCameraAnimation");
	}

	public void StartCardsAnimation ()
	{
		playingCardAnimation = true;
		CardObjects.SetActive (true);
		CardsAnimator.SetTrigger ("StartCardsAnimation");
	}

	public void CardsAnimationComplete ()
	{
		playingCardAnimation = false;
	}

	/// <summary>
	/// Hiding the OK button is what lets OpenPack advance to the next group.
	/// </summary>
	public void ClickLotOkButton ()
	{
		SkipButton.interactable = false;
		Sound.PlaySe (Sound.SE.Button1);
		LotOkButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// Opens the localized drop-rate page for tab 1 or tab 2. Tab 0 does nothing.
	/// </summary>
	public void ClickLotRateButton ()
	{
		Sound.PlaySe (Sound.SE.Button1);
			if (currentRev == 1)
			{
				Application.OpenURL (I2.Loc.ScriptLocalization.Get ("lot_rate_url"));
			} else if(currentRev == 2)
		{
			Application.OpenURL (I2.Loc.ScriptLocalization.Get ("lot_rate_url_second"));
		}
	}

	#endregion

	public void TestStab ()
	{
		OnDontTouch (true);
		// Fifteen ids, which make three packs of five.
		int[] testCardsId = new int[] {
			1715,
			1005, 1005, 1015, 1050, 1050,
			1060, 1065, 1100, 1105, 1110,
			1115, 1150, 1155, 1160
		};
		var cards = Array.ConvertAll<int, Unlight.Models.Card> (testCardsId, Unlight.Models.Card.ID);

		Instance.Commands += (() => {
			Instance.OnPackOpenButton (cards);
		});
	}

	/// <summary>
	/// Grades the draw from 0 to 3. The threshold t is max(packsNum/10 - 1, 0), which is 0 below 20
	/// packs and 2 at 30. With 3 packs, any card of rarity 8 or higher gives 3. The score is then
	/// passed through lowerEvaluation, which may randomly reduce it.
	/// </summary>
	public int EvaluateCards (Unlight.Models.Card[] cardSet)
	{
		int evaluation = 0;
		Dictionary<string, int> cardsNum = GetCardsNumEachLotRate (cardSet);
		if (cardsNum ["R5"] > 0 || cardsNum ["N5"] > (packsNum / 10 - 1 > 0 ? packsNum / 10 - 1 : 0))
		{
			evaluation = 3;
		}
		else if (cardsNum ["N5"] > 0 || cardsNum ["R4"] > 0 || cardsNum ["N4"] > (packsNum / 10 - 1 > 0 ? packsNum / 10 - 1 : 0))
		{
			evaluation = 2;
		}
		else if (cardsNum ["R3"] > 0 || cardsNum ["N4"] > 0)
		{
			evaluation = 1;
		}

		gotAnyRareCard = (cardsNum ["R5"] + cardsNum ["R4"] + cardsNum ["R3"]) > 0;
		return lowerEvaluation (evaluation);
	}

	/// <summary>
	/// Randomly lowers the grade using a roll from 0 to 99. A 3 becomes 2 on rolls below 15. A 2
	/// becomes 0 below 10 and 1 from 10 to 29. A 1 becomes 0 below 30.
	/// </summary>
	private int lowerEvaluation (int e)
	{
		var rand = new System.Random ();
		int value = rand.Next (100);
		if (e == 3)
		{
			if (value < 15)
			{
				e = 2;
			}
		}
		else if (e == 2)
		{
			if (value < 10)
			{
				e = 0;
			}
			else if (value < 30)
			{
				e = 1;
			}

		}
		else if (e == 1)
		{
			if (value < 30)
			{
				e = 0;
			}
		}

		return e;
	}

	/// <summary>
	/// The first flash always plays, the second only when a rare card is present, and the case
	/// effect is chosen by evaluation.
	/// </summary>
	public void PlayPackOpenEffect ()
	{
		CaseOpenFlashEffect0.gameObject.SetActive (true);
		if (gotAnyRareCard)
		{
			CaseOpenFlashEffect1.gameObject.SetActive (true);
		}
		CaseOpenEffects [evaluation].gameObject.SetActive (true);
	}

	public void PlayPackBgEffect ()
	{
		CaseParticleEffects [evaluation].gameObject.SetActive (true);
	}

	/// <summary>
	/// Plays the effect for a rare card or for any card of rarity 7 or higher.
	/// </summary>
	public void PlayRareCardEffect (int index)
	{
		if (GachaCards [index].CardData.IsRare || GachaCards [index].CardData.Rarity >= 7)
		{
			RareCardEffects [index].gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// The counts overlap: N4 also includes N5 cards, and a rare card of rarity 8 counts in N5, N4
	/// and R5. R3 is rare cards below rarity 7.
	/// </summary>
	private Dictionary<string, int> GetCardsNumEachLotRate (Unlight.Models.Card[] cardSet)
	{
		Dictionary<string, int> cardsNum = new Dictionary<string, int> ();
		cardsNum ["N5"] = cardSet.Count (c => c.Rarity >= 8);
		cardsNum ["N4"] = cardSet.Count (c => c.Rarity >= 7);
		cardsNum ["R5"] = cardSet.Count (c => c.IsRare && c.Rarity >= 8);
		cardsNum ["R4"] = cardSet.Count (c => c.IsRare && c.Rarity == 7);
		cardsNum ["R3"] = cardSet.Count (c => c.IsRare) - cardsNum ["R5"] - cardsNum ["R4"];
		return cardsNum;
	}

	private void resetEffects ()
	{
		CaseOpenFlashEffect0.gameObject.SetActive (false);
		CaseOpenFlashEffect1.gameObject.SetActive (false);
		foreach (ParticleSystem particle in CaseOpenEffects)
		{
			particle.gameObject.SetActive (false);
		}
		foreach (ParticleSystem particle in CaseParticleEffects)
		{
			particle.gameObject.SetActive (false);
		}
		foreach (ParticleSystem particle in RareCardEffects)
		{
			particle.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Stopping OpenPack means its ending steps do not run. CloseLotSkip restores the screen after
	/// LotCardViewer is done.
	/// </summary>
	public void ClickSkipButton ()
	{
		SkipButton.interactable = false;
		LotOkButton.gameObject.SetActive (false);
		resetEffects ();
		if (coroutine != null)
		{
			StopCoroutine (coroutine);
			coroutine = null;
		}
		LotCardViewer.Show (allCardsData);
	}

	/// <summary>
	/// Plays the given tween first, then re-enables and fades in the UI, resets the viewer and
	/// animators, waits 0.2 s, and calls resetLotUl.
	/// </summary>
	public void CloseLotSkip (Tween prependSec)
	{
		var seq = DOTween.Sequence ();
		seq.Append (prependSec);
		seq.AppendCallback (() => {
			uiCanvasGroup.gameObject.SetActive (true);
		});
		seq.Append (DG.Tweening.ShortcutExtensions46.DOFade (uiCanvasGroup, 1.0f, 0.5f));
		seq.AppendCallback (() => {
			LotCardViewer.ResetUI ();
		});
		seq.AppendCallback (() => {
			AnimationCardsCanvasGroup.alpha = 1.0f;
			CardsAnimator.SetTrigger ("EndCardsAnimation");
			CardsAnimator.SetTrigger ("StartCardsAnimation");
			CameraAnimator.SetTrigger ("EndCameraAnimation");
		});
		seq.AppendInterval (0.2f);
		seq.AppendCallback (() => {
			resetLotUl ();
		});
		Instance.JoinTween (seq);
	}

	/// <summary>
	/// Returns card ids five at a time in array order, and an empty array once all cards have been
	/// returned. For example, 15 cards give three groups and then an empty array on the fourth
	/// call.
	/// </summary>
	private class CardProvider
	{
		private Unlight.Models.Card[] cards;

		private int dischargedCount;

		public CardProvider (Unlight.Models.Card[] AllCards)
		{
			cards = AllCards;
		}

		public int[] GetCardIds ()
		{
			if (dischargedCount >= cards.Length)
			{
				return new int[0];
			}
			int[] ids = new int[5];
			for (int i = 0; i < 5; i++)
			{
				ids [i] = cards [dischargedCount + i].Id;
			}
			dischargedCount += 5;
			return ids;
		}
	}
}
