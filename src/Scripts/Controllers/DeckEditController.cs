/*
 * Runs the deck-editing screen. On start it loads the deck chosen on the selection screen and
 * splits its cards into three segments held by a BuilderParamRef. The deck cards go to the
 * builder, and the other owned cards go to the binder. Card moves, filter changes, crafting and
 * surplus decomposition are passed on to the panels or to LobbyController and LobbyServer, and
 * server replies come back through the result and event handlers. Saving first checks the deck
 * size and character count, then creates or updates the deck on the server. Scene changes are
 * queued onto Commands instead of being run at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;

public class DeckEditController : BaseController
{
    public CardBinder Binder;
    public DeckBuilder Builder;
    public ColorFilterPanel ColorFilter;
    public PriceFilterPanel PriceFilter;
    public InitialFilterPanel InitialFilter;

    /// <summary>
    /// Set in Start so other components can reach the live controller through Instance.
    /// </summary>
    private static DeckEditController instance;
    public static DeckEditController Instance { get { return instance; } }

    public DeckNameEditor NameEditor;
    public DeleteDeckButton DeleteButton;
    private int deckId;
    public UnityEngine.UI.Button BackButton;
    public UnityEngine.UI.Button SaveButton;
    public CardInfo CardInfo;
    public ChaosiumViewer ChaosiumViewer;
    public Camera UICamera;
    private readonly int DeckSize = 24;

    private bool dragging = false; // ドラッグ DropLayer に用意しても動かせる気がしないので、C++的なグローバル変数で持つ
    public bool Dragging { get { return dragging; } set { dragging = value; } }
    /// <summary>
    /// Computed once, from the screen width at the moment the class is first initialized, so later
    /// resolution changes are not reflected.
    /// </summary>
    public static readonly float DropDeckX = Screen.width * 0.695f;

    /// <summary>
    /// Read from the player's avatar when this controller object is constructed, before Start runs.
    /// </summary>
    public Dictionary<int, List<CardInventory>> allCardList = Player.Instance.Avatar.Cards;
    // サーバーから取得したデッキに存在するカードのリスト
    private List<CardInventory> currentDeckInvList;
    // サーバーから取得した所持カードのリストから、デッキに存在するカードを取り除いたカードinvデータのリスト
    private List<KeyValuePair<int, List<CardInventory>>> currentRemainInvDic;
    private Dictionary<int, int> deckCardList = new Dictionary<int, int>();
    private Dictionary<int, List<GameObject>> deckCardObjectList = new Dictionary<int, List<GameObject>>();
    private int currentDeckIndex;

    private GameObject cb;
    private BuilderParamRef builderParamRef;

    void Start()
    {
        Sound.SwitchBgm(Sound.BGM.DeckEdit);
        InputGestureManager.Instance.CurrentCamera = UICamera;
        InputGestureManager.Instance.AllOn();
        instance = this;
        // The index stored by DeckSelectController; -1 means the user picked the new-deck slot.
        currentDeckIndex = DeckSelectController.SelectedDeckIndex;

        ChaosiumViewer.SetValues(Player.Instance.Avatar.ChaosiumWhite, Player.Instance.Avatar.ChaosiumGreen, Player.Instance.Avatar.ChaosiumBlue,
            Player.Instance.Avatar.ChaosiumRed, Player.Instance.Avatar.ChaosiumYellow);

        reloadCurrentDeck();
    }

    private bool hasChanged() { return Builder.hasChanged(); }

    /// <summary>
    /// 戻るボタンを押した際の挙動
    /// </summary>
    public void BackButtonClickHandler() {
        Debugger.LogRed("+++++++++++++++++++++");
        Sound.PlaySe(Sound.SE.Button1);

        // Disabled so repeated presses do nothing while the dialog or scene change is pending;
        // SetInteractableSaveButton turns it back on.
        BackButton.enabled = false;
        if (hasChanged())
        {
            // Yes runs the same validation as the save button, so an incomplete deck still asks
            // for confirmation; No drops the changes and leaves.
            Alerter.Instance.Show(
                ConstPhrase.DeckSaveAskMessage,
                Alerter.Buttons.YesNo,
                saveOrAsk,
                () => instance.Commands += () => GotoSelectScene());
        }
        else {
            instance.Commands += () => GotoSelectScene();
        }
    }

    public void Save()
    {
        // DeckAddAreaで保存する情報を作成してサーバーに送信する
        List<int> cards = new List<int>();
        // Card ids are collected segment by segment, so their order lines up with the boundaries
        // sent from GetSegmentIdx below.
        foreach (List<CardInventory> cm in builderParamRef.SegmentDeckSet) foreach (CardInventory card in cm) cards.Add(card.Card.Id);

        // A new deck with no cards has nothing to create on the server, so the screen just returns
        // to deck selection.
        if (deckId == -1 && cards.Count == 0) { // 新規かつカードなし なのでそもそも呼ぶべきではないはず
            instance.Commands += () => GotoSelectScene();
            return;
        }

        // The server always receives 24 slots, with empty ones sent as 0; e.g. 20 cards get four
        // trailing zeros.
        for (int i = cards.Count; i < DeckSize; ++i) cards.Add(0);

        int seg1 = builderParamRef.GetSegmentIdx(1), seg2 = builderParamRef.GetSegmentIdx(2);
        // A positive id means the deck already exists, so it is updated; otherwise a new deck is
        // created under the name currently in the editor.
        if (deckId > 0)
            LobbyServer.Instance.CsUpdateDeck(deckId, seg1, seg2, cards.ToArray());
        else
            LobbyServer.Instance.CsCreateDeck(NameEditor.GetDeckName(), seg1, seg2, cards.ToArray());
    }

    /// <summary>
    /// デッキを保存し終えた際の挙動
    /// </summary>
    public void DeckSaveHandler(object sender, System.EventArgs e) {
        // Subscribed in reloadCurrentDeck; the notice is queued onto Commands rather than shown
        // inside the event callback.
        instance.Commands += () => noticeAndGotoSelect(ConstPhrase.SaveCompleted);
    }

    public void DeckDleteCompleteHandler(object sender, System.EventArgs e)
    {
        instance.Commands += () => noticeAndGotoSelect(ConstPhrase.DeleteCompleted);
    }

    /// <summary>
    /// GotoSelectScene is handed to the alert as its callback, so the scene changes only after the
    /// message is dismissed.
    /// </summary>
    private void noticeAndGotoSelect(string msg) { Alerter.Instance.Show(msg, GotoSelectScene); }

    public void GotoSelectScene() {
        Debugger.LogBlue("Goto関数");
        // Records the card ids the binder reports as looked at, then clears the shared filter so
        // the next visit starts unfiltered.
        FlagManager.Instance.SetFlag(Binder.GetLookedCardIds().ToArray(), FlagManager.Kind.Card);
        CardFilter.Instance.Clear();
        MainController.Instance.SwitchState(MainController.SceneState.DeckSelect, true);
    }

    /// <summary>
    /// カードデッキに追加
    /// </summary>
    public void AddDeck(int cardId)
    {
        // Save is re-enabled even if the builder refuses the card; the card leaves the binder only
        // when IsInsertOK accepts it.
        SetInteractableSaveButton();
        if (Builder.IsInsertOK(cardId)) Builder.Insert(Binder.PopCard(cardId));
    }

    public void AddBinder(CardInventory ci)
    {
        SetInteractableSaveButton();
        Binder.Add(ci);
    }

    public void UpdateDeckName(string name)
    {
        // Only an existing deck is renamed on the server; a new deck takes its name when it is
        // created in Save.
        if (deckId > 0)
            LobbyServer.Instance.CsUpdateDeckName(deckId, name);
    }

    public void DeleteDeck()
    {
        if (deckId > 0)
            LobbyServer.Instance.CsDeleteDeck(deckId);
    }

    public void PriceFilterChanged(int price, bool on) { PriceFilter.ChangeState(price, on); }
    public void ColorFilterChanged(int color, bool on) { ColorFilter.ChangeState(color, on); }
    public void InitialFilterChanged(string initial) { InitialFilter.CriateCriteria(initial); }
    /// <summary>
    /// Turning a criterion on adds it and turning it off removes it; the binder is refiltered in
    /// both cases.
    /// </summary>
    public void ChangeCardFilter(CardFilter.FilterType type, int[] criteria, bool on)
    {
        if (on) CardFilter.Instance.AddCriteria(type, criteria);
        else    CardFilter.Instance.RemoveCriteria(type, criteria);

        Binder.UpdateCardFilter();                
    }
    public void ChangeCardFilter(CardFilter.FilterType type, string str)
    {
        CardFilter.Instance.AddCriteria(type, str);
        Binder.UpdateCardFilter();
    }

    /// <summary>
    /// Counts copies by CardUniqueId across all three segments; true while the count is still below
    /// max, e.g. 2 copies with max 3 allows one more.
    /// </summary>
    public bool CheckMaxNumPerCards(int uid, int max) { return builderParamRef.GetCardCount(uid) < max; }

    public void DeckNameErrorCallback() { NameEditor.RevertName(); }

    #region Save

    public void SaveButtonClickHandler() {
        Sound.PlaySe(Sound.SE.Button1);
        SaveButton.interactable = false;
        saveOrAsk();
    }

    public void SetInteractableSaveButton()
    {
        BackButton.enabled = true;
        SaveButton.interactable = true;
    }

    private void saveOrAsk()
    {
        validateDeck();
    }

    private void validateDeck()
    {
        // A deck short of 24 cards, or with fewer than three segments that hold a character, asks
        // for confirmation: Yes saves anyway and No re-enables the buttons. A valid but unchanged
        // deck skips the server and shows the completion notice.
        if (!builderParamRef.IsFullSet())
        {
            Alerter.Instance.Show(ErrorMessages.Get(2), Alerter.Buttons.YesNo, Save, SetInteractableSaveButton);
        }
        else if (!builderParamRef.hasCharactorsEnough())
        {
            Alerter.Instance.Show(ErrorMessages.Get(3), Alerter.Buttons.YesNo, Save, SetInteractableSaveButton);
        }
        else if (hasChanged())
        {
            Save();
        }
        else {      
            instance.Commands += () => noticeAndGotoSelect(ConstPhrase.SaveCompleted);
        }
    }

    #endregion

    #region Craft

    public void ShowCardInfo(int id)
    {
        HideAllCards();
        CardInfo.gameObject.SetActive(true);
        CardInfo.SetInfo(id);
    }

    public void HideAllCards()
    {
        Binder.gameObject.SetActive(false);
    }

    public void ShowAllCards(int cardId)
    {
        Binder.gameObject.SetActive(true);
        Binder.UpdateCount(cardId);
    }

    public bool IsActiveCardInfo() { return CardInfo.gameObject.activeInHierarchy; }

    public int GetBinderCardNum(int cardId) { return Binder.GetCardInventories(cardId).Count; }

    /// <summary>
    /// Decomposes the first inventory entry the binder holds for that card; nothing is sent when it
    /// holds none.
    /// </summary>
    public void DecompositionCard(int cardId)
    {
        var cl = Binder.GetCardInventories(cardId);
        if (0 < cl.Count)
            LobbyController.Instance.DecompositionCard(cl[0].InventoryID);
    }

    public void DecompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        // The entry is removed from both the inventory and the binder, and the viewer shows the
        // chaosium totals returned by the server.
        CardInventory.DeleteCardInventory(cardInvId);
        Binder.Delete(cardId, cardInvId, true);

        ChaosiumViewer.SetValues(white, green, blue, red, yellow);
    }

    #endregion

    #region SurplusDecomposition

    public void SurplusDecomposition(bool includeGoldCard)
    {
        LobbyController.Instance.SurplusDecomposition(includeGoldCard);
    }

    public void SurplusDecompositionConfirm(int chaosiumWhite, int chaosiumGreen, int chaosiumBlue, int chaosiumRed, int chaosiumYelllow)
    {
        // A total of zero across all five colours means there is nothing surplus, so a notice
        // replaces the confirmation panel.
        if (chaosiumWhite + chaosiumGreen + chaosiumBlue + chaosiumRed + chaosiumYelllow == 0) {
            showAlertNothingCards();
        }
        else {
            CraftManager.ShowSurplusDecompositionPanel(chaosiumWhite, chaosiumGreen, chaosiumBlue, chaosiumRed, chaosiumYelllow);
        }
    }
    
    public void SurplusDecompositionResult(bool success, int chaosiumWhite, int chaosiumGreen, int chaosiumBlue, int chaosiumRed, int chaosiumYelllow, int[] cardInvIds)
    {
        Debugger.LogBlue("溶かしたカードを消す", cardInvIds);
        if (success)
        {
            List<int> cardIds = new List<int>();
            foreach (int civ in cardInvIds) {
                Debugger.LogBlue("消す", civ);
                // The card id is read before the inventory entry is deleted. Delete is passed
                // false, and counts are refreshed once per distinct card id after the loop, so
                // three copies of one card lead to a single UpdateCount.
                int cId = CardInventory.GetCardInventory(civ).Card.Id;
                Binder.Delete(cId, civ, false);
                CardInventory.DeleteCardInventory(civ);
                if (!cardIds.Contains(cId)) cardIds.Add(cId);
            }
            foreach (int cId in cardIds) {
                Binder.UpdateCount(cId);
            }

            instance.JoinTween(CraftManager.HideSurplusDecompositionPanel());
            ChaosiumViewer.SetValues(chaosiumWhite, chaosiumGreen, chaosiumBlue, chaosiumRed, chaosiumYelllow);
        }
    }

    private void reloadCurrentDeck()
    {
        var deck = CardInventory.GetInventoryDic(currentDeckIndex);
        deckId = deck.DeckId;
        NameEditor.SetDeckName(deck.Name);

        currentDeckInvList = deck.Deck;
        builderParamRef = new BuilderParamRef(deck.Deck, deck.SegmentIdx);
       
        currentRemainInvDic = deck.Cards;
        Binder.setCardsData(deck.Cards);

        Builder.setCardsData(builderParamRef);

        // Removing before adding keeps exactly one subscription when the scene is entered again on
        // the same avatar.
        Player.Instance.Avatar.UpdateSupplyCardDeckEvent -= DeckSaveHandler;
        Player.Instance.Avatar.UpdateSupplyCardDeckEvent += DeckSaveHandler;

        Player.Instance.Avatar.DeleteSupplyCardDeckCompleteEvent -= DeckDleteCompleteHandler;
        Player.Instance.Avatar.DeleteSupplyCardDeckCompleteEvent += DeckDleteCompleteHandler;

        // The delete button appears only for an existing deck; a new deck has index -1.
        if (currentDeckIndex > -1) DeleteButton.gameObject.SetActive(true);
    }

    private void showAlertNothingCards()
    {
        Alerter.Instance.Show(
            ConstPhrase.SurplusDecompositionAlertTitle,
            ConstPhrase.SurplusDecompositionNothingCards,
            Alerter.Buttons.OK, CraftManager.CancelSurplusDecomposition, null);
    }

    public void SurplusDecompositionStart(object o, System.EventArgs e)
    {
        LobbyController.Instance.SurplusDecompositionConfirmed();
    }

    public void SurplusDecompositionCancel(object o, System.EventArgs e)
    {
        CraftManager.CancelSurplusDecomposition();
    }

    public void CompositionCard(int cardId)
    {
        // 合成ボタンを押したときの挙動
        LobbyController.Instance.CompositionCard(cardId);
    }

    /// <summary>
    /// The server-issued inventory id and card id are wrapped in a new inventory entry and added to
    /// the binder.
    /// </summary>
    public void CompositionResult(int cardId, int cardInvId, int white, int green, int blue, int red, int yellow)
    {
        // 合成結果を受け取った時の挙動
        Binder.Add(new CardInventory(new CardInventoryParam(cardInvId, Unlight.Models.Card.ID(cardId))));
        ChaosiumViewer.SetValues(white, green, blue, red, yellow);
    }

    public CraftUIManager CraftManager;

    public void CraftButtonCrick()
    {
        // Toggles between edit and craft mode, switching the binder and the craft UI together.
        if (Binder.GetCurrentMode() == CardBinder.Mode.Edit)
        {
            Binder.SwitchMode(CardBinder.Mode.Craft);
            CraftManager.ToCraftMode();
        }
        else {
            Binder.SwitchMode(CardBinder.Mode.Edit);
            CraftManager.ToEditMode();
        }
    }

    #endregion

    public void ReloadBinder() { Binder.UpdateCardFilter(); }

    /// <summary>
    /// Counts by Card.Id, unlike CheckMaxNumPerCards, which matches on CardUniqueId.
    /// </summary>
    public int GetCountInBuilder(int cardId) { return builderParamRef.GetIdList().Count(i => { return i == cardId; }); }
}
