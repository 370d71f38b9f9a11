/*
 * Plays seeded battles to their end through the client's UI and checks what the server logged and
 * what the client shows afterwards. Each test starts a TestServer and a TestClient and enters a
 * battle with EnterBattle. It then drives the game with Drag, Click and pointer calls, waiting
 * with client.Until for each effect to appear. The helpers here wrap the result board
 * (LeaveResult) and power selections (PlayPower, Finish). Turns advance through EndTurn, whose
 * false return ends each test's turn loop.
 */
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;
using UnityEngine;
using Xunit;
using static Unlight.Tests.BattleTests;

namespace Unlight.Tests
{
    /// <summary>Battles played to their end on seeded stand-in battles (the same plays give the same deals).</summary>
    public class BattleResolutionTests
    {
        /// <summary>
        /// Reads the hand by index from 0 to GetCardCount and copies it into a list, so later drags
        /// during a loop don't change the sequence being walked.
        /// </summary>
        static IEnumerable<Card> Hand(EntrantManager e) => Enumerable.Range(0, e.entrantHand.GetCardCount()).Select(e.entrantHand.GetCard).ToList();

        /// <summary>
        /// Finds the object by its hierarchy path and fires the Button's click handler directly
        /// with null event data, without going through pointer input.
        /// </summary>
        static void Click(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);

        /// <summary>The result board after the last turn: Next, then the player's board, then its button.</summary>
        static void LeaveResult(TestClient client, string button)
        {
            // Button index 0 of the result board is Next; the wait ends only once its CanvasGroup
            // turns interactable, with up to 120 seconds allowed.
            client.Until(() => GameObject.Find("result/backButton[0]").GetComponent<CanvasGroup>().interactable, "the result's next button", 120f);
            Click("result/backButton[0]");
            // The second board's button differs by outcome: the win test passes backButton[1] and
            // the loss test passes backButton[2].
            client.Until(() => GameObject.Find(button).GetComponent<CanvasGroup>().interactable, "the player's board", 90f);
            Click(button);
        }

