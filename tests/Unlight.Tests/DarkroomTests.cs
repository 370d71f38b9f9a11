/*
 * Tests for the darkroom shop, entered from the lobby, where gems buy card packs. Helpers enter
 * the room, total the avatar's cards, list the IDs of visible Card objects and tap the screen to
 * open a pack. One test buys a two-pack item and confirms each pack in turn. One gives a returning
 * avatar more gems, buys a dearer item, skips to the paged card list and turns a page. One checks
 * that a cash item is not charged and that the server refuses a pack the avatar cannot afford.
 */
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class DarkroomTests
    {
        /// <summary>
        /// Waits for both the static Instance and a findable DarkroomController, then one more
        /// second, before returning the Instance.
        /// </summary>
        static DarkroomController Enter(TestClient client)
        {
            TestClient.Find<LobbyController>().GoToDarkRoom();
            client.Until(() => DarkroomController.Instance != null && TestClient.Find<DarkroomController>() != null, "the darkroom");
            client.Run(1f);
            return DarkroomController.Instance;
        }

        /// <summary>
        /// Total copies across every list in the avatar's Cards dictionary, so a purchase shows up
        /// as a difference.
        /// </summary>
        static int CardCount() { return Player.Instance.Avatar.Cards.Values.Sum(l => l.Count); }

        /// <summary>
        /// IDs of the cards whose own GameObject is active (activeSelf), in array order.
        /// </summary>
        static int[] Shown(Card[] cards) { return cards.Where(c => c.gameObject.activeSelf).Select(c => c.ID).ToArray(); }

        /// <summary>The tap that opens the pack.</summary>
        static void Tap(TestClient client)
        {
            // One second first, then a press and a release 0.1 s apart at the same point, which
            // the tests use to open a pack.
            client.Run(1f);
            EngineHost.PointerDown(640, 360);
            client.Run(0.1f);
            EngineHost.PointerUp(640, 360);
        }

        [Fact]
        public void AGemPackIsBoughtAndOpenedPackByPack()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("buyer");
                var room = Enter(client);
                // A new avatar starts with 100 gems.
                Assert.Equal("100", room.GemText.text);
                // ChangeRev(1) switches the item list. With 100 gems the first two items can be
                // pressed and the third cannot.
                room.ChangeRev(1);
                client.Run(0.5f);
                Assert.Equal(new[] { true, true, false }, room.RealMoneyItems.Take(3).Select(i => i.Button.interactable));
                int before = CardCount();
                // Item 1 costs 60 gems: 100 − 60 = 40.
                room.RealMoneyItems[1].ItemButtonClick();
                client.Until(() => room.GemText.text == "40", "the gems paid");
                // DontTouch stays active while the packs are being opened.
                Assert.True(room.DontTouch.gameObject.activeSelf);
                Tap(client);
                client.Until(() => room.LotOkButton.gameObject.activeInHierarchy, "the first pack's cards");
                // This item holds two packs, so the progress text runs from 1/2 to 2/2 as each
                // pack is confirmed.
                Assert.Equal("1/2 Packs", room.ProgressCountText.text);
                var first = room.GachaCards.Select(c => c.ID).ToArray();
                room.ClickLotOkButton();
                client.Until(() => room.LotOkButton.gameObject.activeInHierarchy, "the second pack's cards");
                Assert.Equal("2/2 Packs", room.ProgressCountText.text);
                var all = first.Concat(room.GachaCards.Select(c => c.ID)).ToArray();
                room.ClickLotOkButton();
                client.Until(() => !room.DontTouch.gameObject.activeSelf && room.uiCanvasGroup.gameObject.activeSelf, "the shop again");
                // Both packs together add 10 cards.
                Assert.Equal(10, CardCount() - before);
                Assert.All(all, id => Assert.True(CardInventory.GetCardCount(id) > 0)); // what the deck editor's binder counts
            }
        }

        [Fact]
        public void FiftyCardsAreSkippedToTheListPagedThroughAndClosed()
        {
            using (var server = new TestServer())
            {
                // The first client's prefs file is copied so that a second client can start as the
                // same registered avatar.
                string prefs = TestClient.NewPrefsFile();
                using (var first = new TestClient(server))
                {
                    first.RegisterAvatar("rich");
                    System.IO.File.Copy(first.PrefsFile, prefs, true);
                }
                // The gems are raised on the server's record under its Sync lock while no client
                // is connected. The new client then receives 400 on sign-in.
                lock (server.Server.Sync) server.Server.Accounts.List.Single(a => a.Avatar?.Name == "rich").Avatar.Gems = 400;
                using (var client = new TestClient(server, prefs))
                {
                    // AvatarReady rather than AvatarRegister, because the copied prefs belong to
                    // an existing avatar. Touching the title leads to the lobby.
                    client.Until(() => TestClient.Find<TitleController>() != null && Player.Instance.GetState() == PlayerState.AvatarReady, "the title");
                    TestClient.Find<TitleController>().Touch();
                    client.Until(() => TestClient.Find<LobbyController>() != null, "the lobby");
                    client.Run(1f);
                    var room = Enter(client);
                    room.ChangeRev(1);
                    // The lot-rate button only has to log an OpenURL call to the local rate page.
                    room.ClickLotRateButton();
                    Assert.True(client.Logged("OpenURL http://localhost:12080/lot_rate.html"));
                    // Item 2 costs 300 gems: 400 − 300 = 100. With the 100 gems of the other tests
                    // this button stays disabled.
                    room.RealMoneyItems[2].ItemButtonClick();
                    client.Until(() => room.GemText.text == "100", "the gems paid");
                    Tap(client);
                    client.Until(() => room.LotOkButton.gameObject.activeInHierarchy, "the first pack");
                    Assert.True(room.SkipButton.interactable);
                    // Skip jumps from the first pack straight to the card list. The wait also
                    // requires every visible card to have a nonzero ID.
                    room.ClickSkipButton();
                    var viewer = room.LotCardViewer;
                    client.Until(() => viewer.Viewer.activeSelf && Shown(viewer.Cards).All(id => id != 0), "the list");
                    var page1 = Shown(viewer.Cards);
                    Assert.False(viewer.PrevButton.interactable);
                    // Five page indicators; the second page holds 10 cards that differ from the
                    // first.
                    Assert.Equal(5, viewer.PageIndicators.Count(p => p.gameObject.activeSelf));
                    viewer.TurnPage(1);
                    client.Run(0.5f);
                    Assert.True(viewer.PrevButton.interactable);
                    var page2 = Shown(viewer.Cards);
                    Assert.Equal(10, page2.Length);
                    Assert.NotEqual(page1, page2);
                    viewer.ClickCloseButton();
                    client.Until(() => !room.DontTouch.gameObject.activeSelf && !viewer.Viewer.activeSelf, "the shop again");
                    // No exception may have been recorded while skipping, paging and closing.
                    Assert.Empty(EngineHost.Exceptions);
                }
            }
        }

        [Fact]
        public void ACashItemIsNotPaidAndADearPackIsRefused()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("poor");
                var room = Enter(client);
                // Item 0 is the cash item. Its price reads "Not Available", and clicking it only
                // raises an alert: input is not blocked and no receipt check reaches the server.
                var cash = room.RealMoneyItems[0];
                Assert.Equal("Not Available", cash.Price.text);
                cash.ItemButtonClick();
                client.Run(0.5f);
                Assert.True(TestClient.Active("Alerter"));
                Assert.False(room.DontTouch.gameObject.activeSelf);
                Assert.False(server.Logged("CsCheckRealMoneyItem receipt"));

                room.ChangeRev(1);
                client.Run(0.5f);
                // The button is disabled at 100 gems, so the purchase is requested through the
                // lobby directly. The server must refuse it and the gems must stay at 100.
                Assert.False(room.RealMoneyItems[2].Button.interactable);
                LobbyController.Instance.BuyRealMoneyItem(room.RealMoneyItems[2].Id);
                client.Until(() => server.Logged("not enough gems"), "the refusal");
                client.Run(0.5f);
                Assert.Equal(100, Player.Instance.Avatar.Gems);

                room.OnButtonGoLobby();
                client.Until(() => TestClient.Find<LobbyController>() != null && MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
            }
        }
    }
}
