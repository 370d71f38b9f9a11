/*
 * Holds battle helpers that other test classes import statically, plus tests of the battle's
 * opening, the characters' lines, card drops and turns. EnterBattle opens matching for a new
 * account and runs an optional arrange step before the deck is chosen. It then starts a casual
 * match, clears earlier exceptions and waits for the first play phase with five pickable cards.
 * Drag presses and moves the pointer the way a player does, and EndTurn ends the play and waits
 * for either the next play phase or the result. Each test chains these calls and ends by asserting
 * that no engine exception was logged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unlight.Models;
using UnityEngine;
using Xunit;

namespace Unlight.Tests
{
    public class BattleTests
    {
        /// <summary>A casual match from the matching screen, until the first turn's play phase with its hand of five.</summary>
        internal static EntrantManager EnterBattle(TestClient client, string name, System.Action arrange = null)
        {
            // Opens the matching screen for an account with that name.
            var match = MatchTests.OpenMatch(client, name);
            // Runs after the account exists but before the deck is chosen and the match starts, so
            // changes to the server's cards show up in the deal.
            arrange?.Invoke();
            GameObject.Find("Match/DuelSelectDecks[0]").GetComponent<DuelSelectDeck>().OnClick();
            match.OnButtonCasual();
            client.Until(() => MainController.Instance.State == MainController.SceneState.Battle, "the battle");
            // Drops exceptions from earlier scenes, so a test's final check covers only the
            // battle.
            EngineHost.Exceptions.Clear();
            client.Until(() => PlayPhase(client, 5), "the first play phase", 90f);
            return TestClient.Find<EntrantManager>();
        }

        /// <summary>The player may play and holds that many cards (the draw shown).</summary>
        internal static bool PlayPhase(TestClient client, int cards)
        {
            var entrants = TestClient.Find<EntrantManager>();
            // True only when the manager and hand exist, input is on, the hand holds exactly that
            // many cards and every one is pickable.
            return entrants != null && entrants.entrantHand != null && !InputGestureManager.Instance.IsAllOff &&
                entrants.entrantHand.GetCardCount() == cards && Enumerable.Range(0, cards).All(i => entrants.entrantHand.GetCard(i).IsPickable());
        }

        internal static Vector2 At(Component c) => EngineHost.ScreenPosition(c.gameObject);

        /// <summary>Drags a hand card as a player does: press on the hand's touch area (above the hand), slide along it to the
        /// card's column (the area splits its width, centred on the table, into one column per card), then up onto the
        /// target (the card rides a little above the pointer).</summary>
        internal static void Drag(TestClient client, EntrantManager entrants, Card card, Vector2 target)
        {
            var touchArea = entrants.entrantHand.transform.Find("handTouchArea");
            client.Until(() => touchArea.gameObject.activeInHierarchy && !InputGestureManager.Instance.IsAllOff, "the hand to be touchable");
            Vector2 area = At(touchArea);
            int n = entrants.entrantHand.GetCardCount();
            // The columns span min(1 + n·0.5, 5) world units centred on 0; for n = 5 the width is
            // 3.5, so card 2's column is -1.75 + 2.5·0.7 = 0.
            float width = Mathf.Min(1f + n * 0.5f, 5f), column = -width / 2 + (card.HolderIndex + 0.5f) * width / n;
            // The press starts 250 px left of the touch area's centre, still inside the area.
            EngineHost.PointerDown(area.x - 250, area.y);
            client.Run(0.1f);
            // Only x is taken from the column's world point; y stays on the touch area.
            EngineHost.PointerMove(Camera.main.WorldToScreenPoint(new Vector3(column, 0, 0)).x, area.y);
            client.Run(0.3f);
            // The pointer stops 20 px below the target, so the card riding above it is over the
            // target.
            EngineHost.PointerMove(target.x, target.y - 20);
            client.Run(1f);
            EngineHost.PointerUp(target.x, target.y - 20);
            client.Run(1f);
        }

        /// <summary>A hand card of that kind without a power (a power opens a selection first).</summary>
        internal static Card HandCard(EntrantManager entrants, bool attack)
        {
            var hand = entrants.entrantHand;
            // With attack, the first powerless attack card; otherwise the first powerless card
            // that purchases but can't attack; null when there is none.
            return Enumerable.Range(0, hand.GetCardCount()).Select(hand.GetCard).FirstOrDefault(c => c.CardData.PowerID == 0 && (attack ? c.IsAttackCard : c.IsPurchaseCard && !c.IsAttackCard));
        }

        [Fact]
        public void TheBattleOpensWithBothAvatarsTheTableTheDiceAndAHandOfFive()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var entrants = EnterBattle(client, "opener");
                var ui = TestClient.Find<EntrantUI>();
                // Avatar 0 is the player and avatar 1 the bot.
                Assert.Equal("opener", ui.GetEntrantAvatar(0).AvataInfoUI.NameText.text);
                Assert.StartsWith("Bot", ui.GetEntrantAvatar(1).AvataInfoUI.NameText.text);
                Assert.True(ui.GetEntrantAvatar(1).AvataInfoUI.AvatarFace.OK);
                var table = entrants.Entrant.GetTable();
                // All four table slots hold either a monster or an artifact.
                Assert.All(Enumerable.Range(0, 4), i => Assert.True(table.GetFigure(i).IsMonster || table.GetFigure(i).IsArtifact));
                Assert.Equal(4, Game.Instance.Table.BaseDiceSet.Length);
                Assert.Equal(4, table.DiceManager.GetComponentsInChildren<Dice>().Length);
                // All three supply cards carry a price above zero.
                Assert.Equal(3, Enumerable.Range(0, 3).Count(i => entrants.entrantSupply.GetCard(i).CardData.Price > 0));
                var hand = Enumerable.Range(0, 5).Select(i => entrants.entrantHand.GetCard(i).ID).ToArray();
                // The hand must be the server's logged draw, card for card and in order.
                Assert.True(server.Logged("ScGameDrawPhase [" + string.Join(",", hand) + "]"));
                Assert.Empty(EngineHost.Exceptions);
            }
        }
    
        [Fact]
        public void TheDecksCharactersSpeakAtThePlayPhaseAndOnTheBattlesEvents()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                // Seed 8 gives a deal in which a battle event makes a character speak before the
                // game ends.
                server.Server.Options.Seed = 8;
                // the lines spoken lately are kept as long as the game runs (here: the other tests' battles); a new start has none
                ((List<Talk>)typeof(TalkKindSet).GetField("__history", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                var entrants = EnterBattle(client, "talker");
                // The master data's lines, kept only for the characters in this game's supply, so
                // each line shown can be matched to its kind.
                var lines = JsonUtility.FromJson<TalkParamSet>(Resources.Load<TextAsset>("MasterData/TalkParamSet").text).Array
                    .Where(t => Player.Instance.CurrentSupplyCharaIDs.Contains(t.character_id)).ToList();
                var talk = TestClient.Find<CharaTalk>();
                client.Until(() => talk.Text.text.Length > 0, "a line at the play phase's start");
                string first = talk.Text.text;
                // The first line shown is of kind 9 and must match exactly one master line.
                Assert.Equal(9, lines.Single(t => t.content == first).kind);
                // Plays on, turn by turn, until the shown line changes.
                for (int turn = 2; talk.Text.text == first; turn++)
                {
                    var table = entrants.Entrant.GetTable();
                    // Attacks the weakest monster with every powerless attack card, so that battle
                    // events happen.
                    var monster = Enumerable.Range(0, 4).Where(i => table.GetFigure(i) != null && table.GetFigure(i).IsMonster).Select(table.GetCard).OrderBy(c => c.CardData.HP).FirstOrDefault();
                    var hand = entrants.entrantHand;
                    var swords = Enumerable.Range(0, hand.GetCardCount()).Select(hand.GetCard).Where(c => c.IsAttackCard && c.CardData.PowerID == 0).ToList();
                    if (monster != null) foreach (var sword in swords) Drag(client, entrants, sword, At(monster));
                    Assert.True(EndTurn(client, turn), "a line on an event of the battle before its end");
                }
                // The new line comes from a kind other than 9.
                Assert.NotEqual(9, lines.Single(t => t.content == talk.Text.text).kind);
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        internal static string Text(Component c, string child) => c.transform.Find(child).GetComponent<TMPro.TMP_Text>().text;

        /// <summary>Ends the play and waits for the next turn's play phase; false when the game ended instead (the result shows).</summary>
        internal static bool EndTurn(TestClient client, int turn)
        {
            // the button does nothing while the hand is untouchable (a drop still waiting for the server's answer)
            client.Until(() => !InputGestureManager.Instance.IsAllOff, "the end of the turn to be allowed");
            TestClient.Find<EntrantUI>().OnPlayerTurnEnd();
            // Waits up to 120 s for either the result board or this turn's sign together with a
            // play phase of five cards.
            client.Until(() => TestClient.Active("result") || Text(TestClient.Find<EntrantUI>(), "turnSign") == turn.ToString() && PlayPhase(client, 5), "turn " + turn, 120f);
            return !TestClient.Active("result");
        }

        [Fact]
        public void CardsGoOnThePilesTheirKindAllowsAndOthersComeBack()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                // a seeded deal: the table and hands this test needs come before the stage's last turn
                server.Server.Options.Seed = 1;
                var entrants = EnterBattle(client, "dropper");
                var table = entrants.Entrant.GetTable();
                var supply = entrants.entrantSupply;
                // the hand and the table are dealt at random: what this turn can't do waits for the next
                bool monster = false, artifact = false, bought = false, refused = false;
                for (int turn = 2; !(monster && artifact && bought && refused); turn++)
                {
                    // Returns the first slot holding a monster (or an artifact), or -1 when there
                    // is none.
                    int slot(bool isMonster) => Enumerable.Range(0, 4).FirstOrDefault(i => table.GetFigure(i) != null && table.GetFigure(i).IsMonster == isMonster, -1);
                    var attacker = HandCard(entrants, true);
                    if (!monster && attacker != null && slot(true) >= 0)
                    {
                        int id = attacker.ID, count = entrants.entrantHand.GetCardCount();
                        Drag(client, entrants, attacker, At(table.GetCard(slot(true))));
                        client.Until(() => entrants.entrantHand.GetCardCount() == count - 1, "the attack card on the monster's pile");
                        // The monster's pile holds exactly the card dropped on it.
                        Assert.Equal(new[] { id }, Game.Instance.PlayerEntrant().GetPiledCards(slot(true), true));
                        monster = true;
                    }
                    var buyer = HandCard(entrants, false);
                    if (!artifact && buyer != null && slot(false) >= 0)
                    {
                        int count = entrants.entrantHand.GetCardCount();
                        Drag(client, entrants, buyer, At(table.GetCard(slot(false))));
                        client.Until(() => entrants.entrantHand.GetCardCount() == count - 1, "the purchase card on the artifact's pile");
                        artifact = true;
                    }
                    buyer = HandCard(entrants, false);
                    if (!bought && buyer != null)
                    {
                        var top = supply.GetCard(1);
                        Drag(client, entrants, buyer, At(top));
                        // The price left is the supply card's price minus the card's GP, floored
                        // at 0: price 4 and GP 1 leave 3, GP 5 leaves 0.
                        int left = top.CardData.Price - buyer.CardData.GP;
                        client.Until(() => top.LeftPrice == System.Math.Max(0, left), "the supply card's price left");
                        bought = true;
                    }
                    // A card that can't purchase and has no power: the artifact pile doesn't take
                    // it.
                    var attackOnly = Enumerable.Range(0, entrants.entrantHand.GetCardCount()).Select(entrants.entrantHand.GetCard).FirstOrDefault(c => !c.IsPurchaseCard && c.CardData.PowerID == 0);
                    if (!refused && attackOnly != null && slot(false) >= 0)
                    {
                        int count = entrants.entrantHand.GetCardCount();
                        Drag(client, entrants, attackOnly, At(table.GetCard(slot(false))));
                        // After 2 s, the card is back in the hand and still pickable.
                        client.Run(2f);
                        Assert.Equal(count, entrants.entrantHand.GetCardCount());
                        Assert.True(attackOnly.IsPickable());
                        // the server refuses it too: the card stays in the hand, which is touchable again
                        BattleController.Instance.DropCard(attackOnly.ID, attackOnly.HolderIndex, 1, slot(false));
                        client.Until(() => server.Logged("ScEntrantDropCardFailureEvent 0 " + attackOnly.ID), "the refusal");
                        client.Until(() => !InputGestureManager.Instance.IsAllOff, "the hand touchable again");
                        Assert.Equal(count, entrants.entrantHand.GetCardCount());
                        refused = true;
                    }
                    // The turn is ended only while something is still left to do, so the loop
                    // exits in the turn where everything is done.
                    if (!(monster && artifact && bought && refused)) EndTurn(client, turn);
                }
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        [Fact]
        public void EndingTheTurnStartsTheNextAndTheDiscardRefillsTheDeck()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                EnterBattle(client, "ender");
                var me = Game.Instance.PlayerEntrant();
                for (int turn = 2; turn <= 4; turn++)
                {
                    EndTurn(client, turn);
                    // Each ended turn discards a hand of five: after ending turn 4, 5 × 3 = 15
                    // cards.
                    Assert.Equal(5 * (turn - 1), me.TrashList.Count);
                    // The on-screen discard counter shows the same number.
                    Assert.Equal(5 * (turn - 1), int.Parse(Text(BattleController.Instance, "discardCountInfo")));
                }
                // 20 drawn of 24: the fifth hand takes the last 4 and one of the shuffled discard
                EndTurn(client, 5);
                // Once the discard was shuffled back and one card drawn, the rest is in the deck
                // and the discard is empty.
                Assert.Empty(me.TrashList);
                Assert.Equal(5, me.HandList.Count);
                Assert.Empty(EngineHost.Exceptions);
            }
        }
}
}
