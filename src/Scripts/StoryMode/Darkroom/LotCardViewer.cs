/*
 * Shows a paged viewer of drawn cards behind a two-layer black-out fade, ten cards per page,
 * sorted and marked new when unseen. Show builds one DOTween timeline that darkens the background,
 * hides the draw animation, opens the viewer, queues SetCards on the controller's Commands, then
 * fades the front black-out away. SetCards stores the sorted set and draws page 0; TurnPage moves
 * between pages and refreshes the page indicators. ClickCloseButton marks every shown card as seen
 * and passes a fade-out to the controller. ResetUI restores the starting colours and visibility so
 * the next Show begins from the same state.
 */
using System.Linq;
using DG.Tweening;
using Unlight;
using UnityEngine;
using UnityEngine.UI;

public class LotCardViewer : MonoBehaviour {

    public GameObject Viewer;
    //Cards
    public Button NextButton;
    public Button PrevButton;
    public PageIndicator[] PageIndicators;
    public GameObject CardObjects;
    public Card[] Cards;

    public CanvasGroup AnimationCardsCanvasGroup;
    public CanvasGroup ViewCardsCanvasGroup;

    public Image BlackOutBg;
    public Image BlackOutForwerd;

    /// <summary>
    /// Sorted copy of the current set, filled by SetCards and cleared to null by ResetUI.
    /// </summary>
    Unlight.Models.Card[] cardsData;

    /// <summary>
    /// Zero-based page index, changed only by TurnPage and ResetUI.
    /// </summary>
    private int currentPage;

    /// <summary>
    /// showCards indexes Cards[0] to Cards[9], so Cards must hold at least this many slots.
    /// </summary>
    private readonly int MaxCardsNumInPage = 10;


    public void Show(Unlight.Models.Card[] cardSet) {

        // Timeline: background fades to opaque while the draw animation fades out (0.5 s), then a
        // 0.1 s pause, then the viewer opens and cards are queued, then a 0.3 s pause, then the
        // front black-out clears as the card view fades in (0.5 s).
        var blackSequence = DOTween.Sequence ();
        var backgroundSequence = DOTween.Sequence ();
        var forwardSequence = DOTween.Sequence ();

        blackSequence.PrependCallback (() => {
            BlackOutBg.gameObject.SetActive (true);
        } );

        backgroundSequence
            .Join(DOTween.ToAlpha(() => BlackOutBg.color,
                                  color => BlackOutBg.color = color,
                                  1f, 0.5f))
            .Join(AnimationCardsCanvasGroup.DOFade(0f, 0.5f));

        blackSequence.Append (backgroundSequence);

        blackSequence.AppendCallback(() => {
            BlackOutForwerd.gameObject.SetActive (true);
        });

        blackSequence.AppendInterval (0.1f);

        blackSequence.AppendCallback (() => {
            Viewer.SetActive (true);
            CardObjects.SetActive (true);
        } );

        blackSequence.AppendCallback (() => {
            // Cards are not set here but deferred through the controller's Commands.
            PushSetCard(cardSet);
        } );

        blackSequence.AppendInterval (0.3f);

        forwardSequence
            .Join(DOTween.ToAlpha(() => BlackOutForwerd.color,
                                  color => BlackOutForwerd.color = color,
                                  0f, 0.5f))
            .Join(ViewCardsCanvasGroup.DOFade(1f, 0.5f));
        blackSequence.Append (forwardSequence);

        blackSequence.AppendCallback (() => {
            BlackOutForwerd.gameObject.SetActive (false);
        });


        DarkroomController.Instance.JoinTween (blackSequence);
    }

    public void PushSetCard(Unlight.Models.Card[] cardSet) {
        // Adds a delegate to the controller's Commands instead of calling SetCards directly.
        DarkroomController.Instance.Commands += () => {
            SetCards(cardSet);
        };
    }

    public void SetCards(Unlight.Models.Card[] cardSet) {

        //ソート
        cardsData =
            cardSet
            .OrderBy(c => c.Id)
            .OrderByDescending(c => c.Rarity)
            .OrderBy(c => c.Kind)
            .ToArray();

        initIndicator(cardSet.Length);
        showCards(0);
    }


