/*
 * Fills the card detail panel for one card ID and drives its decompose and compose controls.
 * SetInfo loads the card through initCard first, since every later step reads card.CardData. It
 * then sets the owned count, the chaosium gain and cost, and which color fragments show.
 * UpdateCardCount and RefreshCompoUI decide whether each button is usable. Both action methods
 * lock the buttons while a yes/no dialog is open, and a No answer runs both checks again through
 * CancelHandler.
 */
using UnityEngine;
using UnityEngine.UI;
using Unlight;
using Unlight.Models;
using TMPro;
using System.Text.RegularExpressions;

public class CardInfo : MonoBehaviour
{
	public TextMeshProUGUI CharaNameText;
	public TextMeshProUGUI TypeText;
	public TextMeshProUGUI CaptionText;
	public TextMeshProUGUI CardCountText;

	public Card card;
	public TextMeshProUGUI DecompositionNumText;
	public TextMeshProUGUI CompositionNumText;
	public Image[] CompositionFragments;
	public Image[] DecompositionFragments;
	public Button CompositionButton;
	public Button DecompositionButton;

	public Image CompositionDisableImage;
	public Image DecompositionDisableImage;

	public Text DecompiositionOtherText;

	public GameObject CompositionUI;

	[SerializeField]
	ChaosiumViewer chaosiumViewer;

	private readonly Vector3 CardPosition = new Vector3(-438, -68, -10);
	private readonly Vector3 CardScale = new Vector3(1.6f, 1, 1.6f);
	private readonly Quaternion CardQuaternion = Quaternion.Euler(90, 180, 0);

	public void SetInfo(int id)
	{
		Sound.PlaySe(Sound.SE.Select1);

		card.gameObject.SetActive(true);
		
		chaosiumViewer.Refresh();

		initCard(id);

		// カード情報の更新
		UpdateCardCount();

		// 分解・合成画面の情報更新
		var numCoefficient = card.CardData.IsRare ? 3 : 1;
		// Column 0 of the rarity row is read as the decomposition gain and column 1 as the
		// composition cost; rare cards get three times the gain, so a table value of 10 shows +30.
		var decompositionNum = Const.RarityToChaosiums[card.CardData.Rarity, 0] * numCoefficient;
		var compositionNum = Const.RarityToChaosiums[card.CardData.Rarity, 1];

		// 無色カードの場合
		if (card.CardData.Color == 0)
		{
			// Colorless cards take one fifth of both amounts and light all five fragments: the
			// rare example above of 30 becomes 6.
			decompositionNum = decompositionNum / 5;
			compositionNum = compositionNum / 5;
			foreach (var fragment in DecompositionFragments)
			{
				fragment.gameObject.SetActive(true);
			}
			foreach (var fragment in CompositionFragments)
			{
				fragment.gameObject.SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < 5; i++)
			{
				// Color values 1 to 5 select one fragment each, so color 3 shows only fragment
				// index 2 and hides the other four.
				DecompositionFragments[i].gameObject.SetActive(card.CardData.Color - 1 == i);
			}
			for (int i = 0; i < 5; i++)
			{
				CompositionFragments[i].gameObject.SetActive(card.CardData.Color - 1 == i);
			}
		}

		DecompositionNumText.text = "+" + decompositionNum.ToString();

		// レアではないなら合成画面を更新する
		if (!card.CardData.IsRare)
		{
			CompositionUI.SetActive(true);
			CompositionNumText.text = "-" + compositionNum.ToString();

			// The button state depends on the owned chaosiums as well as the cost, so it is
			// checked here and again whenever the dialog is cancelled.
			RefreshCompoUI();
		}
		// レアの場合は合成できないため、ないものとする
		else
		{
			CompositionUI.SetActive(false);
		}



	}

	// 合成ボタンの有効無効を判定する
	public void RefreshCompoUI()
	{
		// 色によって合成に必要な数
		var compositionNum = Const.RarityToChaosiums[card.CardData.Rarity, 1];
		// 無色は個数が5分の1
		if (card.CardData.Color == 0)
		{
			// Uses the same divisor as SetInfo so the shown cost and the checked cost agree.
			compositionNum = compositionNum / 5;
		}

		// 合成可能だったら
		if (chaosiumViewer.CompositionValidate(card.CardData.Color, compositionNum))
		{
			CompositionButton.interactable = true;
			CompositionDisableImage.gameObject.SetActive(false);
			CompositionNumText.color = new Color(1, 1, 1);
		}
		else
		{
			CompositionButton.interactable = false;
			CompositionDisableImage.gameObject.SetActive(true);
			// Red marks a cost that the viewer reports as not payable.
			CompositionNumText.color = new Color(233f / 255f, 5f / 255f, 5f / 255f);
		}
	}

