/*
 * A deck-list tile that can be dragged to reorder the deck or to drop its card back into the
 * binder. Pressing a tile greys it out and shows one shared copy, created once from a prefab and
 * kept in a static field. The copy has drag enabled, so its Update follows the pointer with a
 * tween, while hit areas on the list tiles report the insert position to the builder. On release
 * the copy hides and either inserts its card or moves it to the binder, depending on the pointer's
 * x against DropDeckX. Holding the copy near one spot long enough opens the card info panel
 * instead.
 */
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;
using System.Text.RegularExpressions;
using Unlight;
using DG.Tweening;

public class CardTile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public int ID;
	public Image TileImage;
	/// <summary>
	/// Filled in Awake from the children named "Diceies/dice (0)" upward, one per array slot.
	/// </summary>
	public Image[] Diceies = new Image[5];
	public string Name
	{
		get
		{
			return NameText.text;
		}
		set
		{
			NameText.text = value;
		}
	}
	public string Gem
	{
		get
		{
			return GemText.text;
		}
		set
		{
			GemText.text = value;
		}
	}
	public string MaxNum
	{

		get
		{
			return MaxNumText.text;
		}
		set
		{
			MaxNumText.text = value;
		}

	}
	public string Num
	{
		get
		{
			return NumText.text;
		}

		set
		{
			NumText.text = value;
		}
	}

	/// <summary>
	/// Both sizes are 18, so only the alignment set in SetCard differs between tiles with and
	/// without dice.
	/// </summary>
	private int NameTextSizeBig = 18;
	private int NameTextSizeSmall = 18;

	// Prof Text
	private Text NameText;
	private Text GemText;
	private Text MaxNumText;
	private Text NumText;
	private string powerText;
	public Image CharaImage;
	public Image ArtifactImage;
	private Unlight.Models.CardInventory cardInventory;
	public Unlight.Models.CardInventory CardInventory { get { return cardInventory; } set { cardInventory = value; } }
	public TextMeshProUGUI ToolTip;


	#region Drag


	/// <summary>
	///	ドラッグ開始位置.
	/// </summary>
	private Vector3 beforePosition;
	private Quaternion beforeRotation;

	private Vector3 mousePosition;
	private bool dragged;

	private DG.Tweening.Tweener moveTween;
	/// <summary>
	/// 追従の目標位置.
	/// </summary>
	private Vector3 screenToWorldPointPosition;

	// ドラッグ中以外 不透明のImage
	private GameObject grayOut;
	#endregion

	#region Gesture
	private GameObject mMainCanvas;
	private GameObject mBuilderContent;
	/// <summary>
	/// Only the drag copy turns this on; drag() does nothing on tiles where it is false.
	/// </summary>
	private bool dragEnable = false;
	#endregion

	#region GestureDragging
	// CURRenT DRAGGING
	private static CardTile currentDragging;
	private bool isDraggingCopy = false;
	#endregion

	#region 自動で動かないようにする
	private int buttunOffCounter = 0;
	#endregion






	#region ヒントカード表示
	// 同じ位置に... ギミック
	private Vector3 stayPositin = new Vector3(0, 0, 0);
	// 位置と判断する半径
	private float stayRange = 30f;
	// ギミック動かす用
	private float featureTime = 0;
	// Overギミック判断時間
	private readonly float OverFeatureTime = 1.7f;
	#endregion



	private void Awake()
	{
		// These child lookups by name require the tile prefab to contain objects with exactly
		// these names.
		grayOut = transform.Find("GrayOut").gameObject;

		for (int i = 0; i < Diceies.Length; i++)
		{
			Diceies[i] = transform.Find(string.Format("Diceies/dice ({0})", i)).gameObject.GetComponent<Image>();
		}
		NameText = transform.Find("NameText").gameObject.GetComponent<Text>();
		GemText = transform.Find("GemText").gameObject.GetComponent<Text>();
		MaxNumText = transform.Find("MaxNumText").gameObject.GetComponent<Text>();
		NumText = transform.Find("NumText").gameObject.GetComponent<Text>();
	}

	// 各カードタイルに入れるっぽ
	public bool IsGestureProcess(GestureInfo info)
	{
		return true;
	}

	private void Start()
	{
		
	}

	// ScrollViewの上でも下でもないとき
	private static CardTile draggingCopy = null;

	public void GestureDragHandler(PointerEventData data)
	{
		drag();
	}

	public void SetBasePosition()
	{
		beforePosition = transform.localPosition;
		beforeRotation = transform.localRotation;
	}

	public void OnGestureDrag(GestureInfo info)
	{
	}

	public void OnMouseEnterTop()
	{
		DeckEditController.Instance.Builder.OnIndicator();

		var index = this.transform.GetSiblingIndex();
		DeckEditController.Instance.Builder.SetIndicator(index);

		// Removing the dragged tile shifts later entries up, so a tile dragged from above lands
		// one index earlier: dragging index 2 onto the top of index 5 shows the indicator at 5 and
		// inserts at 4.
		var insertIndex = (currentDragging != null && (currentDragging.transform.GetSiblingIndex() < index)) ? index - 1 : index;


		DeckEditController.Instance.Builder.SetInsertIndex(insertIndex);

	}

	public void OnMouseEnterBottom()
	{
		DeckEditController.Instance.Builder.OnIndicator();

		var index = this.transform.GetSiblingIndex();
		DeckEditController.Instance.Builder.SetIndicator(index + 1);


		// Same adjustment for the slot below: dragging index 2 onto the bottom of index 5 gives
		// indicator 6 and insert 5, while dragging index 7 there inserts at 6.
		var insertIndex =(currentDragging != null && (currentDragging.transform.GetSiblingIndex() < (index + 1))) ? index : index + 1;
		DeckEditController.Instance.Builder.SetInsertIndex(insertIndex);


	}

	public void OnMouseExit()
	{
		DeckEditController.Instance.Builder.OffIndicator();
	}

	// TouchUp
	public void OnGestureFlick(GestureInfo info)
	{
	}

	private GameObject mainCanvas
	{
		get
		{
			// Found by name on first use and cached; a null result is looked up again on the next
			// access.
			if (mMainCanvas == null) mMainCanvas = GameObject.Find("MainCanvas");
			return mMainCanvas;
		}
	}



	private GameObject builderContent
	{
		get
		{
			if (mBuilderContent == null) mBuilderContent = GameObject.Find("BuilderContent");
			return mBuilderContent;
		}
	}







	public void OnDrag(PointerEventData data)
	{
	}


	void Update()
	{
		// Runs every frame on every tile, but only the copy with dragEnable set acts.
		drag();
	}



	public void onClick()
	{
		Debugger.LogRed();
	}

	private CardTile DraggingCopy()
	{
		if (draggingCopy == null)
		{
			// Created only once; later presses on any tile reuse the same copy.
			CardTile cardTilePrefab = Resources.Load<CardTile>("Prefabs/CardTile");

			draggingCopy = Instantiate(cardTilePrefab, transform.position, transform.rotation);

			// The copy's own hit areas are turned off so the copy under the pointer does not
			// report insert positions.
			draggingCopy.gameObject.transform.Find("TopHit").gameObject.SetActive(false);
			draggingCopy.gameObject.transform.Find("BottomHit").gameObject.SetActive(false);
			// Passing true keeps the world position while re-parenting under MainCanvas.
			draggingCopy.gameObject.transform.SetParent(mainCanvas.transform, true);
			draggingCopy.SetDragEnable(true);

			EventTrigger trigger = draggingCopy.GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
			// A pointer up on the copy hides it and removes the grey-out from the pressed tile.
			entry.callback.AddListener((data) => { GestureDraggingUpHandler((PointerEventData)data); });
			trigger.triggers.Add(entry);
			
		}
		// Called on every fetch, so the copy always carries the highlight material.
		draggingCopy.SetShader();
		return draggingCopy;
		
	}
	// 追従しているように見せかける用
	public void GestureDraggingUpHandler(PointerEventData data)
	{
		Debugger.LogGreen();
		DraggingCopy().SetDragEnable(false);
		DraggingCopy().gameObject.SetActive(false);
		currentDragging.grayOut.SetActive(false);

	}

	// カードデータをセットする
	public void SetCard(CardInventory ci)
	{
		cardInventory = ci;
		// set colors
		for (int i = 0; i < Diceies.Length; i++)
		{
			// One die per color condition: with ColorCondition 3, dice 0 to 2 show in the card's
			// color and dice 3 and 4 hide.
			if (i < ci.Card.ColorCondition)
			{
				Diceies[i].gameObject.SetActive(true);
				Diceies[i].color = ULConstant.Instance.ColorSet[ci.Card.Color];
			}
			else
			{
				Diceies[i].gameObject.SetActive(false);
			}
		}

		if (ci.Card.ColorCondition == 0)
		{
			NameText.fontSize = NameTextSizeBig;
			NameText.alignment = TextAnchor.MiddleLeft;
		}
		else
		{
			NameText.fontSize = NameTextSizeSmall;
			NameText.alignment = TextAnchor.LowerLeft;
		}

		ID = ci.Card.Id;

		Name = ci.Card.Name;
		Gem = ci.Card.Price.ToString();
		MaxNum = ci.Card.Max.ToString();
		// The count is taken from the builder by the card's unique ID, not from the inventory.
		Num = DeckEditController.Instance.Builder.GetTileCount(ci.Card.CardUniqueId).ToString();

		// Commas and any whitespace after them become line breaks, as in the card info caption.
		powerText = Regex.Replace(ci.Card.Caption, @",\s*", "\n");

		// Cards with a character ID show the face sprite in CharaImage, others in ArtifactImage;
		// both use the CardImage name plus "_face".
		if (ci.Card.CharactorID > 0)
		{
			ArtifactImage.gameObject.SetActive(false);
			CharaImage.gameObject.SetActive(true);
			var path = ci.Card.CardImage + "_face";
			CharaImage.sprite = SpriteManager.Instance.GetSprite(path);
		}
		else
		{
			CharaImage.gameObject.SetActive(false);
			ArtifactImage.gameObject.SetActive(true);
			var path = ci.Card.CardImage + "_face";
			ArtifactImage.sprite = SpriteManager.Instance.GetSprite(path);
			
		}
	}



	private void ShowToolTip()
	{
		ToolTip.gameObject.SetActive(true);
		ToolTip.text = powerText;
	}

	private void HideToolTip()
	{
		ToolTip.gameObject.SetActive(false);
	}

	public void SetDragEnable(bool b)
	{
		Debugger.LogBlue();
		dragEnable = b;
	}

	public void OnPointerDown(PointerEventData data)
	{
		// Set first so hit areas triggered during this drag can read the pressed tile's index.
		currentDragging = this;
		grayOut.SetActive(true);

		DraggingCopy().gameObject.SetActive(true);
		Debugger.LogYellow(DraggingCopy().transform.position);
		Debugger.LogYellow(currentDragging.transform.position);
		
		var v = Input.mousePosition;
		// The fixed depth 996 gives ScreenToWorldPoint a distance from the UI camera for the
		// pointer.
		v.z = 996;
		screenToWorldPointPosition = DeckEditController.Instance.UICamera.ScreenToWorldPoint(v);
		// A near-zero duration places the copy at the pointer almost at once.
		DraggingCopy().transform.DOMove(screenToWorldPointPosition, 0.0000001f).SetEase(Ease.OutQuad);


		Debugger.LogYellow(DraggingCopy().transform.position);

		DraggingCopy().SetDragEnable(true);


		// The copy takes this tile's inventory so that mouseUp, which runs on the copy, moves the
		// right card.
		DraggingCopy().SetCard(cardInventory);
		// Segment buttons stay off while the pointer is down and come back in OnPointerUp.
		DeckEditController.Instance.Builder.SetEnabledSegmentButtons(false);


	}


	

	public void OnPointerUp(PointerEventData data)
	{
		DeckEditController.Instance.Builder.SetEnabledSegmentButtons(true);
		grayOut.SetActive(false);
	}


	public void drag()
	{
		if (dragEnable)
		{
			var v = Input.mousePosition;
			v.z = 996;
			screenToWorldPointPosition = DeckEditController.Instance.UICamera.ScreenToWorldPoint(v);

			// Left of DropDeckX a drop means removal, so no insert indicator is shown there.
			if (Input.mousePosition.x < DeckEditController.DropDeckX)
			{
				DeckEditController.Instance.Builder.OffIndicator();
			}
			else
			{
				DeckEditController.Instance.Builder.OnIndicator();
			}

			// Only the first frame of a drag starts the tween; dragged stays true until release.
			if (!dragged)
			{
				onDragging();
				ShowToolTip();
				moveTween = transform.DOMove(screenToWorldPointPosition, 0.2f).SetEase(Ease.OutQuad).OnUpdate(() =>
				{
					
					// Retargeting on each update keeps the copy following the latest pointer point
					// instead of the point captured when the tween started.
					moveTween.ChangeEndValue(screenToWorldPointPosition, true); // true で動的に変更

					UpdateFeatureTimeDeckEdit();

				});
			}


			// ドラッグ中
			if (Input.GetMouseButtonUp(0))
			{
				// ToolTip
				HideToolTip();
				Debugger.LogGreen(buttunOffCounter);
				DraggingCopy().SetDragEnable(false);
				DraggingCopy().gameObject.SetActive(false);
				// Killing the tween stops its update callback, which also stops the hold timer.
				moveTween.Kill();

				// ドラッグ中を解除する、指を離したときのみドラッグを離せる
				offDragging();
				ResetShader();
				// ドラッグ
				mouseUp();
			}
		}

	}

	private void onDragging()
	{
		dragged = true;
		DeckEditController.Instance.Dragging = true;
	}

	private void offDragging()
	{
		dragged = false;
		DeckEditController.Instance.Dragging = false;
	}


	private void mouseUp()
	{
		// Skipped when the hold timer has already opened the card info panel.
		if (!DeckEditController.Instance.IsActiveCardInfo())
		{
			if (Input.mousePosition.x < DeckEditController.DropDeckX)
			{
				Sound.PlaySe(Sound.SE.CardSteal1);
				moveTween.Kill();
				// The card is removed from the deck before it is added to the binder.
				DeckBuilder.Instance.Remove(this.cardInventory);
				DeckEditController.Instance.AddBinder(this.cardInventory);
				
			}else
			{
				// Uses the insert index last set by the hit areas.
				DeckBuilder.Instance.Insert(this.cardInventory);
				
			}
		}
		// Cleared so later index comparisons no longer treat any tile as the dragged one.
		currentDragging = null;

		DeckEditController.Instance.Builder.OffIndicator();
	}

	public void GestureUpHandler(PointerEventData data)
	{
		DeckEditController.Instance.Builder.OffIndicator();


	}

	// ドラッグしてるタイルのバインド内の位置インデックスを交換する...
	private void exchangeSiblingIndex()
	{
		DeckBuilder.Instance.Insert(cardInventory);
	}

	private void Discard()
	{
		
	}


	// ドラッグ中に不透明にする
	public void SetShader()
	{
		TileImage.material = Resources.Load<Material>("Materials/UI-SelectCardTile");
	}

	// ドラッグ離したときに透明に戻す
	public void ResetShader()
	{
		TileImage.material = null;
	}









	#region Feature

	void UpdateFeatureTimeDeckEdit()
	{
		featureTime += Time.deltaTime;

		// Moving more than stayRange (30) from the anchor resets both anchor and timer; holding
		// within 30 units for more than OverFeatureTime (1.7 seconds of tween updates) opens the
		// card info instead.
		if (Vector3.Distance(stayPositin, transform.position) > stayRange)
		{
			stayPositin = transform.position;
			ResetFeatureTime();
		}
		else if (IsOverFeature())
		{
			ResetFeatureTime();
			moveTween.Kill();
			currentDragging = null;
			offDragging();
			DeckEditController.Instance.Builder.OffIndicator();
			// Deactivating the copy stops its Update, so drag() never handles a release for this
			// drag.
			this.gameObject.SetActive(false);
			DeckEditController.Instance.ShowCardInfo(ID);
		}
	}

	void ResetFeatureTime()
	{
		featureTime = 0;
	}

	bool IsOverFeature()
	{
		return featureTime > OverFeatureTime;
	}
	#endregion
}
