// Part of the stand-in for the game's servers: the battle server's rules after the play (the resolution of the piles,
// the cards' powers and the selections they start, the AI that plays for a player whose timer ran out, the result and
// its rewards).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Unlight.StandIn
{
    public sealed partial class BattleServer
    {
        /// <summary>The selections a power starts: hand cards (answered by Cs*TmpCard), dice (Cs*TmpDice) or a choice
        /// (Cs*TmpChoice, the options 0 yes and 1 no).</summary>
        enum PickKind { Hand, Dice, Choice }

        /// <summary>An open selection: its options (hand card ids, dice colours, or the choices), how many may and must be
        /// picked, and the indexes of the options picked so far.</summary>
        sealed class Pick
        {
            public PickKind Kind;
            public int Power, May, Must;
            public Side Side;
            public List<int> Options;
            public List<int> Picked = new List<int>();
        }

        /// <summary>The cards' powers (PowerParamSet ids) this server applies: 9 buries up to two hand cards and draws as
        /// many, 30 rerolls one or two of the dice, 41 asks whether to throw the whole deck into the discard.</summary>
        static readonly Dictionary<int, (PickKind Kind, int May, int Must)> Powers = new Dictionary<int, (PickKind, int, int)>
        {
            [9] = (PickKind.Hand, 2, 0), [30] = (PickKind.Dice, 2, 1), [41] = (PickKind.Choice, 1, 1),
        };
        const int BuryAndDraw = 9, Reroll = 30, ThrowDeck = 41, ChoiceYes = 0, ChoiceNo = 1;
        /// <summary>A monster's power: when it still stands after the attacks, each entrant who attacked it takes its attack (bp).</summary>
        const int StrikeBack = 201;

        /// <summary>The client's tables (Unlight.Const): experience to the next character level, and rank points to the next
        /// rank, by level and rank; a better rank has a lower number, so a new avatar starts at the last one.</summary>
        static readonly int[] CharaLevelExp = { 0, 10, 20, 40, 70, 110, 160, 220, 290, 370, 460 };
        static readonly int[] RankPoints = { 0, 10, 20, 30, 40, 60, 80, 100, 130, 160, 200, 250, 300, 360, 430, 510, 600 };
        public const int LowestRank = 16;
        /// <summary>Rewards by the outcome (0 win, 1 draw, 2 loss): experience per character, rank points, gems.</summary>
        static readonly int[] CharaExp = { 10, 6, 4 }, RankGain = { 10, 3, -5 }, GemGain = { 10, 5, 2 };
        /// <summary>The achievement (AchievementParamSet) that counts the avatar's wins.</summary>
        const int WinsAchievement = 2;

        void RegisterPicks()
        {
            On("CsEntrantSelectTmpCard", "i:card b:index", (c, a) => Choose(c, PickKind.Hand, a.Int("index"), a.Int("card"), true));
            On("CsEntrantClearTmpCard", "i:card b:index", (c, a) => Choose(c, PickKind.Hand, a.Int("index"), a.Int("card"), false));
            On("CsEntrantFinishTmpSelectCard", "", (c, a) => FinishPick(c, PickKind.Hand));
            On("CsEntrantSelectTmpDice", "b:color b:index", (c, a) => Choose(c, PickKind.Dice, a.Int("index"), a.Int("color"), true));
            On("CsEntrantClearTmpDice", "b:color b:index", (c, a) => Choose(c, PickKind.Dice, a.Int("index"), a.Int("color"), false));
            On("CsEntrantFinishTmpSelectDice", "", (c, a) => FinishPick(c, PickKind.Dice));
            On("CsEntrantSelectTmpChoice", "b:index", (c, a) => Choose(c, PickKind.Choice, a.Int("index"), a.Int("index"), true));
            On("CsEntrantClearTmpChoice", "b:index", (c, a) => Choose(c, PickKind.Choice, a.Int("index"), a.Int("index"), false));
            On("CsEntrantFinishTmpSelectChoice", "", (c, a) => FinishPick(c, PickKind.Choice));
        }

        /// <summary>Runs a step after that many seconds (of the client's time when paced), unless the battle is over.</summary>
        void Later(Battle b, double seconds, Action step, bool paced = true)
        {
            Task.Delay(TimeSpan.FromSeconds(paced ? seconds / Game.Options.BattleSpeed : seconds)).ContinueWith(_ =>
            {
                lock (Game.Sync)
                {
                    if (b.Over) return;
                    try { step(); }
                    catch (Exception e) { Log("error in the battle: " + e); }
                }
            });
        }

        // ---- powers and selections ----

        /// <summary>A card with a power that needs a choice: the player gets the matching selection (ScEntrantStartBuryFromHandEvent:
        /// hand card ids, may, must, power id; ScEntrantStartSelectDiceEvent: dice colours, may, must;
        /// ScEntrantStartThrowFromDeckEvent: no ids, may, must, power id). The bot, and the AI for the player, take the last
        /// options they must at once.</summary>
        void Power(Battle b, Side s, int card)
        {
            int power = CardData(card)?.Int("power_id") ?? 0;
            if (!Powers.TryGetValue(power, out var p)) return;
            var options = p.Kind == PickKind.Hand ? s.Hand.ToList() : p.Kind == PickKind.Dice ? b.Dice.ToList() : new List<int> { ChoiceYes, ChoiceNo };
            if (options.Count == 0) return;
            var pick = new Pick { Kind = p.Kind, Power = power, Side = s, Options = options, May = Math.Min(p.May, options.Count), Must = Math.Min(p.Must, options.Count) };
            if (s.Index != 0 || s.Ai)
            {
                AutoPick(pick);
                Apply(b, pick);
                return;
            }
            b.Pick = pick;
            var c = b.Conn;
            if (p.Kind == PickKind.Hand) Send(c, Sc("ScEntrantStartBuryFromHandEvent").Ints(options).Byte(pick.May).Byte(pick.Must).Int(power));
            else if (p.Kind == PickKind.Dice) Send(c, Sc("ScEntrantStartSelectDiceEvent").Ints(options).Byte(pick.May).Byte(pick.Must));
            else Send(c, Sc("ScEntrantStartThrowFromDeckEvent").Ints(new int[0]).Byte(pick.May).Byte(pick.Must).Int(power));
        }

        static void AutoPick(Pick p)
        {
            p.Picked.Clear();
            p.Picked.AddRange(Enumerable.Range(p.Options.Count - p.Must, p.Must));
        }

        /// <summary>Picks (or clears) an option of the open selection: hand cards and dice by their index in the options and
        /// their id or colour, choices by their value. Sc{Select|Clear}Tmp{Card|Dice|Choice}{Success|Failure}Event repeat the
        /// request's fields.</summary>
        void Choose(Connection c, PickKind kind, int index, int id, bool select)
        {
            if (!battles.TryGetValue(c, out var b)) return;
            Back(b);
            var p = b.Pick;
            bool ok = p != null && p.Kind == kind && index < p.Options.Count && p.Options[index] == id &&
                      (select ? !p.Picked.Contains(index) && p.Picked.Count < p.May : p.Picked.Contains(index));
            if (ok && select) p.Picked.Add(index);
            else if (ok) p.Picked.Remove(index);
            var w = Sc("ScEntrant" + (select ? "Select" : "Clear") + "Tmp" + kind.ToString().Replace("Hand", "Card") + (ok ? "Success" : "Failure") + "Event");
            if (kind == PickKind.Hand) w.Int(id).Byte(index);
            else if (kind == PickKind.Dice) w.Byte(id).Byte(index);
            else w.Byte(index);
            Send(c, w);
        }

        /// <summary>Finishes the open selection once at least the options it must have are picked (else it stays open),
        /// applies the power and tells the client (ScEntrantFinishTmpAction 1; the hand is touchable again).</summary>
        void FinishPick(Connection c, PickKind kind)
        {
            if (!battles.TryGetValue(c, out var b)) return;
            Back(b);
            var p = b.Pick;
            if (p == null || p.Kind != kind || p.Picked.Count < p.Must)
            {
                Log("selection not finished: " + (p == null || p.Kind != kind ? "none open" : p.Picked.Count + " picked of at least " + p.Must));
                return;
            }
            EndPick(b, p);
        }

        void EndPick(Battle b, Pick p)
        {
            b.Pick = null;
            Apply(b, p);
            Send(b.Conn, Sc("ScEntrantFinishTmpAction").Byte(1));
            Send(b.Conn, Sc("ScEntrantUntouchableOffEvent"));
        }

        void Apply(Battle b, Pick p)
        {
            var s = p.Side;
            var c = b.Conn;
            bool me = s.Index == 0;
            if (p.Power == BuryAndDraw)
            {
                var at = p.Picked.OrderBy(i => i).ToList();
                var ids = at.Select(i => s.Hand[i]).ToList();
                if (ids.Count == 0) return;
                foreach (int i in at.OrderByDescending(i => i)) s.Hand.RemoveAt(i);
                if (me) Send(c, Sc("ScEntrantBuryFromHandCardsEvent").Byte(s.Index).Ints(ids).Ints(at));
                foreach (int id in ids)
                {
                    s.All.Remove(id);
                    Send(c, Sc("ScEntrantBuriedCardEvent").Byte(s.Index).Int(id));
                    Send(c, Sc("ScEntrantDecCardEvent").Byte(s.Index).Int(id));
                }
                var drawn = Draw(s, ids.Count);
                if (me) Send(c, Sc("ScEntrantDrawCardEvent").Ints(drawn));
            }
            else if (p.Power == Reroll)
            {
                // ScTableChangeDiceEvent layout: the die's index, its new colour
                foreach (int i in p.Picked)
                {
                    b.Dice[i] = Game.Random.Next(6);
                    Send(c, Sc("ScTableChangeDiceEvent").Byte(i).Byte(b.Dice[i]));
                }
            }
            else if (p.Power == ThrowDeck && p.Picked.Contains(ChoiceYes))
            {
                if (me) Send(c, Sc("ScEntrantThrowCardsFromDeckEvent").Byte(s.Index).Ints(s.Deck));
                s.Trash.AddRange(s.Deck);
                s.Deck.Clear();
            }
        }

        // ---- the play timer and the AI ----

        void StartTimer(Battle b)
        {
            int turn = b.Turn;
            Later(b, Game.Options.PlaySeconds, () => { if (b.Turn == turn && b.Playing && !b.Me.Ended) TimeUp(b); }, false);
        }

        /// <summary>The player let the play timer run out: the AI takes over (ScToAi: the entrant's index), answers an open
        /// selection and plays the rest of the hand.</summary>
        void TimeUp(Battle b)
        {
            if (!b.Me.Ai)
            {
                b.Me.Ai = true;
                Send(b.Conn, Sc("ScToAi").Byte(b.Me.Index));
            }
            if (b.Pick != null)
            {
                AutoPick(b.Pick);
                EndPick(b, b.Pick);
            }
            AutoPlay(b, b.Me);
        }

        /// <summary>The player acts again: they take back their seat from the AI (ScToPlayer: the entrant's index).</summary>
        void Back(Battle b)
        {
            if (!b.Me.Ai) return;
            b.Me.Ai = false;
            Send(b.Conn, Sc("ScToPlayer").Byte(b.Me.Index));
        }

        /// <summary>The bot's play (and the AI's for the player): when its purchase cards together reach the price of the
        /// cheapest artifact they all go there, else onto its supply pile with the cheapest card; its attack cards go on the
        /// monster with the fewest HP, unless that monster's attack could take its last hit points; then it ends its play.</summary>
        void AutoPlay(Battle b, Side s)
        {
            int Drop(int card) => CardData(card)?.Int("drop_type") ?? 0;
            int Of(int card, string field) => CardData(card)?.Int(field) ?? 0;
            var slots = Enumerable.Range(0, TableSlots).Where(t => b.Table[t] != 0).ToList();
            int gp = s.Hand.Where(x => (Drop(x) & 2) != 0).Sum(x => Of(x, "gp"));
            int artifact = slots.Where(t => Of(b.Table[t], "kind") == KindArtifact && Of(b.Table[t], "price") <= gp)
                .OrderBy(t => Of(b.Table[t], "price")).DefaultIfEmpty(-1).First();
            int monster = slots.Where(t => Of(b.Table[t], "kind") == KindMonster && Of(b.Table[t], "bp") < s.Hp)
                .OrderBy(t => b.TableHp[t]).DefaultIfEmpty(-1).First();
            int supply = Enumerable.Range(0, s.Supply.Count).Where(i => s.Supply[i].Count > 0)
                .OrderBy(i => Of(s.Supply[i][0], "price")).DefaultIfEmpty(-1).First();
            for (int i = s.Hand.Count - 1; i >= 0; i--)
            {
                if (i >= s.Hand.Count) continue;
                int card = s.Hand[i], d = Drop(card);
                var (dist, at) = (d & 2) != 0 && artifact >= 0 ? (DistTable, artifact)
                    : (d & 1) != 0 && monster >= 0 ? (DistTable, monster) : (d & 2) != 0 && supply >= 0 ? (DistSupply, supply) : (0, -1);
                if (at < 0 || Refusal(b, s, card, i, dist, at) != null) continue;
                Place(b, s, i, dist, at);
                Power(b, s, card);
            }
            EndPlay(b, s);
        }

        // ---- resolution ----

        /// <summary>The drops on a pile in the order they are opened: the entrant with fewer shard points first (then by
        /// index), each entrant's cards as dropped.</summary>
        List<(Side Side, int Card)> PileDrops(Battle b, int dist, int index) =>
            b.Sides.OrderBy(s => s.Sp).ThenBy(s => s.Index)
                .SelectMany(s => s.Drops.Where(d => d.Dist == dist && d.Index == index).Select(d => (s, d.Card))).ToList();

        /// <summary>The entrant with the highest total (at least <paramref name="need"/>); on a tie the one opened first.</summary>
        static Side Top(List<(Side Side, int Total)> totals, int need)
        {
            (Side Side, int Total) best = (null, -1);
            foreach (var t in totals) if (t.Total >= need && t.Total > best.Total) best = t;
            return best.Side;
        }

        static List<(Side Side, int Total)> Totals(List<(Side Side, int Card)> drops, Func<int, int> points) =>
            drops.GroupBy(d => d.Side).Select(g => (g.Key, g.Sum(d => points(d.Card)))).ToList();

        /// <summary>Resolves the turn once both entrants ended their play: purchases first (the artifact piles, then the
        /// supply piles), then attacks (the monster piles), then the hands go to the discard and the next turn starts or
        /// the game ends. Each step waits for the client's animations of the one before (a table card must still be there
        /// when the client opens its pile).</summary>
        void Resolve(Battle b)
        {
            b.Playing = false;
            var steps = new List<Func<double>>();
            var piles = Enumerable.Range(0, TableSlots).Where(t => b.Table[t] != 0 && PileDrops(b, DistTable, t).Count > 0).ToList();
            foreach (var t in piles.Where(t => CardData(b.Table[t])?.Int("kind") == KindArtifact)) steps.AddRange(Purchase(b, t));
            steps.Add(() => BuySupplies(b));
            foreach (var t in piles.Where(t => CardData(b.Table[t])?.Int("kind") == KindMonster)) steps.AddRange(Attack(b, t));
            steps.Add(() => EndTurn(b));
            Run(b, steps, 0);
        }

        void Run(Battle b, List<Func<double>> steps, int i)
        {
            if (i >= steps.Count) return;
            double wait = steps[i]();
            if (i + 1 < steps.Count) Later(b, wait, () => Run(b, steps, i + 1));
        }

        /// <summary>A table pile's steps: ScTableStartPileCardEvent(pile); once the client has opened its window,
        /// ScTableOpenPileCardEvent per card (entrant, card id, point, pile: the card's damage on a monster, the entrant's
        /// running total on an artifact); once it has shown them, ScTableEndPileCardEvent(pile) with the outcome. Each step
        /// returns the seconds the client takes to show it.</summary>
        IEnumerable<Func<double>> Pile(Battle b, int t, List<(Side Side, int Card)> drops, Func<(Side Side, int Card), int> point, bool monster, Func<double> outcome)
        {
            yield return () =>
            {
                Send(b.Conn, Sc("ScTableStartPileCardEvent").Byte(t));
                return 1.5;
            };
            yield return () =>
            {
                foreach (var d in drops) Send(b.Conn, Sc("ScTableOpenPileCardEvent").Byte(d.Side.Index).Int(d.Card).Byte(point(d)).Byte(t));
                return monster ? 1.4 * drops.Count : 1 + 0.5 * drops.Count;
            };
            yield return () =>
            {
                Send(b.Conn, Sc("ScTableEndPileCardEvent").Byte(t));
                return 1.6 + outcome();
            };
        }

        IEnumerable<Func<double>> Purchase(Battle b, int t)
        {
            var drops = PileDrops(b, DistTable, t);
            int artifact = b.Table[t];
            var totals = Totals(drops, x => CardData(x)?.Int("gp") ?? 0);
            var running = new Dictionary<Side, int>();
            return Pile(b, t, drops, d => running[d.Side] = running.GetValueOrDefault(d.Side) + (CardData(d.Card)?.Int("gp") ?? 0), false, () =>
            {
                var c = b.Conn;
                var winner = Top(totals, CardData(artifact)?.Int("price") ?? 0);
                if (winner == null)
                {
                    Send(c, Sc("ScEntrantFailedGotArtifactEvent").Byte(drops[0].Side.Index).Int(artifact).Byte(t));
                    return 0.3;
                }
                // ScEntrantGotArtifactEvent layout: entrant, artifact card id, table slot
                Send(c, Sc("ScEntrantGotArtifactEvent").Byte(winner.Index).Int(artifact).Byte(t));
                Gain(b, winner, artifact);
                b.Table[t] = 0;
                Score(b, winner, CardData(artifact)?.Int("point") ?? 0);
                return winner.Index == 0 ? 1.5 : 4.5;
            });
        }

        /// <summary>A card got into the entrant's deck (in the got pile until the end of the turn).</summary>
        void Gain(Battle b, Side s, int card)
        {
            s.Got.Add(card);
            s.All.Add(card);
            Send(b.Conn, Sc("ScEntrantIncCardEvent").Byte(s.Index).Int(card));
        }

        void Score(Battle b, Side s, int points)
        {
            s.Sp += points;
            Send(b.Conn, Sc("ScEntrantUpdateSherdPointEvent").Byte(s.Index).Int(s.Sp));
        }

        /// <summary>Each entrant's supply piles: paid in full, the face card is got and the next one turns up; the player is
        /// told of their own (ScEntrantGotActionEvent / ScEntrantFailedGotActionEvent: entrant, card id, supply pile;
        /// ScEntrantDrawSupplyCardEvent: new face card ids, their piles, their prices).</summary>
        double BuySupplies(Battle b)
        {
            var c = b.Conn;
            foreach (var s in b.Sides)
                foreach (int i in s.Drops.Where(d => d.Dist == DistSupply).Select(d => d.Index).Distinct().ToList())
                {
                    var pile = s.Supply[i];
                    int face = pile[0], paid = s.Drops.Where(d => d.Dist == DistSupply && d.Index == i).Sum(d => CardData(d.Card)?.Int("gp") ?? 0);
                    if (paid < (CardData(face)?.Int("price") ?? 0))
                    {
                        if (s.Index == 0) Send(c, Sc("ScEntrantFailedGotActionEvent").Byte(0).Int(face).Byte(i));
                        continue;
                    }
                    pile.RemoveAt(0);
                    if (s.Index == 0) Send(c, Sc("ScEntrantGotActionEvent").Byte(0).Int(face).Byte(i));
                    Gain(b, s, face);
                    if (s.Index == 0 && pile.Count > 0)
                        Send(c, Sc("ScEntrantDrawSupplyCardEvent").Ints(new[] { pile[0] }).Ints(new[] { i }).Ints(new[] { CardData(pile[0])?.Int("price") ?? 0 }));
                }
            Send(c, Sc("ScGamePurchaseResult"));
            return 0.5 + 2 * b.Me.Got.Count(x => CardData(x)?.Int("kind") == 1);
        }

        IEnumerable<Func<double>> Attack(Battle b, int t)
        {
            var drops = PileDrops(b, DistTable, t);
            int monster = b.Table[t], hp = b.TableHp[t];
            var dealt = new List<(Side Side, int Total)>();
            // each card's damage, up to the HP left, in the order the pile is opened
            int Hit((Side Side, int Card) d)
            {
                int n = Math.Min(CardData(d.Card)?.Int("bp") ?? 0, hp);
                hp -= n;
                int k = dealt.FindIndex(x => x.Side == d.Side);
                if (k < 0) dealt.Add((d.Side, n)); else dealt[k] = (d.Side, dealt[k].Total + n);
                return n;
            }
            return Pile(b, t, drops, Hit, true, () =>
            {
                var c = b.Conn;
                var card = CardData(monster);
                int damage = b.TableHp[t] - hp;
                b.TableHp[t] = hp;
                if (hp == 0)
                {
                    // ScEntrantDefeatMonsterEvent layout: entrant, monster card id, table slot, its points
                    var top = Top(dealt, 1);
                    Send(c, Sc("ScTableUpdateCardHpEvent").Byte(t).Byte(0));
                    Send(c, Sc("ScEntrantDefeatMonsterEvent").Byte(top.Index).Int(monster).Int(t).Byte(card?.Int("point") ?? 0));
                    b.Table[t] = 0;
                    Score(b, top, card?.Int("point") ?? 0);
                    return 3.5;
                }
                // ScTableDamageCardEvent layout: from (0 an entrant's attack), target slot, attacking pile, damage type
                // (0 attack), damage
                if (damage > 0) Send(c, Sc("ScTableDamageCardEvent").Byte(0).Byte(t).Byte(t).Byte(0).Byte(damage));
                Send(c, Sc("ScTableUpdateCardHpEvent").Byte(t).Byte(hp));
                Send(c, Sc("ScEntrantFailedDefeatMonsterEvent").Byte(drops[0].Side.Index).Int(monster).Byte(0));
                if (card?.Int("power_id") != StrikeBack) return 0.3;
                Send(c, Sc("ScTableCardPowerOnEvent").Int(monster).Byte(t).Int(StrikeBack));
                foreach (var s in dealt.Select(x => x.Side)) Hurt(b, s, card.Int("bp"));
                return 0.5 + 0.5 * dealt.Count;
            });
        }

        /// <summary>ScEntrantDamageEvent layout: entrant, damage, then three unused points; ScEntrantUpdateHitPointEvent: entrant, HP.</summary>
        void Hurt(Battle b, Side s, int damage)
        {
            var c = b.Conn;
            s.Hp = Math.Max(0, s.Hp - damage);
            Send(c, Sc("ScEntrantDamageEvent").Byte(s.Index).Byte(damage).Byte(0).Byte(0).Byte(0));
            Send(c, Sc("ScEntrantUpdateHitPointEvent").Byte(s.Index).Byte(s.Hp));
            if (s.Hp == 0) Send(c, Sc("ScEntrantDeadEvent").Byte(s.Index));
        }

        /// <summary>The end of a turn: hands, piled cards and got cards go to the discard, then the next turn starts, or the
        /// game ends (at the stage's last turn, or when an entrant has no hit points left). ScEntrantClearHandEvent layout:
        /// entrant, hand cards, dropped cards (table piles, then supply piles), cards got this turn.</summary>
        double EndTurn(Battle b)
        {
            Send(b.Conn, Sc("ScGameBattleResult"));
            foreach (var s in b.Sides)
            {
                var dropped = s.Drops.OrderBy(d => d.Dist).ThenBy(d => d.Index).Select(d => d.Card).ToList();
                Send(b.Conn, Sc("ScEntrantClearHandEvent").Byte(s.Index).Ints(s.Hand).Ints(dropped).Ints(s.Got));
                s.Trash.AddRange(s.Hand);
                s.Trash.AddRange(dropped);
                s.Trash.AddRange(s.Got);
                s.Hand.Clear();
                s.Drops.Clear();
                s.Got.Clear();
            }
            Send(b.Conn, Sc("ScGameFinishTurn"));
            if (b.Sides.Any(s => s.Hp == 0) || (b.MaxTurn > 0 && b.Turn >= b.MaxTurn)) Finish(b);
            else Later(b, 1.5, () => StartTurn(b));
            return 0;
        }

        // ---- the result ----

        /// <summary>0 win, 1 draw, 2 loss: an entrant with hit points left beats one without, else more shard points win.</summary>
        static int Outcome(Side s, Side o) =>
            s.Hp > 0 && o.Hp == 0 ? 0 : s.Hp == 0 && o.Hp > 0 ? 2 : s.Sp > o.Sp ? 0 : s.Sp < o.Sp ? 2 : 1;

        /// <summary>The end of the game: the rewards go to the player's avatar (ScUpdateGem, the win count's achievement),
        /// then ScGameFinish, laid out as the client's BattleResult reads it: the player's outcome (0 win, 1 draw, 2 loss),
        /// then per entrant, best first: [entrant index, shard points, rank points got, 3 character ids, their experience got].</summary>
        void Finish(Battle b)
        {
            b.Over = true;
            var c = b.Conn;
            var av = b.Room.Account.Avatar;
            var result = new List<int> { Outcome(b.Me, b.Sides[1]) };
            foreach (var s in b.Sides.OrderBy(s => Outcome(s, b.Sides[1 - s.Index])).ThenBy(s => s.Index))
            {
                int outcome = Outcome(s, b.Sides[1 - s.Index]);
                result.AddRange(new[] { s.Index, s.Sp, RankGain[outcome] });
                result.AddRange(s.Charas);
                result.AddRange(s.Charas.Select(_ => CharaExp[outcome]));
            }
            int mine = result[0];
            foreach (int chara in b.Me.Charas.Distinct())
            {
                var cl = av.Charas.Find(x => x.CharaId == chara);
                if (cl == null) av.Charas.Add(cl = new CharaLevel { CharaId = chara, Level = 1, StoryNum = 1 });
                cl.Points += CharaExp[mine];
                while (cl.Level < CharaLevelExp.Length - 1 && CharaLevelExp[cl.Level] <= cl.Points) cl.Points -= CharaLevelExp[cl.Level++];
            }
            av.Exp += RankGain[mine];
            while (av.Exp >= 0 && av.Level > 1 && RankPoints[av.Level] <= av.Exp) av.Exp -= RankPoints[av.Level--];
            while (av.Exp < 0 && av.Level < RankPoints.Length - 1) av.Exp += RankPoints[++av.Level];
            av.Exp = Math.Max(0, av.Exp);
            av.Gems += GemGain[mine];
            Send(c, Sc("ScUpdateGem").Int(av.Gems));
            var wins = av.Achievements.Find(x => x.AchievementId == WinsAchievement && x.State == 0);
            if (mine == 0 && wins != null)
            {
                wins.Progress++;
                if (wins.Progress >= (Game.MasterData.ById("AchievementParamSet", WinsAchievement)?.Int("progress") ?? 0)) wins.State = 1;
                // the layout of the lobby's ScUpdateAchievementData
                var open = av.Achievements.Where(x => x.State < 2).ToList();
                Send(c, Sc("ScUpdateAchievementData").Ints(open.Select(x => x.Id).ToList()).Ints(open.Select(x => x.AchievementId).ToList())
                    .Ints(open.Select(x => x.Progress).ToList()).String(string.Join(",", open.Select(x => x.State))));
            }
            Game.Accounts.Save();
            Log("battle over after turn " + b.Turn + ": " + (mine == 0 ? "won" : mine == 1 ? "draw" : "lost"));
            Send(c, Sc("ScGameFinish").Ints(result));
        }
    }
}