	public void UpdateCardCount()
	{
		// The owned count comes from the binder inventories and the limit from the card's per-deck
		// Max.
		CardCountText.text = string.Format("{0} {1} / {2} {3}", ConstPhrase.NumOwned, CardBinder.BinderCache.GetCardsNumInInventories(card.ID).ToString(), ConstPhrase.MaxOfTheCardInDeck, card.CardData.Max);
			
		// The checks run in order and the first match sets the message; every blocked case falls
		// through to the disabling lines at the end. Example: owning 3 copies with 3 used in a
		// deck shows the in-use message, while owning 4 enables the button.
		if(CardBinder.BinderCache.GetCardsNumInInventories(card.ID)==0)
		{
			DecompiositionOtherText.text = string.Empty;
		}
		else if (!card.CardData.Decomposable)
		{
			DecompiositionOtherText.text = ConstPhrase.DecompositionDisabledPrize;
		}
		else if (CardBinder.BinderCache.GetCardsNumInInventories(card.ID) <= CardBinder.BinderCache.GetCardsMaxNumInDecks(card.ID)
				|| CardBinder.BinderCache.GetCardsNumInInventories(card.ID) <= DeckEditController.Instance.GetCountInBuilder(card.ID))
		{
			// A card counts as in use when the owned count does not exceed the count from
			// GetCardsMaxNumInDecks or the count in the deck being built.
			DecompiositionOtherText.text = ConstPhrase.DecompositionDisabledUsing;
		}
		else
		{
			DecompositionButton.interactable = true;
			DecompositionDisableImage.gameObject.SetActive(false);
			DecompiositionOtherText.text = string.Empty;
			// Returns early so the disabling lines below run only for the blocked cases.
			return;
		}

		DecompositionButton.interactable = false;
		DecompositionDisableImage.gameObject.SetActive(true);
	}

	public void HideCardInfo()
	{
		card.gameObject.SetActive(false);
		Sound.PlaySe(Sound.SE.Button1);
		gameObject.SetActive(false);

		DeckEditController.Instance.Builder.OffIndicator();
		
		// The deck editor gets this card's ID back when the panel closes.
		DeckEditController.Instance.ShowAllCards(card.ID);
	}

	public void initCard(int id)
	{
		card.Holder = Card.CardHolder.CardInfo;
		card.SetCard(id);
		card.UpdateAppPoint();
		CharaNameText.text = card.CardData.Name;
		card.CardFader.SetShader(CardFader.Type.Default);
		if (card.CardData.CharacterName.Length > 0)
		{
			// The character name is appended only when non-empty, giving "Name  /  Character".
			CharaNameText.text += "  /  " + card.CardData.CharacterName;

		}

		// ColorPhrases is indexed by the color value, with 0 for colorless.
		TypeText.text = ConstPhrase.ColorPhrases[card.CardData.Color];

		// Each comma and any whitespace after it become a line break, so "A, B,C" shows as three
		// lines.
		CaptionText.text = Regex.Replace(card.CardData.Caption, @",\s*", "\n");
		card.OffGesture();

	}

	public void DecompositionCard()
	{
		// Both buttons are locked before the dialog opens so a second click cannot start another
		// request; here only the No path restores them, via CancelHandler.
		CompositionButton.interactable = false;
		DecompositionButton.interactable = false;

		Sound.PlaySe(Sound.SE.Button1);
		Alerter.Instance.Show(ConstPhrase.DecompositionTitle, ConstPhrase.DecompositionAsk, Alerter.Buttons.YesNo,
			() => DeckEditController.Instance.DecompositionCard(this.card.ID),
			()=>CancelHandler());
		
	}

	public void CompositionCard()
	{
		CompositionButton.interactable = false;
		DecompositionButton.interactable = false;

		Sound.PlaySe(Sound.SE.Button1);
		Alerter.Instance.Show(ConstPhrase.CompositionTitle, ConstPhrase.CompositionAsk, Alerter.Buttons.YesNo,
			() => DeckEditController.Instance.CompositionCard(this.card.ID),
			() => CancelHandler());
	
	}

	public void CancelHandler()
	{
		// Recomputing both states restores the buttons that the action methods locked.
		UpdateCardCount();
		RefreshCompoUI();
	}
}