    void showCards(int pageIndex) {

        // With 23 cards, page 2 gives start 20 and end 30, which is clamped below to 22, so slots
        // 0 to 2 show cards and slots 3 to 9 are hidden.
        var startIndex = pageIndex * MaxCardsNumInPage;
        var endIndex = startIndex + MaxCardsNumInPage;

        PrevButton.interactable = startIndex > 0;
        // Checked before the clamp, so Next is off once the unclamped end reaches the count (for
        // example exactly 10 cards on page 0).
        NextButton.interactable = endIndex < cardsData.Length;

        // From here endIndex is an inclusive last index; with no cards it becomes -1 and every
        // slot is hidden.
        if( endIndex > cardsData.Length - 1) {
            endIndex = cardsData.Length - 1;
        }

        for (int i = 0; i < MaxCardsNumInPage; i++) {
            if (startIndex + i <= endIndex) {
                var id = cardsData [startIndex + i].Id;

                Cards [i].gameObject.SetActive (true);

                Cards [i].SetCard (id);
                Cards [i].Holder = Card.CardHolder.DarkRoom;

                // A card is new only if it has neither the Card flag nor the DarkRoom flag.
                if (!FlagManager.Instance.HasFlag (id, FlagManager.Kind.Card)
                    && !FlagManager.Instance.HasFlag (id, FlagManager.Kind.DarkRoom)) {
                    Cards [i].NewMark.gameObject.SetActive (true);
                }
                else {
                    Cards [i].NewMark.gameObject.SetActive (false);
                }
            }
            else {
                Cards [i].gameObject.SetActive (false);
            }
        }

        updateIngicator();
    }

    void initIndicator(int cardsLength) {

        // Ceiling division: 23 cards give (23 + 9) / 10 = 3 pages.
        var totalPageNum = (cardsLength + MaxCardsNumInPage - 1) / (MaxCardsNumInPage);
        // With one page or none, the indicators are left as they are.
        if (totalPageNum < 2) {
            return;
        }


        for (int i = 0; i < PageIndicators.Length; i++) {

            if (i < totalPageNum) {
                PageIndicators [i].gameObject.SetActive (true);
                PageIndicators [i].Off ();
            }
            else {
                PageIndicators [i].gameObject.SetActive (false);
            }
        }
    }

    void updateIngicator() {

        for (int i = 0; i < PageIndicators.Length; i++) {

            // Stops at the first inactive indicator, so the active ones must be contiguous from
            // index 0.
            if (PageIndicators [i].gameObject.activeInHierarchy == false) {
                break;
            }

            if (currentPage == i) {
                PageIndicators [i].On ();

            }
            else {
                PageIndicators [i].Off ();
            }
        }
    }

    public void TurnPage(int prevOrNext) {

        // Toggles the components' enabled rather than interactable, so the page limits set by
        // showCards survive the 0.2 s lock.
        setButtonsEnabled (false);

        // No range check here; the bounds come from the Prev and Next interactable state.
        currentPage += prevOrNext;

        showCards (currentPage);

        updateIngicator ();

        var sequence = DOTween.Sequence ();
        sequence.AppendInterval (0.2f);
        sequence.AppendCallback (() => {
            setButtonsEnabled (true);
        } );
        DarkroomController.Instance.JoinTween (sequence);
    }

    void setButtonsEnabled(bool e) {
        NextButton.enabled = e;
        PrevButton.enabled = e;
    }

    public void ClickCloseButton() {

        // Marks every card in the set as seen, so NewMark stays off for these ids next time.
        FlagManager.Instance.SetFlag(
            cardsData.Select(c => c.Id).ToArray()
            , FlagManager.Kind.DarkRoom);

        var blackSequence = DOTween.Sequence ();
        var closeSequence = DOTween.Sequence ();

        blackSequence.PrependCallback (() => {
            BlackOutForwerd.gameObject.SetActive (true);
        } );

        closeSequence
            .Join(DOTween.ToAlpha(() => BlackOutForwerd.color,
                                  color => BlackOutForwerd.color = color,
                                  1f, 0.5f))
            .Join(ViewCardsCanvasGroup.DOFade(0f, 0.5f));

        blackSequence.Append (closeSequence);

        // The controller receives the fade-out sequence instead of it being joined here.
        DarkroomController.Instance.CloseLotSkip (blackSequence);
    }

    //CloseMenuが閉じた時に全部リセット
    public void ResetUI() {
        currentPage = 0;
        cardsData = null;
        // The background starts clear and the front starts opaque, which is what Show's fades
        // expect.
        BlackOutBg.color = new Color (0f, 0f, 0f, 0f);
        BlackOutForwerd.color = new Color(0f,0f,0f,1f);
        BlackOutBg.gameObject.SetActive (false);
        BlackOutForwerd.gameObject.SetActive (false);
        Viewer.gameObject.SetActive (false);
        CardObjects.SetActive (false);
    }
}