        [Fact]
        public void PurchasesAndAttacksResolveAndTheWinnerGoesBackToTheLobbyWithTheRewards()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                // The seed is set before the battle is entered so the same plays get the same
                // deals on every run.
                server.Server.Options.Seed = 8;
                // the deck's swords and coins are the stronger kinds (as bought earlier)
                var entrants = EnterBattle(client, "resolver", () =>
                {
                    // The lock is held while the server's account cards are edited; ids ending in
                    // 01 become 02 and ids ending in 03 become 04.
                    lock (server.Server.Sync)
                        foreach (var c in server.Server.Accounts.List.Single().Avatar.Cards.Where(c => c.CardId % 100 == 1 || c.CardId % 100 == 3))
                            c.CardId++;
                });
                var table = entrants.Entrant.GetTable();
                // Gems before the battle, compared with the total after the lobby is reached to
                // measure the reward.
                int gems = Player.Instance.Avatar.Gems;
                // Each flag marks one scenario done, so each scenario is played at most once; all
                // four must be set by the end of the battle.
                bool bid = false, bought = false, defeated = false, hurt = false;
                // No loop condition: the loop ends only when EndTurn reports that no further turn
                // follows.
                for (int turn = 2; ; turn++)
                {
                    // Gives the card in table slot i only when a figure occupies it, so emptied
                    // slots read as null and drop out of the lists below.
                    Card Figure(int i) => table.GetFigure(i) != null ? table.GetCard(i) : null;
                    // Artifacts are sorted by ascending price, so artifacts[0] is the cheapest and
                    // Last() the dearest; monsters are sorted by ascending HP the same way.
                    var artifacts = Enumerable.Range(0, 4).Where(i => Figure(i) != null && table.GetFigure(i).IsArtifact).OrderBy(i => Figure(i).CardData.Price).ToList();
                    var monsters = Enumerable.Range(0, 4).Where(i => Figure(i) != null && table.GetFigure(i).IsMonster).OrderBy(i => Figure(i).CardData.HP).ToList();
                    // Only plain cards (PowerID 0) are used here; power cards are left to the
                    // other test.
                    var coins = Hand(entrants).Where(c => c.IsPurchaseCard && c.CardData.PowerID == 0).ToList();
                    var swords = Hand(entrants).Where(c => c.IsAttackCard && !c.IsPurchaseCard && c.CardData.PowerID == 0).ToList();
                    // Buys the cheapest artifact when the coins' GP covers its price; for example,
                    // coins of 2, 2 and 1 against a price of 4 sum to 5, and all three are dragged
                    // onto it.
                    if (!bought && artifacts.Count > 0 && coins.Sum(c => c.CardData.GP) >= Figure(artifacts[0]).CardData.Price)
                    {
                        foreach (var c in coins) Drag(client, entrants, c, At(Figure(artifacts[0])));
                        bought = true;
                    }
                    else if (!bid && artifacts.Count > 0 && coins.Any(c => c.CardData.GP < Figure(artifacts.Last()).CardData.Price))
                    {
                        // a bid under the price: the artifact stays on the table
                        Drag(client, entrants, coins.First(c => c.CardData.GP < Figure(artifacts.Last()).CardData.Price), At(Figure(artifacts.Last())));
                        bid = true;
                    }
                    // Defeats the weakest monster when the swords' total BP reaches its HP,
                    // dragging every plain sword onto it.
                    if (!defeated && monsters.Count > 0 && swords.Sum(c => c.CardData.BP) >= Figure(monsters[0]).CardData.HP)
                    {
                        foreach (var c in swords) Drag(client, entrants, c, At(Figure(monsters[0])));
                        defeated = true;
                    }
                    else if (!hurt && swords.Count > 0 && monsters.Any(i => Figure(i).CardData.PowerID != 0 && Figure(i).CardData.HP > swords[0].CardData.BP))
                    {
                        Drag(client, entrants, swords[0], At(Figure(monsters.Last(i => Figure(i).CardData.PowerID != 0))));
                        hurt = true;
                    }
                    // the rest: attacks on the weakest monster, purchases on the cheapest artifact or the supply
                    foreach (var c in Hand(entrants).Where(c => c.CardData.PowerID == 0).ToList())
                    {
                        // Attack cards go to the first remaining monster, which has the lowest HP;
                        // purchase cards go to the cheapest remaining artifact, or failing that to
                        // supply card 1. Other cards get no target.
                        var target = c.IsAttackCard && monsters.Any(i => Figure(i) != null) ? Figure(monsters.First(i => Figure(i) != null))
                            : c.IsPurchaseCard && artifacts.Any(i => Figure(i) != null) ? Figure(artifacts.First(i => Figure(i) != null))
                            : c.IsPurchaseCard ? entrants.entrantSupply.GetCard(1) : null;
                        // Until the under-price bid has been made, the dearest artifact is skipped
                        // so it stays available for that bid.
                        if (target != null && (bid || target != Figure(artifacts.LastOrDefault()))) Drag(client, entrants, c, At(target));
                    }
                    // EndTurn returning false ends the battle loop.
                    if (!EndTurn(client, turn)) break;
                }
                var me = Game.Instance.PlayerEntrant();
                // Every scenario must have come up during the seeded battle.
                Assert.True(bid && bought && defeated && hurt);
                // The bid on artifact 0 either failed or artifact 1 was gotten; either event
                // satisfies this check.
                Assert.True(server.Logged("ScEntrantFailedGotArtifactEvent 0") || server.Logged("ScEntrantGotArtifactEvent 1"));
                Assert.True(server.Logged("ScEntrantGotArtifactEvent 0"));
                Assert.True(server.Logged("ScEntrantDefeatMonsterEvent 0"));
                // The player's HP must have dropped below 20.
                Assert.True(me.HP < 20);
                // a win: its board, then back to the lobby with the rewards
                Assert.True(me.SherdPoint > Game.Instance.Entrant(1).SherdPoint);
                LeaveResult(client, "result/backButton[1]");
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby && TestClient.Find<LobbyController>() != null, "the lobby", 90f);
                // A win adds exactly 10 gems; the loss in the last test adds 2.
                Assert.Equal(gems + 10, Player.Instance.Avatar.Gems);
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        /// <summary>Drops a card with a power on a supply pile and waits for the selection it opens.</summary>
        static void PlayPower(TestClient client, EntrantManager entrants, Card card, System.Func<bool> shown)
        {
            // Supply card 1 is also where purchase cards fall back to when no artifact is left.
            Drag(client, entrants, card, At(entrants.entrantSupply.GetCard(1)));
            client.Until(shown, "the selection of power " + card.CardData.PowerID);
            // Gives the client one more second after the selection shows before the caller acts on
            // it.
            client.Run(1f);
        }

        /// <summary>Presses OK (again while the selector still waits for the server's answer) until the selection closes.</summary>
        static void Finish(TestClient client, string button, System.Func<bool> closed)
        {
            // Each poll clicks the button again while the selection is still open, then reports
            // whether it has closed.
            client.Until(() =>
            {
                if (!closed()) Click(button);
                return closed();
            }, "the selection closed");
            // The hand counts as touchable again once InputGestureManager no longer reports all
            // input off.
            client.Until(() => !InputGestureManager.Instance.IsAllOff, "the hand touchable again");
        }

