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
        static IEnumerable<Card> Hand(EntrantManager e) => Enumerable.Range(0, e.entrantHand.GetCardCount()).Select(e.entrantHand.GetCard).ToList();

        static void Press(string button)
        {
            var go = GameObject.Find(button);
            go.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
        }

        /// <summary>The result board after the last turn: Next, then the player's board, then its button.</summary>
        static void LeaveResult(TestClient client, string button)
        {
            client.Until(() => GameObject.Find("result/backButton[0]").GetComponent<CanvasGroup>().interactable, "the result's next button", 120f);
            Press("result/backButton[0]");
            client.Until(() => GameObject.Find(button).GetComponent<CanvasGroup>().interactable, "the player's board", 90f);
            Press(button);
        }

        [Fact]
        public void PurchasesAndAttacksResolveAndTheLoserGoesBackToMatching()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                server.Server.Options.Seed = 5;
                var entrants = EnterBattle(client, "resolver");
                var table = entrants.Entrant.GetTable();
                int gems = Player.Instance.Avatar.Gems;
                bool bid = false, bought = false, defeated = false, hurt = false;
                for (int turn = 2; ; turn++)
                {
                    Card Figure(int i) => table.GetFigure(i) != null ? table.GetCard(i) : null;
                    var artifacts = Enumerable.Range(0, 4).Where(i => Figure(i) != null && table.GetFigure(i).IsArtifact).OrderBy(i => Figure(i).CardData.Price).ToList();
                    var monsters = Enumerable.Range(0, 4).Where(i => Figure(i) != null && table.GetFigure(i).IsMonster).OrderBy(i => Figure(i).CardData.HP).ToList();
                    var coins = Hand(entrants).Where(c => c.IsPurchaseCard && c.CardData.PowerID == 0).ToList();
                    var swords = Hand(entrants).Where(c => c.IsAttackCard && !c.IsPurchaseCard && c.CardData.PowerID == 0).ToList();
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
                    if (!EndTurn(client, turn)) break;
                }
                var me = Game.Instance.PlayerEntrant();
                Assert.True(bid && bought && defeated && hurt);
                Assert.True(server.Logged("ScEntrantFailedGotArtifactEvent 0") || server.Logged("ScEntrantGotArtifactEvent 1"));
                Assert.True(server.Logged("ScEntrantGotArtifactEvent 0"));
                Assert.True(server.Logged("ScEntrantDefeatMonsterEvent 0"));
                Assert.True(me.HP < 20);
                // this deal ends in a loss: its board, then back to matching
                Assert.True(me.SherdPoint < Game.Instance.Entrant(1).SherdPoint);
                Assert.Equal(gems + 2, Player.Instance.Avatar.Gems);
                LeaveResult(client, "result/backButton[2]");
                client.Until(() => MainController.Instance.State == MainController.SceneState.Match && MatchController.Instance != null && MatchController.Instance.HasStageInfo(), "the matching screen", 90f);
                Assert.Empty(EngineHost.Exceptions);
            }
        }
    }
}
