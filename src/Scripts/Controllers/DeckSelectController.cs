/*
 * Fills the deck-selection screen with one slot per deck the avatar owns, plus a new-deck slot
 * while there is room. When a slot is picked, its index is stored in the static SelectedDeckIndex
 * before switching to the edit scene, where DeckEditController reads it. Actions queued on
 * Commands run once in the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Unlight.Models;

public class DeckSelectController : MonoBehaviour
{
    private static readonly int ONE_PAGE_MAX = 9;

    public Canvas canvas;
    public static int SelectedDeckIndex = -1;
    private static DeckSelectController instance;
    public static DeckSelectController Instance { get { return instance; } }
    public Text DecksNum;

    [SerializeField]
    private DeckSelectDeck[] DeckSelectDecks;

    void Start() {
        instance = this;

        CheckDeckSet(0);

        Sound.SwitchBgm(Sound.BGM.DeckSelect);
    }

    /// <summary>
    /// Queued actions run once and are then cleared, so they never repeat on later frames.
    /// </summary>
    void Update() { if (Commands != null) { Commands(); Commands = null; } }

    public System.Action Commands { get; set; }

    private void CheckDeckSet(int page)
    {
        for (int i = 0; i < DeckSelectDecks.Length; ++i) DeckSelectDecks[i].gameObject.SetActive(false);

        loadDecks(page);
    }

    private void loadDecks(int page)
    {
        foreach (var v in Player.Instance.Avatar.SupplyCardDecks.Select((d, i) => { return new { Deck = d, Index = i }; }))
            createDeckEditButon(v.Deck, v.Index);

        Debugger.LogBlue("kaunto", Player.Instance.Avatar.SupplyCardDecks.Count);
        var cnt= Player.Instance.Avatar.SupplyCardDecks.Count;
        // The first free slot becomes the new-deck button only while the deck count is below both
        // DeckInvMax and the nine slots; e.g. 4 decks with a max of 6 puts it in slot 4.
        if (cnt < Player.Instance.Avatar.DeckInvMax && cnt < ONE_PAGE_MAX)
            DeckSelectDecks[Player.Instance.Avatar.SupplyCardDecks.Count].SetNewDeck(GoToEdit);

        DecksNum.text = cnt + "/" + Player.Instance.Avatar.DeckInvMax;
    }

    private void createDeckEditButon(SupplyCardDeck d, int i)
    {
        var charImageName = GetCharactorImgName(d);
        DeckSelectDecks[i].SetDeck(i, d.ID, d.Name, charImageName, GoToEdit);
    }

    /// <summary>
    /// キャラ画像の文字列を得る。無い場合は"000"を返す
    /// </summary>
    /// <returns>The charactor image name.</returns>
    /// <param name="deck">Deck.</param>
    private string[] GetCharactorImgName(SupplyCardDeck deck)
    {
        // For each of the three character sets, the first nonzero character id is used,
        // zero-padded to three digits (7 becomes "007"); "000" stays when a set has none.
        var charName = new string[] { "000", "000", "000" };
                 
        for (int i = 0; i < charName.Length; ++i) {
            var charset = deck.CharactorSet(i);
            for (int j = 0; j < charset.Length; ++j) { 
                if (charset[j].CharactorID != 0) {
                    charName[i] = string.Format("{0:D3}", charset[j].CharactorID);
                    break;
                }
            }
        }
        return charName;
    }

    /// <summary>
    /// The default -1 comes from the new-deck slot and tells the edit scene to start a new deck.
    /// </summary>
    public void GoToEdit(int index = -1)
    {
        Sound.PlaySe(Sound.SE.Select1);
        SelectedDeckIndex = index;
        MainController.Instance.SwitchState(MainController.SceneState.DeckEdit, true);
    }

    public void GoToLobby()
    {
        Sound.PlaySe(Sound.SE.Button1);
        MainController.Instance.SwitchState(MainController.SceneState.Lobby, true);
    }

}
