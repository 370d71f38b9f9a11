/*
 * Runs a modal panel where the player picks cards, dice colors or one of two text choices for a
 * battle effect. Each Open method stores the limits, fills the fixed SelectCard slots and slides
 * the panel in. A tap does not mark a slot directly: it sends a select or clear request to
 * BattleController, and the matching Success or Failure callback then updates the check mark, the
 * count and selectedIndexis. serverWaiting and toggleWaiting block input while a request or a page
 * animation is pending. OK hands the result to BattleController, and FinishTmpAction closes the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using TMPro;

public class CardSelector : MonoBehaviour {

    //---------public
    [SerializeField]
    TextMeshProUGUI Title;
    [SerializeField]
    TextMeshProUGUI Caption;
    [SerializeField]
    TextMeshProUGUI Counter;
    [SerializeField]
    Image UpDownButton;
    [SerializeField]
    Button LeftButton;
    [SerializeField]
    Button RightButton;
    [SerializeField]
    Button OKButton;
    [SerializeField]
    SelectCard[] SelectCards;
    /// <summary>
    /// Last entry of SelectCards, kept at zero width and zero scale and used only as the incoming
    /// card while MovePage animates a shift.
    /// </summary>
    SelectCard RestCards;

    //チョイス&サイコロ一覧
    [SerializeField]
    Image[] DiceImages = null;
    [SerializeField]
    GameObject[] ChoicesObj = null;
    [SerializeField]
    TextMeshProUGUI[] ChoicesText = null;

    //スプライト一覧
    [SerializeField]
    Sprite UpButtonSprite;
    [SerializeField]
    Sprite DownButtonSprite;
    [SerializeField]
    public Sprite NonCheckSprite;
    [SerializeField]
    public Sprite CheckSprite;

    //位置
    [SerializeField]
    float DownPos = -520f;
    [SerializeField]
    float UpPos = 0f;

    //カード幅
    [SerializeField]
    float CardWidth = 140f;

    //---------private


    //配置されているカード&サイコロ一覧
    List<int> selectedIndexis = new List<int>();
    /// <summary>
    /// Every item on offer (card IDs, dice color values, or 0 and 1 for the two choices); slot i
    /// shows entry i + pageNum.
    /// </summary>
    List<int> allCardIds = new List<int>();

    //フラグ系
    bool bUp = true;
    /// <summary>
    /// may is the most items that can be checked, must the fewest needed before OK is enabled.
    /// </summary>
    int may;
    int must;
    int selectedCount;

    //ページ関連
    int page1Max = 5;   //ページ1での表示枚数
    int pageMax;        //最大ページ数
    int pageNum;

    float moveTime = 0.2f;

    //連打ガード系
    bool serverWaiting;
    bool toggleWaiting;

    //チョイスかサイコロ（true）なのかカード（false）なのか
    bool diceAndYesNo;

    [SerializeField]
    GameObject DontTouch;

    /// <summary>
    /// Each slot takes a pooled card here; the panel then hides itself until an Open method shows
    /// it.
    /// </summary>
    void Start() {
        for (int i = 0; i < SelectCards.Length; i++) {
            SelectCards[i].SetParent(this);
        }

        gameObject.SetActive(false);
    }

    void Update() {

    }


    /// <summary>
    /// Checked first by every input handler, so taps are ignored while either flag is set.
    /// </summary>
    bool IsServerWaiting() {
        return serverWaiting || toggleWaiting;
    }

    /// <summary>
    /// チョイスの初期化
    /// </summary>
    public void InitChoices(string[] choices) {
        //有効化する候補をアクティブにしておく
        for (int i = 0; i < ChoicesObj.Length; i++) {
            ChoicesObj[i].SetActive(true);
        }

        //送られてきた候補を表示させる
        for (int i = 0; i < ChoicesText.Length && i < choices.Length; i++) {
            ChoicesText[i].text = choices[i];
        }

        //サイコロ画像は消しておく
        for (int i = 0; i < DiceImages.Length; i++) {
            DiceImages[i].gameObject.SetActive(false);
        }

        // The Open caller has just reset selectedCount to 0, so OK is enabled only when must is 0.
        OKButton.interactable = must <= selectedCount;
        Counter.text = string.Empty;
        allCardIds.Clear();
        // The two choices are stored as values 0 and 1, so IndexOf in the Success callbacks maps
        // each choice value back to its own slot.
        allCardIds.AddRange(new int[] { 0, 1 });
        selectedIndexis.Clear();
        pageNum = 0;
        pageMax = 0;

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);
        RestCards = SelectCards[SelectCards.Length - 1];
        RestCards.layoutElement.preferredWidth = 0;
        RestCards.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; i++) {
            // Choice slots are twice the card width; SetDice hides the card model so only the
            // choice objects show.
            SelectCards[i].layoutElement.preferredWidth = 280f;
            if (i < allCardIds.Count) {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                int color = allCardIds[i];
                SelectCards[i].SetDice(i, color, false);
            } else {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }

        // Preselects the second choice through the normal request path; it does nothing if a
        // request is still marked pending, because OnSelectButton returns early then.
        OnSelectButton(1);
    }

    public void InitDice(int[] colors) {
        for (int i = 0; i < ChoicesObj.Length; i++) {
            ChoicesObj[i].SetActive(false);
        }

        for (int i = 0; i < DiceImages.Length; i++) {
            DiceImages[i].gameObject.SetActive(true);
        }

        OKButton.interactable = must <= selectedCount;
        Counter.text = string.Empty;
        allCardIds.Clear();
        // If two dice share a color, IndexOf in the Success callbacks resolves to the first of
        // them.
        allCardIds.AddRange(colors);
        selectedIndexis.Clear();
        pageNum = 0;
        pageMax = 0;

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);
        RestCards = SelectCards[SelectCards.Length - 1];
        RestCards.layoutElement.preferredWidth = 0;
        RestCards.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; i++) {
            SelectCards[i].layoutElement.preferredWidth = 140f;
            if (i < allCardIds.Count) {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                int color = allCardIds[i];
                SelectCards[i].SetDice(i, color, false);
            } else {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }
    }

    public void Init(int[] ids) {

        for (int i = 0; i < ChoicesObj.Length; i++) {
            ChoicesObj[i].SetActive(false);
        }
        for (int i = 0; i < DiceImages.Length; i++) {
            DiceImages[i].gameObject.SetActive(false);
        }



        // Refreshes OK and the counter using the selectedCount that Open has just reset.
        UpdateSelectCount();
        allCardIds.Clear();

        allCardIds.AddRange(ids);

        selectedIndexis.Clear();
        pageNum = 0;
        // With 3 cards pageMax is 0 and the right button stays hidden; with 7 cards it is 2.
        pageMax = Mathf.Max(allCardIds.Count - page1Max, 0);

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(pageMax != 0);
        RestCards = SelectCards[SelectCards.Length - 1];
        RestCards.layoutElement.preferredWidth = 0;
        RestCards.Scaler.transform.localScale = Vector3.zero;

        for (int i = 0; i < SelectCards.Length; i++) {
            SelectCards[i].layoutElement.preferredWidth = 140f;
            if (i < allCardIds.Count) {
                SelectCards[i].layoutElement.gameObject.SetActive(true);
                int cardId = allCardIds[i];
                SelectCards[i].SetCard(i, cardId, false);
            } else {
                SelectCards[i].layoutElement.gameObject.SetActive(false);
            }
        }


    }

    /// <summary>
    /// Adding is allowed only while below may; removing (bAdd false) is always allowed.
    /// SelectCard.Select asks this before toggling.
    /// </summary>
    public bool IsAddSelect(bool bAdd = true) {
        return selectedCount < may || bAdd == false;
    }

    /// <summary>
    /// i is +1 or -1, coming from SelectCard.Select.
    /// </summary>
    public void AddSelect(int i) {
        selectedCount += i;
        UpdateSelectCount();
    }

    /// <summary>
    /// 選択中のカウント表示
    /// </summary>
    public void UpdateSelectCount() {
        OKButton.interactable = must <= selectedCount;

        // When exactly one item is required the counter is blank; otherwise it shows the count
        // against may.
        if (must != 1) {
            Counter.text = string.Format(ConstPhrase.SelectedCount, selectedCount, may);
        } else {
            Counter.text = string.Empty;
        }
    }

    /// <summary>
    /// Plays a one-card shift: RestCards grows in at one end while the slot at the other end
    /// shrinks, then every slot is rebound for the new pageNum and RestCards is hidden again.
    /// pageNum must already hold its new value. Input stays blocked until the last callback.
    /// </summary>
    public void MovePage(bool bDirRight) {
        SelectCard RemoveCard;

        serverWaiting = true;
        RightButton.interactable = false;
        LeftButton.interactable = false;

        RestCards.layoutElement.preferredWidth = 0;
        RestCards.Scaler.transform.localScale = Vector3.zero;
        // True comes from OnLeftButton: the new first card, at index pageNum, enters at the front,
        // and the last visible slot (Length - 2) shrinks away.
        if (bDirRight) {
            int cardIndex = pageNum;
            RestCards.layoutElement.transform.SetSiblingIndex(0);
            RestCards.SetCard(0, allCardIds[cardIndex], selectedIndexis.Contains(cardIndex));
            RemoveCard = SelectCards[SelectCards.Length - 2];
        } else {
            // From OnRightButton the new last card enters at the end; with pageNum now 1 that is
            // index 1 + 5 - 1 = 5, and slot 0 shrinks.
            int cardIndex = pageNum + page1Max - 1;
            RestCards.layoutElement.transform.SetSiblingIndex(10);
            RestCards.SetCard(0, allCardIds[cardIndex], selectedIndexis.Contains(cardIndex));
            RemoveCard = SelectCards[0];
        }

        var sequence = DOTween.Sequence();
        // All four tweens run together over moveTime; 100 is a slot's full Scaler scale, the same
        // value the rebind restores.
        sequence.Join(RestCards.Scaler.DOScale(100, moveTime));
        sequence.Join(DOTween.To(() => RestCards.layoutElement.preferredWidth, (n) => RestCards.layoutElement.preferredWidth = n, CardWidth, moveTime));
        sequence.Join(RemoveCard.Scaler.DOScale(0, moveTime));
        sequence.Join(DOTween.To(() => RemoveCard.layoutElement.preferredWidth, (n) => RemoveCard.layoutElement.preferredWidth = n, 0, moveTime));

        sequence.AppendCallback(() => {
            // The spare slot is left out here; each shown slot gets back the scale and width the
            // tween took away, and its check mark is read from selectedIndexis.
            for (int i = 0; i < SelectCards.Length - 1; i++) {

                if (i + pageNum < allCardIds.Count) {
                    SelectCards[i].layoutElement.gameObject.SetActive(true);

                    int j = i + pageNum;
                    int cardId = allCardIds[j];
                    SelectCards[i].SetCard(j, cardId, selectedIndexis.Contains(j));
                    SelectCards[i].Scaler.localScale = Vector3.one * 100;
                    SelectCards[i].layoutElement.preferredWidth = CardWidth;
                } else {
                    SelectCards[i].layoutElement.gameObject.SetActive(false);
                }
            }
            RestCards.layoutElement.preferredWidth = 0;
            RestCards.Scaler.transform.localScale = Vector3.zero;
        });

        sequence.AppendCallback(() => {
            RightButton.interactable = true;
        });
        sequence.AppendCallback(() => {
            LeftButton.interactable = true;
        });

        sequence.AppendCallback(() => {
            // Cleared last, after both buttons are interactable again.
            serverWaiting = false;
        });
    }

    /// <summary>
    /// モーダルの表示・チョイス・サイコロの初期化を受け取る
    /// </summary>
    ///<param name="powerID">効果ID</param>
    public void OpenChoices(string[] texts, int may, int must, int powerID) {
        BattleController.Instance.IsCardSelectorOpened = true;
        diceAndYesNo = true;
        Title.text = ConstPhrase.ChoicesSelectTitle;
        // The gesture shutdown is queued through BattleController.AddFunc rather than run
        // directly.
        BattleController.Instance.AddFunc(() => InputGestureManager.Instance.AllOff("CardSelector:Open"));

        // Limits and the zero count are set before InitChoices, which reads them for the OK
        // button.
        this.may = may;
        this.must = must;
        selectedCount = 0;
        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        InitChoices(texts);

        UpDownButton.sprite = DownButtonSprite;
        // Always opens raised, showing the down-arrow sprite.
        transform.DOLocalMoveY(UpPos, 0.01f);

        serverWaiting = false;
        gameObject.SetActive(true);
        // Grows back from the zero Y scale that Close leaves behind.
        transform.DOScaleY(1f, 0.2f);
    }

    /// <summary>
    /// モーダルの表示・チョイス・サイコロの初期化を受け取る
    /// </summary>
    public void OpenChoiceDice(int[] colors, int may, int must, int powerID) {
        BattleController.Instance.IsCardSelectorOpened = true;
        diceAndYesNo = true;
        Title.text = ConstPhrase.DiceColorSelectTitle;
        BattleController.Instance.AddFunc(() => InputGestureManager.Instance.AllOff("CardSelector:Open"));

        this.may = may;
        this.must = must;
        selectedCount = 0;
        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        InitDice(colors);

        UpDownButton.sprite = DownButtonSprite;
        transform.DOLocalMoveY(UpPos, 0.01f);

        serverWaiting = false;
        gameObject.SetActive(true);
        transform.DOScaleY(1f, 0.2f);
    }

    /// <summary>
    /// 表示ボタン。山札・捨て札の表示
    /// </summary>
    public void Open(int[] ids, int may, int must, int powerID) {
        BattleController.Instance.IsCardSelectorOpened = true;
        diceAndYesNo = false;
        Title.text = ConstPhrase.CardSelectTitle;

        // A may of 0 means no limit, so every offered card can be checked; Caption still receives
        // the caller's original value.
        this.may = may == 0 ? ids.Length : may;
        this.must = must;
        selectedCount = 0;
        Caption.text = ConstPhrase.GetSelectPhrase(powerID, may, must);

        Init(ids);

        UpDownButton.sprite = DownButtonSprite;
        transform.DOLocalMoveY(UpPos, 0.01f);

        serverWaiting = false;
        gameObject.SetActive(true);
        transform.DOScaleY(1f, 0.2f);
    }

    /// <summary>
    /// Collapses vertically over 0.2s, then deactivates and clears IsCardSelectorOpened; the caller
    /// gets the tween to wait on.
    /// </summary>
    public Tween Close() {
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOScaleY(0f, 0.2f).OnComplete(() => {
            gameObject.SetActive(false);
            BattleController.Instance.IsCardSelectorOpened = false;
        }));
        return sequence;
    }

    public void OnUpDownButton() {
        if (IsServerWaiting()) {
            return;
        }

        // When raised, the panel moves to DownPos and battle gestures are turned on so the field
        // can be used; when lowered, it moves back up and gestures are turned off.
        UpDownButton.sprite = bUp ? UpButtonSprite : DownButtonSprite;
        transform.DOLocalMoveY(!bUp ? UpPos : DownPos, 0.1f);
        bUp = !bUp;
        if (bUp) {
            InputGestureManager.Instance.AllOff(string.Empty);
        } else {
            InputGestureManager.Instance.AllOn(string.Empty);
        }
        Sound.PlaySe(Sound.SE.Select1);
    }

    public void OnLeftButton() {
        if (IsServerWaiting()) {
            return;
        }
        // Decremented before MovePage, which needs the new first index; the left button hides at
        // position 0.
        pageNum--;
        if (pageNum == 0) {
            LeftButton.gameObject.SetActive(false);
        }
        RightButton.gameObject.SetActive(true);
        MovePage(true);
        Sound.PlaySe(Sound.SE.CardDealShort1);
    }

    public void OnRightButton() {
        if (IsServerWaiting()) {
            return;
        }
        // The right button hides once pageNum reaches pageMax: with 8 cards, pageNum 3 shows cards
        // 3 to 7.
        pageNum++;
        if (pageNum == pageMax) {
            RightButton.gameObject.SetActive(false);
        }
        LeftButton.gameObject.SetActive(true);
        MovePage(false);
        Sound.PlaySe(Sound.SE.CardDealShort1);
    }

    /// <summary>
    /// idx is a slot index. A checked slot sends a clear request. When one item must be picked from
    /// two and one is already checked, the tap swaps: it clears that one and selects the tapped
    /// one. Otherwise a select request goes out, and SelectCard.Select checks it against may when
    /// the success comes back.
    /// </summary>
    public void OnSelectButton(int idx) {
        if (IsServerWaiting()) {
            return;
        }
        Sound.PlaySe(Sound.SE.Select1);
        serverWaiting = true;

        if (SelectCards[idx].Selected) {
            ClearCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        } else if (must == 1 && selectedCount == must && allCardIds.Count == 2) {
            toggleWaiting = true;
            // selectedIndexis[0] is an item position used here as a slot index, which matches
            // because two items never page.
            ClearCardCheck(SelectCards[selectedIndexis[0]].ID, SelectCards[selectedIndexis[0]].idx);
            SelectCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        } else {
            SelectCardCheck(SelectCards[idx].ID, SelectCards[idx].idx);
        }
    }

    public void OnOKButton() {
        if (IsServerWaiting()) {
            return;
        }

        Sound.PlaySe(Sound.SE.Select4);

        if (diceAndYesNo) {
            BattleController.Instance.FinishTmpSelectChoice();
        } else {
            BattleController.Instance.FinishTmpSelectCard();
        }

        // Set after the finish call, so no further input is taken until FinishTmpAction.
        serverWaiting = true;
    }

    /// <summary>
    /// 選択の開始
    /// </summary>
    public void StartSelectCard(int[] card_id, int mayNum, int mustNum, int powerID) {
        Open(card_id, mayNum, mustNum,powerID);
    }

    public void StartSelectDice(int[] colors, int mayNum, int mustNum, int powerID) {
        OpenChoiceDice(colors, mayNum, mustNum,powerID);
    }

    public void StartSelectChoicese(string[] texts, int mayNum, int mustNum, int powerID) {
        OpenChoices(texts, mayNum, mustNum,powerID);
    }

    /// <summary>
    /// Dice and choices are identified by value alone, cards by ID plus position.
    /// </summary>
    public void SelectCardCheck(int cardID, int idx) {
        if (diceAndYesNo) {
            BattleController.Instance.SelectSelectChoice(cardID);
        } else {
            BattleController.Instance.SelectTmpCard(cardID, idx);
        }
    }

    public void ClearCardCheck(int cardID, int idx) {
        if (diceAndYesNo) {
            BattleController.Instance.ClearSelectChoice(cardID);
        } else {
            BattleController.Instance.ClearTmpCard(cardID, idx);
        }
    }

    //成功したら色とOKボタン
    public void SelectTmpCardSuccess(int cardID, int index) {
        // In dice and choice mode the reported value is turned back into its position in
        // allCardIds.
        if (diceAndYesNo) {
            index = allCardIds.IndexOf(index);
        }
        selectedIndexis.Add(index);
        int localIndex = index - pageNum;
        // The slot is toggled only if the item is currently shown; selectedIndexis is updated
        // anyway, so a later rebind shows the mark.
        if (0 <= localIndex && localIndex < SelectCards.Length) {
            SelectCards[localIndex].Select();
        }

        serverWaiting = false;
        // In a swap, the clear succeeds first and leaves the count at 0, so toggleWaiting stays
        // set; the select then brings the count to must and releases it.
        if (toggleWaiting) {
            toggleWaiting = !(must == selectedCount);
        }
    }

    public void SelectTmpCardFailure(int cardID, int index) {
        serverWaiting = false;
        if (toggleWaiting) {
            toggleWaiting = false;
        }
        // A rejected select is followed by a clear request for the same item.
        ClearCardCheck(cardID, index);
    }

    public void ClearTmpCardSuccess(int cardID, int index) {
        if (diceAndYesNo) {
            index = allCardIds.IndexOf(index);
        }
        selectedIndexis.Remove(index);
        int localIndex = index - pageNum;
        if (0 <= localIndex && localIndex < SelectCards.Length) {
            // Select toggles, so on a checked slot it unchecks the slot and lowers selectedCount.
            SelectCards[localIndex].Select();
        }

        serverWaiting = false;
    }

    public void ClearTmpCardFailure(int cardID, int index) {
        serverWaiting = false;
        if (toggleWaiting) {
            toggleWaiting = false;
        }
    }

    //終わったら解除
    public Tween FinishTmpAction() {
        // Both guards are cleared so the next Open starts with input enabled.
        serverWaiting = false;
        if (toggleWaiting) {
            toggleWaiting = false;
        }

        return Close();
    }
}

/// <summary>
/// One slot of the selector: its layout and scale objects, a pooled card for display, and the item
/// it shows (ID is a card ID or a dice or choice value, idx its position in allCardIds).
/// </summary>
[System.Serializable]
public class SelectCard {

    CardSelector parent;

    public int ID;
    public int idx;
    public bool Selected;
    public LayoutElement layoutElement;
    public RectTransform Scaler;
    Card card;
    public SpriteRenderer Check;

    public void Select() {
        // Unchecking always goes through; checking only while the parent is below may. The parent
        // count follows each toggle.
        if (parent.IsAddSelect(Selected == false) == true) {
            Selected = !Selected;
            Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
            parent.AddSelect(Selected == true ? 1 : -1);
        }
    }

    /// <summary>
    /// Must run before SetCard or SetDice, which use card and parent. The pooled card moves to the
    /// UI layer, ignores touch, and is parented under Scaler with its own local scale kept and a
    /// rotation that turns it to the UI.
    /// </summary>
    public void SetParent(CardSelector p) {
        parent = p;
        card = CardPoolManager.Instance.GetFreeCard();
        Vector3 scale = card.transform.localScale;
        card.gameObject.SetLayer(LayerMask.NameToLayer("UI"));
        card.Holder = Card.CardHolder.Select;
        card.TouchMode = Card.CardTouchMode.Ignore;
        card.transform.SetParent(Scaler, false);
        card.transform.localScale = scale;
        card.transform.localEulerAngles = new Vector3(90, 180, 0);
        card.SetShowParamSelect();
    }

    public void SetCard(int index, int id, bool check) {
        idx = index;
        ID = id;
        card.SetCard(id);
        card.SetShowParamSelect();
        card.gameObject.SetActive(true);
        Selected = check;
        Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
    }

    public void SetDice(int index, int id, bool check) {
        idx = index;
        ID = id;
        // Only the card model is hidden; the panel toggles the dice and choice objects itself.
        card.gameObject.SetActive(false);
        Selected = check;
        Check.sprite = Selected ? parent.CheckSprite : parent.NonCheckSprite;
    }
}
