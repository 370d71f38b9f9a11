/*
 * Tests for the deck list and deck editor scenes, each against its own fresh server and a newly
 * registered avatar. Helpers open the list from the lobby, open a slot in the editor and wait for
 * the binder's cards, and they send pointer events at the screen position of objects to drag or
 * tap. Alerts are read by their message text and answered Yes or No. Tests cover the list layout,
 * binder paging and filters, dragging cards into and out of a deck and reordering them, card info,
 * saving, renaming, deleting and creating decks, and craft mode spending and earning white
 * chaosium. Results are checked on the client's Player and on the server's avatar, which is read
 * under the server's Sync lock.
 */
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class DeckTests
    {
        // the game's phrases (ConstPhrase) in Japanese
        const string Saved = "保存しました", Deleted = "削除しました", DeleteAsk = "このデッキを削除しますか？", NoSurplus = "余剰カードを所持していません",
            ComposeAsk = "混沌晶を消費してカードを合成します。\nよろしいですか？", DecomposeAsk = "カードを分解して混沌晶を生成します。\nよろしいですか？";

        /// <summary>
        /// Only builds the client; the avatar is registered later by OpenDeckSelect.
        /// </summary>
        static TestClient Start(TestServer server) { return new TestClient(server); }

        /// <summary>Registers an avatar and presses the lobby's deck button.</summary>
        static DeckSelectController OpenDeckSelect(TestClient client)
        {
            client.RegisterAvatar("decks");
            LobbyController.Instance.GoToDeckSelect();
            return DeckList(client);
        }

        /// <summary>
        /// Waits for the list's controller, then one more second so its slots are filled before
        /// they are read.
        /// </summary>
        static DeckSelectController DeckList(TestClient client)
        {
            client.Until(() => TestClient.Find<DeckSelectController>() != null, "the deck list");
            client.Run(1f);
            return TestClient.Find<DeckSelectController>();
        }

        /// <summary>
        /// Slots are found by object name, DeckSelectDecks[i].
        /// </summary>
        static DeckSelectDeck Slot(int i) { return GameObject.Find("DeckSelectDecks[" + i + "]").GetComponent<DeckSelectDeck>(); }

        /// <summary>Opens the deck list's slot i (the slot after the decks starts a new deck).</summary>
        static DeckEditController OpenDeck(TestClient client, int i)
        {
            // The editor counts as ready only once some active binder card has a nonzero ID.
            Slot(i).OnClick();
            client.Until(() => TestClient.Find<DeckEditController>() != null, "the deck editor");
            client.Run(1f);
            client.Until(() => DeckEditController.Instance.Binder.CurrentCards.Any(c => c.gameObject.activeInHierarchy && c.ID != 0), "the binder's cards");
            return DeckEditController.Instance;
        }

        /// <summary>
        /// Active CardTile components under BuilderContent, in hierarchy order. Tests treat the
        /// index as the card's position in the deck.
        /// </summary>
        static List<CardTile> Tiles() { return GameObject.Find("BuilderContent").GetComponentsInChildren<CardTile>().ToList(); }

        static List<string> TileNames() { return Tiles().Select(t => t.Name).ToList(); }

        /// <summary>
        /// The first active binder card with that ID on the current page. First throws if the card
        /// is not shown there.
        /// </summary>
        static Card BinderCard(int cardId) { return DeckEditController.Instance.Binder.CurrentCards.First(c => c.gameObject.activeInHierarchy && c.ID == cardId); }

        static List<int> Shown() { return DeckEditController.Instance.Binder.CurrentCards.Where(c => c.gameObject.activeInHierarchy).Select(c => c.ID).ToList(); }

        /// <summary>Pointer down on one object, moved over to another place, up there.</summary>
        static void Drag(TestClient client, GameObject from, Vector2 to)
        {
            // The pointer goes down on the object, moves to the midpoint, then to the target, and
            // is released there. Run calls between the steps let frames process each event, about
            // 1.2 s in all.
            Vector2 p = EngineHost.ScreenPosition(from);
            EngineHost.PointerDown(p.x, p.y);
            client.Run(0.2f);
            EngineHost.PointerMove((p.x + to.x) / 2, (p.y + to.y) / 2);
            client.Run(0.2f);
            EngineHost.PointerMove(to.x, to.y);
            client.Run(0.3f);
            EngineHost.PointerUp(to.x, to.y);
            client.Run(0.5f);
        }

        static void Tap(TestClient client, GameObject target)
        {
            Vector2 p = EngineHost.ScreenPosition(target);
            // A tap is a drag of only 3 pixels on each axis, which the editor treats as a tap and
            // answers by opening card info.
            Drag(client, target, p + new Vector2(3, 3));
        }

        /// <summary>The open alert's message ("" when none is open).</summary>
        static string Alert()
        {
            // Returns "" when no Alerter/messageText object is found.
            var text = GameObject.Find("Alerter/messageText");
            return text == null ? "" : text.GetComponent<Text>().text;
        }

        static void Answer(TestClient client, string message, bool yes)
        {
            // Waits for the exact message, so a different alert makes the wait fail instead of
            // being answered by mistake.
            client.Until(() => Alert() == message, "the alert " + message);
            if (yes) Alerter.Instance.OnYes(); else Alerter.Instance.OnNo();
            client.Run(0.5f);
        }

        /// <summary>
        /// The server holds a single account in these tests. Only the lookup runs under the lock;
        /// the returned avatar is read afterwards.
        /// </summary>
        static Unlight.StandIn.Avatar ServerAvatar(TestServer server) { lock (server.Server.Sync) return server.Server.Accounts.List.Single().Avatar; }

        [Fact]
        public void TheDeckListShowsTheStarterDeckAndANewDeckSlotAndLeadsBackToTheLobby()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                var list = OpenDeckSelect(client);
                // The starter deck is shown with its name and three character images, sprites
                // 001–003. Slot 1 is the new-deck slot, slot 2 is hidden, and the count reads 1/9.
                Assert.Equal("攻撃型デッキ", GameObject.Find("DeckSelectDecks[0]/deckName").GetComponent<Text>().text);
                Assert.Equal(new[] { "001", "002", "003" },
                    Enumerable.Range(0, 3).Select(i => GameObject.Find("DeckSelectDecks[0]/charaImages[" + i + "]").GetComponent<Image>().sprite.name));
                Assert.True(TestClient.Active("DeckSelectDecks[1]/newDeckMark"));
                Assert.False(TestClient.Active("DeckSelectDecks[2]"));
                Assert.Equal("1/9", list.DecksNum.text);
                list.GoToLobby();
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby && TestClient.Find<DeckSelectController>() == null, "the lobby");
            }
        }

        [Fact]
        public void OpeningADeckShowsItsCardsAsTilesAndTheBinderWithTheCopiesLeft()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                // The starter deck has 24 cards. Tiles 0 and 1 are the two リーゼ cards, and tile 8
                // is the first グラム card.
                Assert.Equal(24, Tiles().Count);
                Assert.Equal(new[] { "リーゼの剣", "リーゼの一撃" }, TileNames().Take(2));
                Assert.Equal("グラムの剣", TileNames()[8]);
                Assert.Equal("攻撃型デッキ", GameObject.Find("DeckNameField").GetComponent<InputField>().text);
                // The binder shows 8 cards per page. Card 101 shows x0 because the starter deck
                // uses both owned copies (the info panel reads 所持数 2).
                Assert.Equal(new[] { 101, 102, 103, 104, 105, 106, 201, 202 }, Shown());
                Assert.Equal("x0", BinderCard(101).NumText.text);
                // White chaosium starts at 20. Later tests work from this figure.
                Assert.Equal("20", GameObject.Find("ChaosiumViewer/chaosiumWhiteText").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.True(TestClient.Active("DeleteButton"));
                edit.Binder.TurnNextPage();
                Assert.Equal(new[] { 203, 204, 205, 206, 301, 302, 303, 304 }, Shown());
            }
        }

        [Fact]
        public void ABinderCardIsDraggedIntoANewDeckAndItsTileDraggedOutAgain()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                // Slot 1 starts a new deck with no tiles and no delete button. Card 101 shows x2
                // because no deck copy is subtracted.
                var edit = OpenDeck(client, 1);
                Assert.Empty(Tiles());
                Assert.False(TestClient.Active("DeleteButton"));
                Assert.Equal("x2", BinderCard(101).NumText.text);
                // Dropping at (1080, 600) adds the card to the deck being built; 101 then drops
                // from x2 to x1.
                Drag(client, BinderCard(101).gameObject, new Vector2(1080, 600));
                Drag(client, BinderCard(102).gameObject, new Vector2(1080, 600));
                Assert.Equal(new[] { "リーゼの剣", "リーゼの一撃" }, TileNames());
                Assert.Equal("x1", BinderCard(101).NumText.text);
                Drag(client, BinderCard(201).gameObject, new Vector2(1080, 600));
                Assert.Equal(new[] { "リーゼの剣", "リーゼの一撃", "グラムの剣" }, TileNames());
                Assert.True(edit.Builder.hasChanged());

                // Dropping a tile at (500, 400) takes it out of the deck, and 101 returns to x2.
                Drag(client, Tiles()[0].gameObject, new Vector2(500, 400));
                Assert.Equal(new[] { "リーゼの一撃", "グラムの剣" }, TileNames());
                Assert.Equal("x2", BinderCard(101).NumText.text);
            }
        }

        [Fact]
        public void ATileDroppedOnAnotherMovesThereButNotIntoAnotherCharactersPart()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                OpenDeck(client, 0);
                // Aimed 7 pixels above tile 3. Before the drag the first four tiles were 剣, 一撃,
                // 硬貨, 財布. Tile 0 is taken out and lands before old tile 3, which puts it at index
                // 2.
                Vector2 top3 = EngineHost.ScreenPosition(Tiles()[3].gameObject) + new Vector2(0, 7);
                Drag(client, Tiles()[0].gameObject, top3);
                Assert.Equal(new[] { "リーゼの一撃", "リーゼの硬貨", "リーゼの剣", "リーゼの財布" }, TileNames().Take(4));

                // Tile 10 lies past index 8, where the グラム cards start. Dropping a リーゼ tile there
                // leaves it at index 2, and the deck still holds 24 cards.
                Vector2 top10 = EngineHost.ScreenPosition(Tiles()[10].gameObject) + new Vector2(0, 7);
                Drag(client, Tiles()[2].gameObject, top10);
                Assert.Equal("リーゼの剣", TileNames()[2]);
                Assert.Equal(24, Tiles().Count);
            }
        }

        [Fact]
        public void FiltersNarrowTheBinderByColourPriceAndInitialAndClearAgain()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                // Colour filters combine as a union: red alone shows 201–206, and adding white
                // brings the first page back to 101–106, 201, 202.
                var red = GameObject.Find("ColorButton4").GetComponent<ColorFilterButton>();
                var white = GameObject.Find("ColorButton1").GetComponent<ColorFilterButton>();
                red.On();
                Assert.Equal(new[] { 201, 202, 203, 204, 205, 206 }, Shown());
                white.On();
                Assert.Equal(new[] { 101, 102, 103, 104, 105, 106, 201, 202 }, Shown());
                // The initial and price filters narrow the colour result further: "グ" leaves
                // 201–206, and price 2 leaves 201 and 203.
                edit.InitialFilterChanged("グ");
                Assert.Equal(new[] { 201, 202, 203, 204, 205, 206 }, Shown());
                edit.PriceFilterChanged(2, true);
                Assert.Equal(new[] { 201, 203 }, Shown());

                edit.PriceFilterChanged(2, false);
                edit.InitialFilterChanged("");
                red.Off();
                white.Off();
                // With every filter cleared, the pages hold 8, 8 and 2 cards, so the third page
                // shows only 305 and 306.
                Assert.Equal(8, Shown().Count);
                edit.Binder.TurnNextPage();
                edit.Binder.TurnNextPage();
                Assert.Equal(new[] { 305, 306 }, Shown());
            }
        }

        [Fact]
        public void TappingABinderCardShowsItsInfoUntilClosed()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                // Card info replaces the binder and shows 2 owned against a deck limit of 3.
                // Hiding it brings the binder back.
                Tap(client, BinderCard(102).gameObject);
                Assert.True(edit.IsActiveCardInfo());
                Assert.False(edit.Binder.gameObject.activeSelf);
                Assert.StartsWith("リーゼの一撃", edit.CardInfo.CharaNameText.text);
                Assert.Equal("所持数 2 / デッキ上限数 3", edit.CardInfo.CardCountText.text);
                edit.CardInfo.HideCardInfo();
                Assert.False(edit.IsActiveCardInfo());
                Assert.True(edit.Binder.gameObject.activeSelf);
            }
        }

        [Fact]
        public void SavingAnIncompleteDeckAsksFirstThenUpdatesIt()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                // Removing tile 0 leaves 23 cards, so saving asks the ErrorMessages.Get(2)
                // question first. No keeps the save button usable, and Yes saves.
                Drag(client, Tiles()[0].gameObject, new Vector2(500, 400));
                edit.SaveButtonClickHandler();
                Answer(client, ErrorMessages.Get(2), false);
                Assert.True(edit.SaveButton.interactable);
                edit.SaveButtonClickHandler();
                Answer(client, ErrorMessages.Get(2), true);
                client.Until(() => Alert() == Saved, "the save");
                Alerter.Instance.OnOK();
                DeckList(client);
                // With 101 removed, the saved deck starts with 102. The server's copy holds 23
                // inventory IDs and is not verified.
                Assert.Equal(102, Player.Instance.Avatar.SupplyCardDecks[0].Cards[0].Id);
                Assert.Equal(7, Player.Instance.Avatar.SupplyCardDecks[0].nextIdxTwo);
                var deck = ServerAvatar(server).Decks[0];
                Assert.Equal(23, deck.InvIds.Count);
                Assert.False(deck.Verified);
            }
        }

        [Fact]
        public void RenamingADeckAndATooLongNameIsRefusedAndReverted()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                OpenDeck(client, 0);
                var field = GameObject.Find("DeckNameField");
                // TypeInto adds to the existing text, so 改 turns 攻撃型デッキ into 攻撃型デッキ改. The rename
                // reaches the server without a save.
                EngineHost.TypeInto(field, "改");
                client.Until(() => Player.Instance.Avatar.SupplyCardDecks[0].Name == "攻撃型デッキ改", "the rename");
                Assert.Equal("攻撃型デッキ改", ServerAvatar(server).Decks[0].Name);

                // A name that is too long raises ErrorMessages.Get(4), and both the field and the
                // deck keep the previous name.
                EngineHost.TypeInto(field, "とても長くて覚えきれないデッキの名前");
                client.Until(() => Alert() == ErrorMessages.Get(4), "the refusal");
                Assert.Equal("攻撃型デッキ改", field.GetComponent<InputField>().text);
                Assert.Equal("攻撃型デッキ改", Player.Instance.Avatar.SupplyCardDecks[0].Name);
            }
        }

        [Fact]
        public void DeletingADeckAsksFirstAndEmptiesTheList()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                // No must keep the single deck. Yes deletes it, and after OK the list reads 0/9
                // with slot 0 offering a new deck.
                edit.DeleteButton.OnClick();
                Answer(client, DeleteAsk, false);
                Assert.Single(Player.Instance.Avatar.SupplyCardDecks);
                edit.DeleteButton.OnClick();
                Answer(client, DeleteAsk, true);
                client.Until(() => Alert() == Deleted, "the deletion");
                Alerter.Instance.OnOK();
                var list = DeckList(client);
                Assert.Empty(Player.Instance.Avatar.SupplyCardDecks);
                Assert.Empty(ServerAvatar(server).Decks);
                Assert.Equal("0/9", list.DecksNum.text);
                Assert.True(TestClient.Active("DeckSelectDecks[0]/newDeckMark"));
            }
        }

        [Fact]
        public void ANewDeckIsCreatedOnSaveAndListed()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 1);
                Drag(client, BinderCard(201).gameObject, new Vector2(1080, 600));
                // The typed "2" follows the field's default text, giving the name "New Deck2". A
                // one-card deck also triggers the Get(2) question.
                EngineHost.TypeInto(GameObject.Find("DeckNameField"), "2");
                edit.SaveButtonClickHandler();
                Answer(client, ErrorMessages.Get(2), true);
                client.Until(() => Alert() == Saved, "the save");
                Alerter.Instance.OnOK();
                var list = DeckList(client);
                // The new deck joins the starter deck as slot 1, so the count reads 2/9.
                Assert.Equal("2/9", list.DecksNum.text);
                Assert.Equal("New Deck2", GameObject.Find("DeckSelectDecks[1]/deckName").GetComponent<Text>().text);
                Assert.Equal(201, Player.Instance.Avatar.SupplyCardDecks[1].Cards[0].Id);
                Assert.Equal("New Deck2", ServerAvatar(server).Decks[1].Name);
            }
        }

        static void ToCraft(TestClient client, DeckEditController edit)
        {
            // Craft mode needs two seconds to switch in before the mode is checked.
            edit.CraftButtonCrick();
            client.Run(2f);
            Assert.Equal(CardBinder.Mode.Craft, edit.Binder.GetCurrentMode());
        }

        /// <summary>Taps the card (on the binder's first page) for its info.</summary>
        static CardInfo CraftInfo(TestClient client, DeckEditController edit, int cardId)
        {
            Tap(client, BinderCard(cardId).gameObject);
            Assert.True(edit.IsActiveCardInfo());
            return edit.CardInfo;
        }

        static string White() { return GameObject.Find("ChaosiumViewer/chaosiumWhiteText").GetComponent<TMPro.TextMeshProUGUI>().text; }

        [Fact]
        public void CraftModeComposesACardFromChaosiumAndDecomposesIt()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                ToCraft(client, edit);
                // Craft mode shows 12 cards per page, including 107, which the avatar does not
                // own.
                Assert.Equal(new[] { 101, 102, 103, 104, 105, 106, 107, 201, 202, 203, 204, 205 }, Shown());
                Assert.Equal("x0", BinderCard(107).NumText.text);
                var info = CraftInfo(client, edit, 107);
                Assert.False(info.DecompositionButton.interactable);
                // Composing 107 costs 5 white: 20 − 5 = 15. It cannot be decomposed until a copy
                // exists.
                Assert.Equal("-5", info.CompositionNumText.text);
                info.CompositionCard();
                Answer(client, ComposeAsk, true);
                client.Until(() => White() == "15", "white chaosium 15");
                Assert.Equal(15, Player.Instance.Avatar.ChaosiumWhite);
                Assert.Equal(1, CardInventory.GetCardCount(107));
                client.Until(() => info.DecompositionButton.interactable, "decomposition to be offered");

                // Decomposing the copy returns 1 white: 15 + 1 = 16. The server's Chaosium[0] must
                // match, and its card list must no longer hold 107.
                Assert.Equal("+1", info.DecompositionNumText.text);
                info.DecompositionCard();
                Answer(client, DecomposeAsk, true);
                client.Until(() => White() == "16", "white chaosium 16");
                Assert.Equal(0, CardInventory.GetCardCount(107));
                Assert.Equal(16, ServerAvatar(server).Chaosium[0]);
                Assert.DoesNotContain(ServerAvatar(server).Cards, c => c.CardId == 107);
                info.HideCardInfo();
                Assert.Equal("x0", BinderCard(107).NumText.text);
            }
        }

        [Fact]
        public void SurplusCopiesAreReportedAndDecomposedOnlyWhenConfirmed()
        {
            using (var server = new TestServer())
            using (var client = Start(server))
            {
                OpenDeckSelect(client);
                var edit = OpenDeck(client, 0);
                var craft = edit.CraftManager;
                var panel = GameObject.Find("SurplusPanel");
                ToCraft(client, edit);
                // With no copies beyond the deck limit, the surplus button only raises the
                // NoSurplus alert.
                craft.ClickSurplusDecompoButton();
                client.Until(() => Alert() == NoSurplus, "nothing to decompose");
                Alerter.Instance.OnOK();
                client.Until(() => GameObject.Find("SurplusButton").GetComponent<Button>().interactable, "the surplus button again");

                var info = CraftInfo(client, edit, 101);
                // Two compositions of 101 spend 5 each: the loop waits for 15 at i = 0 and 10 at i
                // = 1. The owned count goes from 2 to 4.
                for (int i = 0; i < 2; i++)
                {
                    info.CompositionCard();
                    Answer(client, ComposeAsk, true);
                    client.Until(() => White() == (15 - 5 * i).ToString(), "a composed copy");
                }
                info.HideCardInfo();
                Assert.Equal(4, CardInventory.GetCardCount(101));

                craft.ClickSurplusDecompoButton();
                // The panel counts as shown at localPosition.y == 0 and as gone once y is below 0.
                client.Until(() => panel.transform.localPosition.y == 0, "the surplus panel");
                // Four owned against a deck limit of 3 leaves one surplus copy, worth 1 white.
                Assert.Equal("1", GameObject.Find("SurplusPanel/whiteText").GetComponent<Text>().text);
                panel.GetComponent<SurplusDecompositionPanel>().OnCancel();
                client.Until(() => panel.transform.localPosition.y < 0, "the panel to go");
                // Cancel keeps all four copies.
                Assert.Equal(4, CardInventory.GetCardCount(101));

                craft.ClickSurplusDecompoButton();
                client.Until(() => panel.transform.localPosition.y == 0, "the surplus panel");
                // OK decomposes the surplus copy: white goes from 10 to 11 and 101 from 4 copies
                // to 3 on both sides. The deck keeps all 24 cards.
                panel.GetComponent<SurplusDecompositionPanel>().OnOK();
                client.Until(() => White() == "11", "white chaosium 11");
                Assert.Equal(3, CardInventory.GetCardCount(101));
                Assert.Equal("x3", BinderCard(101).NumText.text);
                Assert.Equal(3, ServerAvatar(server).Cards.Count(c => c.CardId == 101));
                Assert.Equal(24, ServerAvatar(server).Decks[0].InvIds.Count);
            }
        }
    }
}
