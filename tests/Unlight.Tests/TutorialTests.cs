using System;
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class TutorialTests
    {
        /// <summary>The tutorial's phase, as its script logs it ("NextPhase :X").</summary>
        sealed class Phases : IDisposable
        {
            /// <summary>
            /// Starts empty, so no phase comparison holds before the script logs its first phase.
            /// </summary>
            public string Now = "";
            /// <summary>
            /// EngineHost.Logged is static, so Dispose must unhook this handler or it outlives the
            /// test.
            /// </summary>
            public Phases() { EngineHost.Logged += OnLog; }
            void OnLog(LogType type, string line)
            {
                int i = line.IndexOf("Phase :", StringComparison.Ordinal);
                // The marker is seven characters, so "NextPhase :Turn1DropCrystal1" yields
                // "Turn1DropCrystal1"; any line containing the marker counts.
                if (i >= 0) Now = line.Substring(i + 7).Trim();
            }
            public void Dispose() { EngineHost.Logged -= OnLog; }
        }

        /// <summary>A new player (signed up, no avatar) touches the title: the tutorial's battle opens.</summary>
        static EntrantManager OpenTutorial(TestClient client)
        {
            // A signed-up player without an avatar is in AvatarRegister, which is what sends the
            // title touch into the tutorial.
            client.Until(() => Player.Instance.GetState() == PlayerState.AvatarRegister && TestClient.Find<TitleController>() != null, "the title");
            TestClient.Find<TitleController>().Touch();
            client.Until(() => Player.Instance.IsTutorial && TestClient.Find<EntrantManager>() != null && TestClient.Find<CharaTalk>() != null, "the tutorial");
            return TestClient.Find<EntrantManager>();
        }

        /// <summary>
        /// Null while no CharaTalk exists; TapUntil checks for that before reading the button.
        /// </summary>
        static GameObject TapButton => TestClient.Find<CharaTalk>()?.TapBtn;

        /// <summary>Taps the talk (or the info) as a player does, until the condition holds.</summary>
        static void TapUntil(TestClient client, Func<bool> ready, string what)
        {
            // Capped at 200 taps so a talk that never ends fails with a message instead of
            // looping.
            for (int taps = 0; taps < 200; taps++)
            {
                // Each round waits up to 120 game seconds for the goal or a visible tap button;
                // since Until returns on either, the goal is checked again before tapping.
                client.Until(() => ready() || (TapButton != null && TapButton.activeInHierarchy), what, 120f);
                if (ready()) return;
                // A press and a release at the button's screen position with a short run between,
                // then a short run for the talk to move on.
                var p = EngineHost.ScreenPosition(TapButton);
                EngineHost.PointerDown(p.x, p.y);
                client.Run(0.05f);
                EngineHost.PointerUp(p.x, p.y);
                client.Run(0.05f);
            }
            Assert.Fail("still talking, waiting for " + what);
        }

        /// <summary>The player may play: the hand is touchable and no talk waits for a tap.</summary>
        static bool Playable(EntrantManager entrants)
        {
            var hand = entrants.entrantHand;
            // Needs a CharaTalk in the scene, as TapButton is read here without a null check; an
            // empty hand counts as all pickable.
            return !InputGestureManager.Instance.IsAllOff && !TapButton.activeSelf &&
                Enumerable.Range(0, hand.GetCardCount()).All(i => hand.GetCard(i).IsPickable());
        }

        /// <summary>Drags the hand card with that id onto a table slot (dist 1) or a supply pile (dist 2).</summary>
        static void Drop(TestClient client, EntrantManager entrants, int cardId, int dist, int index)
        {
            var hand = entrants.entrantHand;
            // First throws when no hand card has that id, failing the test.
            var card = Enumerable.Range(0, hand.GetCardCount()).Select(hand.GetCard).First(c => c.ID == cardId);
            // Dist 1 picks a slot on the player's table and any other value a supply pile; ENDTURN
            // steps never reach here.
            var target = dist == 1 ? entrants.Entrant.GetTable().GetCard(index) : entrants.entrantSupply.GetCard(index);
            BattleTests.Drag(client, entrants, card, BattleTests.At(target));
        }

        /// <summary>Each drop the script waits for (phase, card, dist, index), ENDTURN as card 0, turns one to five.</summary>
        static readonly (string Phase, int Card, int Dist, int Index)[] Script =
        {
            ("Turn1DropCrystal1", 901, 1, 1), ("Turn1DropCrystal2", 901, 1, 1), ("Turn1DropCrystal3", 901, 1, 1),
            ("Turn1DropKnife1", 902, 1, 0), ("Turn1DropKnife2", 902, 1, 0), ("Turn1PushEndTurn", 0, 0, 0),
            ("Turn2DropCrystal1", 901, 2, 0), ("Turn2DropCrystal2", 901, 2, 0), ("Turn2DropLongSword", 20004, 1, 0),
            ("Turn2DropKnife1", 902, 1, 0), ("Turn2DropKnife2", 902, 1, 1), ("Turn2PushEndTurn", 0, 0, 0),
            ("Turn3DropBash", 903, 1, 1), ("Turn3DropPoison", 905, 2, 1), ("Turn3DropRump1", 902, 1, 1),
            ("Turn3DropRump2", 901, 1, 0), ("Turn3DropRump3", 901, 1, 0), ("Turn3DropRump4", 901, 1, 0), ("Turn3PushEndTurn", 0, 0, 0),
            ("Turn4DropCrystal1", 906, 2, 1), ("Turn4DropCrystal2", 901, 2, 1), ("Turn4DropCrystal3", 901, 2, 1),
            ("Turn4DropCrystal4", 901, 2, 1), ("Turn4PushEndTurn", 0, 0, 0),
            ("Turn5DropT", 904, 2, 0), ("Turn5DropBash", 903, 1, 2), ("Turn5DropLongSword", 20004, 1, 2),
            ("Turn5DropKnife1", 902, 1, 2), ("Turn5DropKnife2", 902, 1, 2), ("Turn5PushEndTurn", 0, 0, 0),
        };

        [Fact]
        public void TheTutorialRefusesAnotherDropAndAnEarlyEndTurn()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            using (var phases = new Phases())
            {
                var entrants = OpenTutorial(client);
                // Taps through the opening talk until the script asks for the first drop.
                TapUntil(client, () => phases.Now == "Turn1DropCrystal1" && Playable(entrants), "the first drop");
                var endTurn = GameObject.Find("EntrantUI/turnEndButton").GetComponent<Button>();
                var me = Game.Instance.PlayerEntrant();

                // ENDTURN before the script asks for it: the button and the server both leave the turn going
                TestClient.Find<EntrantUI>().OnPlayerTurnEnd();
                // After also cancelling and two game seconds, the button, the hand and the phase
                // must all be as before.
                BattleController.Instance.OnPlayerCancel();
                client.Run(2f);
                Assert.True(endTurn.interactable);
                Assert.True(Playable(entrants));
                Assert.Equal("Turn1DropCrystal1", phases.Now);

                // a knife on the monster is a drop the battle allows, but not the one the talk asks for: it comes back
                Drop(client, entrants, 902, 1, 0);
                client.Until(() => client.Logged("TutorialServer:CsEntrantDropCardAction,902") && Playable(entrants), "the knife back in the hand");
                // Five cards and an empty slot 0: the refused knife returned and nothing left the
                // hand.
                Assert.Equal(5, entrants.entrantHand.GetCardCount());
                Assert.Empty(me.GetPiledCards(0, true));
                Assert.Equal("Turn1DropCrystal1", phases.Now);

                // The drop the talk asks for moves the phase on; slot 1 then holds that one
                // crystal and the hand is down to four.
                Drop(client, entrants, 901, 1, 1);
                client.Until(() => phases.Now == "Turn1DropCrystal2", "the crystal taken");
                Assert.Equal(new[] { 901 }, me.GetPiledCards(1, true));
                Assert.Equal(4, entrants.entrantHand.GetCardCount());
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        [Fact]
        public void ANewPlayerPlaysTheTutorialChoosesTheSecondStarterDeckAndRegisters()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            using (var phases = new Phases())
            {
                var entrants = OpenTutorial(client);
                // Steps run strictly in table order; card 0 means pushing end turn, and its dist
                // and index are not used.
                foreach (var step in Script)
                {
                    TapUntil(client, () => phases.Now == step.Phase && Playable(entrants), step.Phase);
                    if (step.Card == 0) TestClient.Find<EntrantUI>().OnPlayerTurnEnd();
                    else Drop(client, entrants, step.Card, step.Dist, step.Index);
                    // Waiting for the phase to change keeps the next step from acting on a stale
                    // phase; a refused drop stalls here until the 40-second default runs out.
                    client.Until(() => phases.Now != step.Phase, "the tutorial past " + step.Phase);
                }
                // After the last end turn, the remaining talk is tapped through until the alerter
                // shows the first starter deck offer.
                TapUntil(client, () => TestClient.Active("Alerter/window"), "the starter deck offer");
                // Both entrants' points and the player's HP are fixed by the scripted turns, so
                // any changed step shows up here.
                Assert.Equal(7, Game.Instance.PlayerEntrant().SherdPoint);
                Assert.Equal(2, Game.Instance.Entrant(1).SherdPoint);
                Assert.Equal(10, Game.Instance.PlayerEntrant().HP);
                Assert.Equal("攻撃タイプ", GameObject.Find("Alerter/titleText").GetComponent<Text>().text);
                // No turns the alerter to the second offer, whose title is checked before Yes
                // takes it.
                Alerter.Instance.OnNo();
                Assert.Equal("購買タイプ", GameObject.Find("Alerter/titleText").GetComponent<Text>().text);
                Alerter.Instance.OnYes();
                // Taps on past the offer into the register scene; the player still has no avatar
                // there.
                TapUntil(client, () => TestClient.Find<RegisterController>() != null, "the register scene");
                Assert.Equal(PlayerState.AvatarRegister, Player.Instance.GetState());

                var register = TestClient.Find<RegisterController>();
                client.Until(() => register.avatarImage.All(a => a.OK), "the candidates' pictures");
                // Index 1 is the second candidate, as in RegisterAvatar.
                register.SelectAvatar(1);
                EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), "learner");
                register.OKAvatarName();
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby && TestClient.Find<LobbyController>() != null, "the lobby");
                var name = GameObject.Find("Lobby/avatarInfo/Name");
                // The name label may be a UI Text or a TextMeshPro text; Text is tried first.
                client.Until(() => (name.GetComponent<Text>()?.text ?? name.GetComponent<TMPro.TMP_Text>().text) == "learner", "the avatar's name in the lobby");
                client.Run(1f); // the picture's capture starts a little after the name shows (as in RegisterAvatar)
                client.Until(() => !MergeUI.Instance.IsBusy, "the lobby's avatar picture");
                LobbyController.Instance.GoToDeckSelect();
                client.Until(() => TestClient.Find<DeckSelectController>() != null && TestClient.Active("DeckSelectDecks[0]/deckName"), "the deck list");
                client.Run(1f);
                // The chosen starter deck comes first in the list, with its three character
                // pictures in that order.
                Assert.Equal("購買型デッキ", GameObject.Find("DeckSelectDecks[0]/deckName").GetComponent<Text>().text);
                Assert.Equal(new[] { "002", "003", "001" },
                    Enumerable.Range(0, 3).Select(i => GameObject.Find("DeckSelectDecks[0]/charaImages[" + i + "]").GetComponent<Image>().sprite.name));
                // No exception may have been caught by the engine host anywhere in the run.
                Assert.Empty(EngineHost.Exceptions);
            }
        }
    }
}
