/*
 * Shows an enlarged picked card together with a paged grid of dropped cards. Init attaches
 * FeaturedButton components for close, previous and next, then starts the panel hidden. Open
 * tweens the picked card to the featured slot, fills the first page and shows the panel. Prev and
 * Next step through pages via SetPageData, and Close hides the panel and tweens the picked card
 * back to normal scale. One page holds as many ids as there are dropedCards slots.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeaturedCardView : MonoBehaviour
{
    [SerializeField]
    private Card featuredCard;
    [SerializeField]
    private Card[] dropedCards;
    [SerializeField]
    private GameObject closeButon;
    [SerializeField]
    private GameObject prevButon;
    [SerializeField]
    private GameObject nextButon;

    /// <summary>
    /// Pages are zero-based, and maxPageIdx holds the last valid page index, not the page count.
    /// </summary>
    private int pageIdx;
    private int maxPageIdx;
    private Card pickCard;

    private List<int> dropedCardIds = new List<int>();

    public void Init()
    {
        foreach(var card in dropedCards)
        {
            card.SetBasePosition();
        }
        // Each call adds another FeaturedButton and another handler, so Init is meant to run once
        // per view.
        closeButon.AddComponent<FeaturedButton>().OnButton = Close;
        prevButon.AddComponent<FeaturedButton>().OnButton = Prev;
        nextButon.AddComponent<FeaturedButton>().OnButton = Next;
        // Starts hidden; when no card has been picked yet, Close queues no tween.
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        
        if (pickCard != null)
        {
            var seq = DOTween.Sequence();
            // GestureUpHandler runs first and the joined scale tween starts at the same point;
            // pickCard is cleared only after the 0.2 s scale back to one ends.
            seq.AppendCallback(() => { pickCard.GestureUpHandler(); });
            seq.Join(pickCard.cardObject.transform.DOScale(Vector3.one,0.2f));
            seq.AppendCallback(() => { pickCard = null; });
            BattleController.Instance.AddTween(seq);
        }
        
    }
    private void Prev()
    {
        if(pageIdx != 0)
        {
            pageIdx--;
            SetPageData(pageIdx);
        }
    }
    private void Next()
    {
        if (pageIdx != maxPageIdx)
        {
            pageIdx++;
            SetPageData(pageIdx);
        }
    }

    public void Open(Card card, int[] dropedCardIDs)
    {
        pickCard = card;
        dropedCardIds.Clear();
        dropedCardIds.AddRange(dropedCardIDs);
        pageIdx = 0;
        featuredCard.SetCard(pickCard.CardData.Id);
        featuredCard.SetShowParamCheck();
        featuredCard.TouchMode = Card.CardTouchMode.Ignore;

        var seq = DOTween.Sequence();
        // The picked card grows to the featured slot's parent scale while moving to its position,
        // both over 0.2 s.
        seq.Append(pickCard.cardObject.transform.DOScale(featuredCard.transform.parent.localScale, 0.2f));
        seq.Join(pickCard.transform.DOMove(featuredCard.transform.parent.position, 0.2f));
        seq.AppendCallback(() => {
            prevButon.SetActive(false);
            nextButon.SetActive(false);
            gameObject.SetActive(true);
            pageIdx = 0;
            // Integer division already floors: 7 ids in 3 slots gives (7-1)/3 = 2, so pages 0 to
            // 2. With 3 ids it gives 0 and the next button stays hidden; with no ids, -1/3
            // truncates to 0.
            maxPageIdx = Mathf.FloorToInt((dropedCardIDs.Length - 1) / dropedCards.Length);
            if (maxPageIdx > 0)
            {
                nextButon.SetActive(true);
            }
        });
        // Once the panel is shown, the picked card snaps back to unit scale almost at once.
        seq.Append(pickCard.cardObject.transform.DOScale(Vector3.one, 0.001f));
        SetPageData(pageIdx);
        BattleController.Instance.AddTween(seq);
    }

    private void SetPageData(int pageIdx)
    {
        for(var i = 0; i < dropedCards.Length; ++i)
        {
            dropedCards[i].gameObject.SetActive(false);
        }

        this.pageIdx = pageIdx;
        var start = dropedCards.Length * pageIdx;
        var count = Mathf.Min(dropedCardIds.Count, dropedCards.Length);
        // Only a last page after the first can be partial: with 7 ids and 3 slots, page 2 starts
        // at index 6 with count 7-6 = 1. Page 0 takes at most one slot-count of ids.
        if (pageIdx != 0 && pageIdx == maxPageIdx)
        {
            count = dropedCardIds.Count - dropedCards.Length * pageIdx;
        }
        var sampleCardIds = dropedCardIds.GetRange(start,count).ToArray();

        for(var i = 0; i < Mathf.Min(dropedCards.Length,sampleCardIds.Length); ++i)
        {
            dropedCards[i].gameObject.SetActive(true);
            dropedCards[i].SetCard(sampleCardIds[i]);
            dropedCards[i].SetShowParamCheck();
            // Dropped cards respond with the large-feature touch mode, while the featured card
            // itself ignores touches.
            dropedCards[i].TouchMode = Card.CardTouchMode.LargeFeature;
        }

        // Arrows follow the page bounds: previous is hidden on page 0 and next on the last page.
        prevButon.SetActive(pageIdx != 0);
        nextButon.SetActive(pageIdx != maxPageIdx);
    }
}
