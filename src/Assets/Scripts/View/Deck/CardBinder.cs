/*
 * Shows a paged binder of card groups (card ID mapped to its inventory entries) on a fixed set of
 * card slot objects, in either an edit mode with 8 slots per page or a craft mode with 12. Data
 * arrives through setCardsData, is filtered through CardFilter and sorted by ID into
 * filteredCards, and then one page of it is written onto the slots by showCurrentCards. Add,
 * Delete and PopCard change binderCards and refresh the count text of a visible slot through
 * UpdateCount and IndexOf. BinderCache memoizes per-card counts and new-mark flags across these
 * calls and is emptied in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardBinder : MonoBehaviour
{

    /// <summary>
    /// Slots per page for each mode; every paging, slot-index and button calculation divides by the
    /// value for currentMode.
    /// </summary>
    private readonly Dictionary<Mode, int> CardsMaxNumInPage = new Dictionary<Mode, int>(){
        {Mode.Edit, 8},
        {Mode.Craft, 12}
    };


    public enum Mode
    {
        Edit,
        Craft
    }

    private readonly Vector3 CardsBasePosition = new Vector3(-613.5F, 174.2F, -1.5F);
    private readonly Quaternion CardsQuaternion = Quaternion.Euler(90F, 180F, 0F);
    private readonly Vector3 CardsScale = new Vector3(0.62F, 0.3F, 0.62F);
    private readonly float CardsOffsetX = 244;
    private readonly float CardsOffsetY = -342.4F;
    private readonly Quaternion FramesQuaternion = Quaternion.Euler(0, 0, 0);
    private List<GameObject> prevCards = new List<GameObject>();
    [SerializeField]
    private List<Card> _currentCards = new List<Card>();
    private int currentCardsLength;
    private List<GameObject> nextCards = new List<GameObject>();

    private List<KeyValuePair<int, List<CardInventory>>> binderCards = new List<KeyValuePair<int, List<CardInventory>>>(); // 一箇所でbinderCardsを処理するため、別の変数に格納する
    private List<KeyValuePair<int, List<CardInventory>>> filteredCards = new List<KeyValuePair<int, List<CardInventory>>>(); // フィルターされたカード
    private Canvas mainCanvas;
    private int currentPage = 0;
    private Button prevPageButton;
    private Button nextPageButton;
    private GameObject dragCard;
    private Mode currentMode = Mode.Edit;

    /// <summary>
    /// In craft mode a new list is built on each get, taking _currentCards in the order 0-3, 8-9,
    /// 4-7, 10-11, so slot i of a page maps to a reordered object; this needs at least 12
    /// serialized cards. In edit mode the list itself is returned in order.
    /// </summary>
    public List<Card> CurrentCards {
        get {
            if(currentMode == Mode.Craft) {
                return _currentCards.GetRange(0, 4).Concat(_currentCards.GetRange(8, 2)).Concat(_currentCards.GetRange(4, 4)).Concat(_currentCards.GetRange(10, 2)).ToList();
            } else {
                return _currentCards;
            }
        }

        set { }
    }

    void Awake()
    {
        BinderCache.ClearAll();
        prevPageButton = GameObject.Find("PrevPageButton").GetComponent<Button>();
        nextPageButton = GameObject.Find("NextPageButton").GetComponent<Button>();
        mainCanvas = GameObject.Find("MainCanvas").gameObject.GetComponent<Canvas>();


        // Every slot gets the click handler once here, and slots from index 8 up start hidden
        // because edit mode shows only 8.
        for (int i = 0; i < _currentCards.Count; i++)
        {
            _currentCards[i].ClickCardEvent += clickCardEventHandler;
            _currentCards[i].CardFader.SetShader(CardFader.Type.Fade);
            if (i > CardsMaxNumInPage[Mode.Edit] - 1)
                _currentCards[i].gameObject.SetActive(false);
        }
    }

    private void clickCardEventHandler(object sender, EventArgs e)
    {
        var card = (Card)sender;
        DeckEditController.Instance.ShowCardInfo(card.ID);
    }

    void Start()
    {
        // Goes through CurrentCards, so in craft mode the slots are visited in the reordered
        // sequence.
        foreach (var card in CurrentCards)
        {
            card.SetBasePosition();
            card.Holder = Card.CardHolder.Binder;
        }
    }

    public void setCardsData(List<KeyValuePair<int, List<CardInventory>>> binder)
    {
        this.binderCards = binder;

        filteringCards();
        showCurrentCards();
        setButtonEnable();
    }

    private void filteringCards()
    {
        // フィルタ
        if(currentMode == Mode.Edit)
            filteredCards = CardFilter.Instance.EditModeFiltering(binderCards);
        else
            filteredCards = binderCards;

        // Both modes pass through the general filter and then get an ascending sort by card ID, so
        // page contents follow ID order.
        filteredCards = getSortedCards(CardFilter.Instance.Filtering(filteredCards));
    }

    // フィルタが変更された
    public void UpdateCardFilter() {
        // change card filter
        filteringCards();
        showCurrentCards(currentPage);

        // デッキ編集の左右ページングボタンの表示・非表示
        setButtonEnable();
    }

    // 現在のページを再表示させる
    public void ShowCurrentCards() {
        showCurrentCards(currentPage);
    }

    // page:任意のページを表示させる時に指定する
    private void showCurrentCards(int page = 0) {
        // Integer division on count minus one gives the last page index, e.g. 20 cards at 8 per
        // page gives 19 / 8 = 2, so pages 0 to 2; with 0 cards, -1 / 8 truncates to 0.
        int maxPage = (filteredCards.Count - 1) / CardsMaxNumInPage[currentMode]; // 切り捨てするため-1
        // The clamp tests the stored currentPage rather than the page argument, so the argument is
        // used only when the stored page is within range.
        if(currentPage > maxPage) {
            currentPage = maxPage;
        } else {
            currentPage = page;
        }

        // 現在のページのカード数を計算
        currentCardsLength = filteredCards.Count - currentPage * CardsMaxNumInPage[currentMode];
        if (currentCardsLength > CardsMaxNumInPage[currentMode])
        {
            currentCardsLength = CardsMaxNumInPage[currentMode];
        }

        for (int i = 0; i < CardsMaxNumInPage[currentMode]; i++)
        {
            if (i < currentCardsLength)
            {
                // 使用可能なカード数を格納する
                CurrentCards[i].gameObject.SetActive(true);
                // Converts the slot number to a position in filteredCards, e.g. slot 3 on page 2
                // in edit mode reads item 19.
                KeyValuePair<int, List<CardInventory>> card_ci = filteredCards[i + currentPage * CardsMaxNumInPage[currentMode]];
                updateCardObject(CurrentCards[i], card_ci);
                CurrentCards[i].CardFader.SetAlpha(1);
            }
            else
            {
                CurrentCards[i].gameObject.SetActive(false);
            }
        }
    }

    private void updateCardObject(Card card, KeyValuePair<int, List<CardInventory>> ciList) {
        int cardId = ciList.Key;
        card.SetCard(cardId);
        card.NumText.gameObject.SetActive(true);
        int count;
        CardShader.Type type = CardShader.Type.Normal;

        // Craft mode counts through the cache: 0 owned gives the OldBlue shader; owned no more
        // than the deck maximum or the builder count gives grayscale; otherwise normal. Slots stay
        // clickable in every case.
        if(currentMode == Mode.Craft) {
            card.TouchMode = Card.CardTouchMode.Clickable;
            count = BinderCache.GetCardsNumInInventories(cardId);
            if(count == 0) {
                type = CardShader.Type.OldBlue;
            } else if(count <= BinderCache.GetCardsMaxNumInDecks(cardId) || count <= DeckEditController.Instance.GetCountInBuilder(cardId)){
                type = CardShader.Type.GrayScale;
            }
        } else {
            // Edit mode counts the group's own entries; an empty group is grayed and only
            // clickable, otherwise the card can be picked up.
            count = ciList.Value.Count;
            if(count == 0) {
                type = CardShader.Type.GrayScale;
                card.TouchMode = Card.CardTouchMode.Clickable;
            } else {
                card.TouchMode = Card.CardTouchMode.Pickup;
            }
        }
        
        card.NumText.text = "x" + count;
        card.CardShader.SetShader(type);
        card.NewMark.gameObject.SetActive(BinderCache.isNewCard(cardId));
    }

    public List<int> GetLookedCardIds() {
        return BinderCache.GetLookedCardIds();
    }

    
    /// <summary>
    /// Per-card-ID memo tables filled lazily on the first request for each ID; later requests
    /// return the stored value until DeleteCache or ClearAll drops it.
    /// </summary>
    public static class BinderCache
    {
        private static Dictionary<int, bool> newMarkCache = new Dictionary<int, bool>();
        private static Dictionary<int, int> cardsMaxNumInDecksCache = new Dictionary<int, int>();
        private static Dictionary<int, int> cardsNumInInventories = new Dictionary<int, int>();

        public static int GetCardsNumInInventories(int cardId) {
            if(!cardsNumInInventories.ContainsKey(cardId)) { cardsNumInInventories[cardId] = CardInventory.GetCardCount(cardId); }
            return cardsNumInInventories[cardId];
        }

        public static int GetCardsMaxNumInDecks(int cardId) {
            if(!cardsMaxNumInDecksCache.ContainsKey(cardId)) { cardsMaxNumInDecksCache[cardId] = Player.Instance.Avatar.GetCardsMaxNumInDecks(cardId); }
            return cardsMaxNumInDecksCache[cardId];
        }

        public static bool isNewCard(int cardId) {
            // True only for a card ID present in the inventory that has no card flag in
            // FlagManager.
            if(!newMarkCache.ContainsKey(cardId)) { newMarkCache[cardId] = CardInventory.GetAllCardsIds().Contains(cardId) && !FlagManager.Instance.HasFlag(cardId, FlagManager.Kind.Card);}
            return newMarkCache[cardId];
        }

        public static List<int> GetLookedCardIds() {
            // Returns IDs whose cached flag is true, which covers only cards that have been asked
            // about through isNewCard, i.e. ones written to a slot.
            return newMarkCache.Where(c => c.Value).Select(c => c.Key).ToList();
        }

        /// <summary>
        /// Drops only the count entries; the new-mark entry stays until ClearAll.
        /// </summary>
        public static void DeleteCache(int cardId) {
            cardsMaxNumInDecksCache.Remove(cardId);
            cardsNumInInventories.Remove(cardId);
        }

        public static void ClearAll() {
            newMarkCache = new Dictionary<int, bool>();
            cardsMaxNumInDecksCache = new Dictionary<int, int>();
            cardsNumInInventories = new Dictionary<int, int>();
        }
    }

    public CardInventory PopCard(int cardId) {
        // Takes the first inventory entry of the group; the ID must have a group with at least one
        // entry, since Find yields a null list for an unknown ID.
        var cardInv = binderCards.Find(kv => kv.Key == cardId).Value;
        var top = cardInv[0];
        cardInv.RemoveAt(0);
        UpdateCount(top.Card.Id);
        return top;
    }

    public List<CardInventory> GetCardInventories(int cardId) {
        return binderCards.Find(kv => kv.Key == cardId).Value;
    }

    public void Add(CardInventory ci) {
        BinderCache.DeleteCache(ci.Card.Id);
        var cardInv = binderCards.Find(kv => kv.Key == ci.Card.Id).Value;
        if(cardInv != null) {
            cardInv.Add(ci);
        } else {
            // An ID not yet in binderCards gets a new group, but it does not appear in
            // filteredCards until the next filtering.
            binderCards.Add(new KeyValuePair<int, List<CardInventory>>(ci.Card.Id, new List<CardInventory>(){ci}));
        }
        UpdateCount(ci.Card.Id);
    }

    public void Delete(int cardId, int cardInvId, bool updateCount = true) {
        BinderCache.DeleteCache(cardId);
        var cardInv = binderCards.Find(kv => kv.Key == cardId).Value;
        // Removes every entry with the given inventory ID; passing updateCount false lets a caller
        // delete several and refresh the text once.
        cardInv.RemoveAll(ci => ci.InventoryID == cardInvId);
        if(updateCount)
            UpdateCount(cardId);
    }

    public void UpdateCount(int cardId) {
        // Skipped while the binder is inactive, because the slot text is rewritten by
        // showCurrentCards when it is shown again.
        if (!gameObject.activeInHierarchy) return;
        int idx = IndexOf(cardId);
        if (idx > -1)
        {
            // Craft mode reads the cache, which refetches after Add or Delete cleared the entry;
            // edit mode counts binderCards directly.
            if(currentMode == Mode.Craft) {
                CurrentCards[idx].NumText.text = "x" + BinderCache.GetCardsNumInInventories(cardId);
            } else {
                CurrentCards[idx].NumText.text = "x" + binderCards.Find(kv => kv.Key == cardId).Value.Count;
            }
        }
    }

    public int IndexOf(int cardId) {
        var idx = -1;
        var cardInvs = filteredCards.Find(kv => kv.Key == cardId);
        // Find returns a default pair (key 0, null list) when nothing matches, so both are checked
        // to mean not found.
        if (cardInvs.Key != 0 && cardInvs.Value != null)
        {
            idx = filteredCards.IndexOf(cardInvs);
            // Keeps the index only when it falls on the current page and turns it into a slot
            // number, e.g. index 11 on page 1 at 8 per page is in [8, 16) and gives slot 3;
            // anything else gives -1.
            idx = (currentPage * CardsMaxNumInPage[currentMode] <= idx && idx < (currentPage+1) * CardsMaxNumInPage[currentMode])? idx % CardsMaxNumInPage[currentMode] : -1;
        }
        return idx;
    }

    private List<KeyValuePair<int, List<CardInventory>>> getSortedCards(List<KeyValuePair<int, List<CardInventory>>> cards)
    {
        // IDでソートする
        var sortedCards = cards.OrderBy(c => c.Key);

        // 並び替え結果を変数に格納する
        List<KeyValuePair<int, List<CardInventory>>> result = new List<KeyValuePair<int, List<CardInventory>>>();
        foreach (var card in sortedCards)
        {
            result.Add(card);
        }

        return result;
    }

    // 前ページボタンを押した時
    public void TurnPrevPage()
    {
        // The page counter is changed before the call, so showCurrentCards both receives and
        // clamps the new value.
        showCurrentCards(--currentPage);
        setButtonEnable();
    }

    // 次ページボタンを押した時
    public void TurnNextPage()
    {
        showCurrentCards(++currentPage);
        setButtonEnable();
    }

    private void setButtonEnable()
    {
        prevPageButton.interactable = currentPage > 0;
        // Uses the same last-page formula as showCurrentCards, so the next button is disabled on
        // the last page and when the list is empty.
        nextPageButton.interactable = currentPage < (filteredCards.Count - 1) / CardsMaxNumInPage[currentMode];
    }

    public void OnBeginDrag(PointerEventData pointerEventData)
    {
        dragCard.transform.position = pointerEventData.position;
    }

    /// <summary>
    /// Only stores the mode; slots and counts follow it after the next UpdateCardFilter or
    /// setCardsData call.
    /// </summary>
    public void SwitchMode(Mode mode = Mode.Edit) {
        currentMode = mode;
    }

    public Mode GetCurrentMode() {
        return currentMode;
    }
}