        [Fact]
        public void PowersAskForHandCardsDiceAndAChoice()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                // Seed 3 is set before the battle so the power cards arrive in the same order on
                // every run.
                server.Server.Options.Seed = 3;
                // the deck holds four of each character's power card (as bought earlier)
                var entrants = EnterBattle(client, "chooser", () =>
                {
                    // Card ids ending in 03, 04 or 05 are rewritten to end in 06 under the
                    // server's lock.
                    lock (server.Server.Sync)
                        foreach (var c in server.Server.Accounts.List.Single().Avatar.Cards.Where(c => c.CardId % 100 >= 3 && c.CardId % 100 <= 5))
                            c.CardId = c.CardId / 100 * 100 + 6;
                });
                // The selector and its Counter text both sit under the hand; a change in the
                // counter's text confirms that a pick has been made.
                var selector = entrants.entrantHand.transform.Find("cardSelector").GetComponent<CardSelector>();
                var counter = selector.transform.Find("Counter").GetComponent<TMPro.TMP_Text>();
                System.Func<bool> selectorClosed = () => !selector.gameObject.activeSelf;
                var me = Game.Instance.PlayerEntrant();
                bool none = false, hand = false, dice = false, choice = false;
                // Turns repeat until all four power scenarios have been played; in each turn every
                // power card in hand is tried.
                for (int turn = 2; !(none && hand && dice && choice); turn++)
                {
                    foreach (var card in Hand(entrants).Where(c => c.CardData.PowerID != 0).ToList())
                    {
                        // The expected hand size is the current size minus the power card being
                        // played.
                        int power = card.CardData.PowerID, count = me.HandList.Count - 1;
                        if (power == 9 && !none)
                        {
                            // nothing picked: allowed, none buried
                            PlayPower(client, entrants, card, () => selector.gameObject.activeSelf);
                            Finish(client, "cardSelector/OKButton", selectorClosed);
                            // The hand is exactly one card smaller: nothing was buried and nothing
                            // was drawn.
                            Assert.Equal(count, me.HandList.Count);
                            none = true;
                        }
                        else if (power == 9 && !hand)
                        {
                            // one picked: buried, one drawn in its place
                            PlayPower(client, entrants, card, () => selector.gameObject.activeSelf);
                            string before = counter.text;
                            // Picks the first card offered by the selector.
                            selector.OnSelectButton(0);
                            client.Until(() => counter.text != before, "the card picked");
                            Finish(client, "cardSelector/OKButton", selectorClosed);
                            // Exactly one card lies in the bury list.
                            client.Until(() => Game.Instance.Table.BuryCardList.Count() == 1, "the card buried");
                            // The hand returns to count, so the buried card was replaced by a
                            // draw: count minus one, plus one.
                            client.Until(() => me.HandList.Count == count, "the card drawn in its place");
                            hand = true;
                        }
                        else if (power == 30 && !dice)
                        {
                            PlayPower(client, entrants, card, () => GameObject.Find("select0") != null);
                            // at least one die must be picked: the end of the selection is refused until then
                            Click("EntrantUI/selectEndButtonButton");
                            // The refusal is checked through the server's log message.
                            client.Until(() => server.Logged("selection not finished: 0 picked of at least 1"), "the refusal");
                            var die = GameObject.Find("select0");
                            // Presses and releases at the die's screen position to pick it.
                            EngineHost.PointerDown(At(die.transform).x, At(die.transform).y);
                            EngineHost.PointerUp(At(die.transform).x, At(die.transform).y);
                            client.Until(() => server.Logged("ScEntrantSelectTmpDiceSuccessEvent"), "the die picked");
                            var diceManager = TestClient.Find<DiceManager>();
                            // The die to be rerolled is the one with index 0 and the name
                            // bace_dice.
                            var rerolled = diceManager.GetComponentsInChildren<Dice>().Single(d => d.Index == 0 && d.name == "bace_dice");
                            Vector3 rest = rerolled.transform.localPosition;
                            // hidden is the dice manager's y position while the dice are hidden;
                            // lowest tracks the lowest y position seen since.
                            float hidden = diceManager.transform.position.y, lowest = hidden;
                            Finish(client, "EntrantUI/selectEndButtonButton", () => server.Logged("ScTableChangeDiceEvent 0"));
                            // the dice are shown, the die rerolled, and only once it lies at its place again are they hidden
                            client.Until(() => (lowest = Mathf.Min(lowest, diceManager.transform.position.y)) < hidden - 4f && diceManager.transform.position.y > lowest, "the dice hidden again");
                            // The rerolled die is back at the local position it had before the
                            // reroll.
                            Assert.Equal(rest, rerolled.transform.localPosition);
                            dice = true;
                        }
                        else if (power == 41 && !choice)
                        {
                            // the choice opens on "no", which OK takes as it is (one must be chosen); then one that takes "yes"
                            int discarded = me.TrashList.Count;
                            PlayPower(client, entrants, card, () => selector.gameObject.activeSelf);
                            selector.OnSelectButton(0);
                            Finish(client, "cardSelector/OKButton", selectorClosed);
                            // The discard pile grows once the choice is taken.
                            client.Until(() => me.TrashList.Count > discarded, "the deck thrown into the discard");
                            choice = true;
                        }
                    }
                    // The battle must not end before all four scenarios have been seen.
                    Assert.True(EndTurn(client, turn));
                }
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        [Fact]
        public void PressedPilesShowTheirListsAndTheAiPlaysWhenTheTimerRunsOut()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                server.Server.Options.Seed = 3;
                var entrants = EnterBattle(client, "watcher");
                int gems = Player.Instance.Avatar.Gems;
                // Ends turn 2 first, so the piles are checked only after the first turn has been
                // played.
                Assert.True(EndTurn(client, 2));
                // a press on the discard pile lists its cards
                var trash = entrants.entrantTrash.GetComponentInChildren<Card>();
                EngineHost.PointerDown(At(trash).x, At(trash).y);
                // A 5-pixel move after the press starts the list view on the discard pile.
                EngineHost.PointerMove(At(trash).x + 5, At(trash).y + 5);
                client.Until(() => TestClient.Active("cardListWatcher"), "the discard's list");
                EngineHost.PointerUp(At(trash).x, At(trash).y);
                // Closes the list with its own button handler rather than a click.
                TestClient.Find<CardListWatcher>().OnCloseButton();
                client.Until(() => !TestClient.Active("cardListWatcher") && !InputGestureManager.Instance.IsAllOff, "the list closed");
                // a long press on a table card shows the cards piled on it
                var table = entrants.Entrant.GetTable();
                // Uses the first of table slots 0 to 3 that holds a figure.
                var figure = table.GetCard(Enumerable.Range(0, 4).First(i => table.GetFigure(i) != null));
                var at = At(figure);
                EngineHost.PointerDown(at.x, at.y);
                // Holds the press for up to 40 steps of 0.1 seconds, with x moving by 0 or 1 pixel
                // on alternate steps, until the featured view shows.
                for (int i = 0; i < 40 && !TestClient.Active("featuredCardView"); i++)
                {
                    EngineHost.PointerMove(at.x + i % 2, at.y);
                    client.Run(0.1f);
                }
                Assert.True(TestClient.Active("featuredCardView"));
                EngineHost.PointerUp(at.x, at.y);
                // the play timer runs out: the AI plays this turn for the player, who takes back the next one
                server.Server.Options.PlaySeconds = 3;
                // AIFaceSet[0] of avatar 0 is shown while the AI plays for the player.
                var ai = TestClient.Find<EntrantUI>().GetEntrantAvatar(0).AvataInfoUI.AIFaceSet[0];
                Assert.True(EndTurn(client, 3));
                client.Until(() => ai.activeSelf, "the AI's face");
                // Play time is set back to 60 seconds so the later turns do not time out.
                server.Server.Options.PlaySeconds = 60;
                // Waits, up to 120 seconds, for the turn sign to read 4 and for PlayPhase to
                // report turn 5.
                client.Until(() => Text(TestClient.Find<EntrantUI>(), "turnSign") == "4" && PlayPhase(client, 5), "the player's turn again", 120f);
                // Each later turn is ended by the player, and after each one the test waits for
                // the AI face to be hidden, until EndTurn reports the end of the battle.
                for (int turn = 5; EndTurn(client, turn); turn++) client.Until(() => !ai.activeSelf, "the player's face");
                // left to the bot, the game is lost: its board, then back to matching
                Assert.Equal(gems + 2, Player.Instance.Avatar.Gems);
                LeaveResult(client, "result/backButton[2]");
                // The wait ends only when the match scene has loaded stage info, not merely when
                // the state changes.
                client.Until(() => MainController.Instance.State == MainController.SceneState.Match && MatchController.Instance != null && MatchController.Instance.HasStageInfo(), "the matching screen", 90f);
                Assert.Empty(EngineHost.Exceptions);
            }
        }
    }
}
