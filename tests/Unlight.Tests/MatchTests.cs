/*
 * Checks the matching screen for a newly registered avatar. One test shows its deck, waits for a
 * rank match and cancels, then plays a casual match into a battle with a bot. Another is refused
 * when it starts matching without picking a deck. A third leaves for deck select and for the
 * lobby, with the match server disconnecting each time. OpenMatch is internal so other test
 * classes can reuse it. It registers, switches to Match and waits until the controller exists, the
 * stage info is loaded and the waiting screen is hidden. Child reads a Text under the Match
 * object.
 */
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class MatchTests
    {
        /// <summary>A new player with an avatar, on the matching screen once its stages are known.</summary>
        internal static MatchController OpenMatch(TestClient client, string name)
        {
            client.RegisterAvatar(name);
            MainController.Instance.SwitchState(MainController.SceneState.Match);
            client.Until(() => MatchController.Instance != null && MatchController.Instance.HasStageInfo() &&
                !TestClient.Active("Match/WaittingScreen"), "the matching screen with its decks");
            return MatchController.Instance;
        }

        static Text Child(string path) => GameObject.Find("Match/" + path).GetComponent<Text>();

        [Fact]
        public void AMatchWaitsOnTheStageAndThenOpensTheBattle()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var match = OpenMatch(client, "matcher");
                var deck = GameObject.Find("Match/DuelSelectDecks[0]").GetComponent<DuelSelectDeck>();
                // A fresh avatar shows only one deck slot, and the battle-type choice appears only
                // after that deck is clicked.
                Assert.False(TestClient.Active("Match/DuelSelectDecks[1]"));
                Assert.Equal(Player.Instance.Avatar.SupplyCardDecks[0].Name, deck.transform.Find("deckName").GetComponent<Text>().text);
                Assert.False(TestClient.Active("Match/BattleTypeSelect"));
                deck.OnClick();
                Assert.True(TestClient.Active("Match/BattleTypeSelect"));
                // Clicking the deck makes its characters 1, 2 and 3 the current supply.
                Assert.Equal(new[] { 1, 2, 3 }, Player.Instance.CurrentSupplyCharaIDs);

                match.OnButtonRank();
                client.Until(() => TestClient.Active("Match/WaittingScreen"), "the waiting screen");
                // The rank wait shows stage 1's name after a colon and space.
                Assert.Equal(": " + Stage.ID(1).Name, Child("WaitingStageName").text);
                match.CloseWaitingHandler();
                // Cancelling logs out of the match server; the test then waits for a new login
                // before matching again.
                client.Until(() => server.Logged("[match] <- CsLogout"), "the cancel");
                client.Until(() => MatchServer.Instance.IsLogin, "matching again");

                match.OnButtonCasual();
                // A casual match waits on stage 2 and then moves on to the battle scene.
                client.Until(() => Child("WaitingStageName").text == ": " + Stage.ID(2).Name, "the casual stage");
                client.Until(() => MainController.Instance.State == MainController.SceneState.Battle, "the battle");
                var room = server.Server.Rooms.Find(Player.Instance.MatchRoomID);
                Assert.Equal(Unlight.StandIn.MatchServer.CasualStage, room.StageId);
                lock (server.Log) Assert.Single(server.Log, l => l.Contains("-> ScMatchOk")); // the cancelled wait made no room
                // The bot's avatar data must be loaded on the client by the time the battle opens.
                Assert.True(OtherAvatar.GetOtherAvatar(room.Bot.Id).IsLoaded);
            }
        }

        [Fact]
        public void MatchingWithoutADeckIsRefused()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var match = OpenMatch(client, "nodeck");
                // No deck was clicked, so the server refuses with error 12, and the client logs
                // that error's message.
                match.OnButtonStartMatching();
                client.Until(() => client.Logged(ErrorMessages.Get(12)), "the deck error");
                Assert.True(server.Logged("ScErrorNo 12"));
            }
        }

        [Fact]
        public void TheMatchingScreenLeadsToDeckSelectAndToTheLobby()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                OpenMatch(client, "leaver").OnGoDeckSelect();
                client.Until(() => MainController.Instance.State == MainController.SceneState.DeckSelect, "deck select");
                // Going to deck select closes the match connection; switching back to Match logs
                // in again before the lobby button is tried.
                Assert.False(MatchServer.Instance.Connected);
                MainController.Instance.SwitchState(MainController.SceneState.Match);
                client.Until(() => MatchController.Instance != null && MatchServer.Instance.IsLogin, "matching again");
                MatchController.Instance.OnButtonGoLobby();
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
                Assert.False(MatchServer.Instance.Connected);
            }
        }
    }
}
