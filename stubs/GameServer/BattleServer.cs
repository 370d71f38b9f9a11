// Part of the stand-in for the game's servers: the battle server (a plain battle of the player against the match's bot).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unlight.StandIn
{
    /// <summary>Speaks the client's BattleCommand. Rules, as the client's code shows them: two entrants with hit points
    /// and shard points; a table of monsters (HP) and artifacts (price) from the master data; common dice; each turn a
    /// hand of five from the entrant's 24-card deck (the discard shuffled back in when it runs out); both entrants play
    /// at once, dropping attack cards on monsters and purchase cards on artifacts or on their supply (one pile of action
    /// cards per character of the deck), until both end their play. The resolution, the cards' powers, the AI and the
    /// result are in BattleRules.cs.</summary>
    public sealed partial class BattleServer : SessionServer
    {
        static readonly string[] CsNames =
        {
            "CsNegotiation", "CsLogin", "CsLogout", "CsKeepAlive", "CsBattleStart", "CsBattleOk", "CsEntrantDropCardAction",
            "CsEntrantGetSupplyAction", "CsEntrantGetTableAction", "CsEntrantBattleTableAction", "CsEntrantSelectTmpCard",
            "CsEntrantClearTmpCard", "CsEntrantFinishTmpSelectCard", "CsEntrantSelectTmpDice", "CsEntrantClearTmpDice",
            "CsEntrantFinishTmpSelectDice", "CsEntrantSelectTmpChoice", "CsEntrantClearTmpChoice",
            "CsEntrantFinishTmpSelectChoice", "CsEntrantOnCancelAction", "CsSetReady", "CsReentry",
        };

        static readonly string[] ScNames =
        {
            "ScNegoCert", "ScLoginCert", "ScLoginFail", "ScErrorNo", "ScKeepAlive", "ScMatchOk", "ScGameStart",
            "ScGameFinish", "ScGameDrawPhase", "ScGameTurnStart", "ScGameOpenCommonDice", "ScGameStartPlay",
            "ScGameEndPlay", "ScGamePurchaseResult", "ScGameBattleResult", "ScGameClearEntrantsCards",
            "ScGameDrawEntrantsCards", "ScGameFinishTurn", "ScTableDrawCardsEvent", "ScTableUpdateCardsIndexEvent",
            "ScTableUpdateDiceEvent", "ScTableChangeDiceEvent", "ScTableAddPileCardEvent", "ScTableStartPileCardEvent",
            "ScTableOpenPileCardEvent", "ScTableEndPileCardEvent", "ScTableDamageCardEvent",
            "ScTableUpdateCardHpEvent", "ScSupplyUpdateCardPriceEvent", "ScEntrantBuryFromDeckEvent",
            "ScEntrantStartCopyFromHandEvent", "ScEntrantStartAddNextBackCardEvent",
            "ScEntrantStartGetFromWasteCardsEvent", "ScEntrantStartBuryFromHandAndGiveCardOtherEvent",
            "ScEntrantStartThrowAndAddTmpAttackCardsFromHandEvent", "ScEntrantStartDrawAndThrowCardEvent",
            "ScEntrantStartThrowFromDeckEvent", "ScEntrantStartAddChosenDiceEvent", "ScEntrantCopyFromHandCardsEvent",
            "ScEntrantGetFromWasteCardsEvent", "ScEntrantChangeHandCardEvent", "ScEntrantAddNextBackCardEvent",
            "ScEntrantHandToNextBackCardEvent", "ScEntrantGotCardEvent", "ScEntrantGotCardToDeckEvent",
            "ScEntrantThrowCardsFromDeckEvent", "ScEntrantAddHandCardsEvent", "ScEntrantDrawNextBackCardsEvent",
            "ScEntrantDeadEvent", "ScEntrantOnModEvent", "ScEntrantOffModEvent", "ScEntrantActiveModEvent",
            "ScEntrantIncCardEvent", "ScEntrantDecCardEvent", "ScEntrantBuriedCardEvent", "ScEntrantVanishCardEvent",
            "ScEntrantFinalizeTmpSelect", "ScEntrantUntouchableOnEvent", "ScEntrantUntouchableOffEvent",
            "ScGameDetermineEntrantStep", "ScEntrantOnCancelAction", "ScEntrantFinishTmpAction",
            "ScEntrantDefeatMonsterEvent", "ScEntrantFailedDefeatMonsterEvent", "ScEntrantGotArtifactEvent",
            "ScEntrantFailedGotArtifactEvent", "ScEntrantGotActionEvent", "ScEntrantFailedGotActionEvent",
            "ScEntrantUpdateHandEnablementEvent", "ScUpdateGem", "ScEntrantUpdateAttackPointEvent",
            "ScEntrantUpdateActionPointEvent", "ScEntrantUpdateSherdPointEvent", "ScEntrantUpdateHitPointEvent",
            "ScEntrantDamageEvent", "ScEntrantDropCardSuccessEvent", "ScEntrantDropCardFailureEvent",
            "ScEntrantUpdateCanGetTableEvent", "ScEntrantUpdateCanGetSupplyEvent",
            "ScEntrantStartOtherSelectWaitingEvent", "ScEntrantFinishOtherSelectWaitingEvent",
            "ScEntrantStartTmpSelectFromHandEvent", "ScEntrantStartBuryFromHandEvent",
            "ScEntrantSelectTmpCardSuccessEvent", "ScEntrantSelectTmpCardFailureEvent",
            "ScEntrantClearTmpCardSuccessEvent", "ScEntrantClearTmpCardFailureEvent",
            "ScEntrantBuryFromHandCardsEvent", "ScEntrantStartSelectDiceEvent", "ScEntrantSelectTmpDiceSuccessEvent",
            "ScEntrantSelectTmpDiceFailureEvent", "ScEntrantClearTmpDiceSuccessEvent",
            "ScEntrantClearTmpDiceFailureEvent", "ScEntrantSelectTmpChoiceSuccessEvent",
            "ScEntrantSelectTmpChoiceFailureEvent", "ScEntrantClearTmpChoiceSuccessEvent",
            "ScEntrantClearTmpChoiceFailureEvent", "ScEntrantDrawCardEvent", "ScEntrantDrawSupplyCardEvent",
            "ScEntrantClearHandEvent", "ScEntrantThrowCardsFromHandEvent", "ScEntrantFinishPhaseEvent",
            "ScEntrantCardPowerOnEvent", "ScEntrantCardPowerOffEvent", "ScTableCardPowerOnEvent", "ScMatchStartFailed",
            "ScToAi", "ScToPlayer", "ScRentoryOk", "ScWasteDecCardEvent", "ScUpdateAchievementData",
            "ScUpdateAchievementProgress", "ScHandCardsTmpDataUpdate",
        };

        const int HandSize = 5, TableSlots = 4, DiceCount = 4, StartHp = 20;
        /// <summary>Where a card is dropped (CsEntrantDropCardAction's distType).</summary>
        const int DistTable = 1, DistSupply = 2;
        const int KindArtifact = 2, KindMonster = 4;
        /// <summary>ScMatchStartFailed when the room is not this player's.</summary>
        const int ErrorNoRoom = 24;

        sealed class Drop
        {
            public int Card, Dist, Index;
        }

        /// <summary>An entrant: the player (index 0) or the bot (index 1).</summary>
        sealed class Side
        {
            public int Index, AvatarId, Hp, Sp;
            public string Name;
            public List<int> All, Deck, Hand = new List<int>(), Trash = new List<int>();
            /// <summary>The cards got this turn (artifacts and bought action cards), in the order the client was told.</summary>
            public List<int> Got = new List<int>();
            /// <summary>The deck's three characters.</summary>
            public List<int> Charas = new List<int>();
            /// <summary>One pile of action cards per character of the deck; the first card is face up.</summary>
            public List<List<int>> Supply = new List<List<int>>();
            public List<Drop> Drops = new List<Drop>();
            public bool Ended;
            /// <summary>The play timer ran out and the AI plays for the player until they act again.</summary>
            public bool Ai;
        }

        sealed class Battle
        {
            public Room Room;
            public Connection Conn;
            public Side[] Sides;
            public List<int> TableDeck;
            public int[] Table = new int[TableSlots];
            /// <summary>The hit points left of the monsters on the table.</summary>
            public int[] TableHp = new int[TableSlots];
            public int[] Dice = new int[0];
            public int Turn, MaxTurn;
            public bool Started, Playing, Over;
            /// <summary>The player's selection that a card's power started (null: none).</summary>
            public Pick Pick;
            public Side Me => Sides[0];
        }

        readonly Dictionary<Connection, Battle> battles = new Dictionary<Connection, Battle>();

        public BattleServer(GameServer game) : base(game, "battle", CsNames, ScNames)
        {
            On("CsBattleStart", "i:room", BattleStart);
            On("CsBattleOk", "", (c, a) => BattleOk(c));
            On("CsEntrantDropCardAction", "i:card b:index b:dist b:distIndex", DropCard);
            On("CsEntrantOnCancelAction", "", (c, a) => EndPlay(c));
            RegisterPicks();
        }

        protected override void OnLogin(Connection c) { }

        protected override void OnClosed(Connection c)
        {
            if (!battles.Remove(c, out var b)) return;
            b.Over = true;
            Game.Rooms.Remove(b.Room);
        }

        MasterRecord CardData(int id) => Game.MasterData.ById("CardParamSet", id);

        List<int> Shuffled(IEnumerable<int> cards) => cards.OrderBy(_ => Game.Random.Next()).ToList();

        // ---- setup ----

        Side NewSide(int index, int avatarId, string name, List<int> deck, int[] charaStarts)
        {
            var side = new Side { Index = index, AvatarId = avatarId, Name = name, Hp = StartHp, All = deck, Deck = Shuffled(deck) };
            foreach (int start in charaStarts)
            {
                int chara = start < deck.Count ? CardData(deck[start])?.Int("charactor_id") ?? 0 : 0;
                side.Charas.Add(chara);
                side.Supply.Add(Shuffled(Game.MasterData.Records("CardParamSet")
                    .Where(r => r.Int("kind") == 1 && r.Int("charactor_id") == chara && r.Int("price") > 0).Select(r => r.Int("id"))));
            }
            return side;
        }

        void BattleStart(Connection c, Args a)
        {
            var room = Game.Rooms.Find(a.Int("room"));
            if (room == null || room.Account != c.Account || battles.ContainsKey(c))
            {
                Send(c, Sc("ScMatchStartFailed").Int(ErrorNoRoom));
                return;
            }
            var avatar = c.Account.Avatar;
            var deck = room.Deck.InvIds.Select(inv => avatar.Card(inv)?.CardId ?? 0).ToList();
            var bot = room.Bot;
            var b = new Battle
            {
                Room = room, Conn = c,
                MaxTurn = Game.MasterData.ById("StageParamSet", room.StageId)?.Int("max_turn") ?? 0,
                Sides = new[]
                {
                    NewSide(0, avatar.Id, avatar.Name, deck, new[] { 0, room.Deck.NextIdxTwo, room.Deck.NextIdxThree }),
                    NewSide(1, bot.Id, bot.Name, bot.Deck.cards.ToList(), new[] { 0, bot.Deck.nextIdxTwo, bot.Deck.nextIdxThree }),
                },
                TableDeck = Shuffled(Game.MasterData.Records("CardParamSet")
                    .Where(r => r.Int("kind") == KindMonster || r.Int("kind") == KindArtifact).SelectMany(r => new[] { r.Int("id"), r.Int("id") })),
            };
            for (int i = 0; i < TableSlots; i++) PutTableCard(b, i);
            battles[c] = b;
            Log("battle in room " + room.Id + ": " + avatar.Name + " against " + bot.Name);
            Send(c, MatchOk(b));
        }

        /// <summary>Deals the next card of the table deck into the slot (0 when the deck is out); a monster comes with its HP.</summary>
        int PutTableCard(Battle b, int slot)
        {
            int card = 0;
            if (b.TableDeck.Count > 0)
            {
                card = b.TableDeck[0];
                b.TableDeck.RemoveAt(0);
            }
            b.Table[slot] = card;
            b.TableHp[slot] = card == 0 ? 0 : CardData(card)?.Int("hp") ?? 0;
            return card;
        }

        static List<int> Faces(Side s) => s.Supply.Select(p => p.Count > 0 ? p[0] : 0).ToList();
        static int SupplyLeft(Side s) => s.Supply.Sum(p => Math.Max(0, p.Count - 1));

        /// <summary>ScMatchOk layout (as the client's BattleServer reads it): my entrant index; entrant 0's [avatar id, HP,
        /// max HP]; the names "name0,name1"; entrant 1's [avatar id, HP, max HP]; the table's first cards; [table deck
        /// count, table slots]; supply deck counts of entrants 0 and 1; play seconds; max turns; entrant 0's deck;
        /// entrant 0's hand-deck count; entrant 1's deck; supply cards of entrants 0 and 1; first hands of entrants 0 and 1;
        /// the stage id; entrant 1's hand-deck count; then unused fields.</summary>
        MessageWriter MatchOk(Battle b)
        {
            Side p = b.Sides[0], o = b.Sides[1];
            return Sc("ScMatchOk").Byte(0).Ints(new[] { p.AvatarId, p.Hp, StartHp }).String(p.Name + "," + o.Name)
                .Ints(new[] { o.AvatarId, o.Hp, StartHp }).Ints(b.Table).Ints(new[] { b.TableDeck.Count, TableSlots })
                .Byte(SupplyLeft(p)).Byte(SupplyLeft(o)).Byte(Game.Options.PlaySeconds).Byte(b.MaxTurn)
                .Ints(p.All).Byte(p.Deck.Count).Ints(o.All).Ints(Faces(p)).Ints(Faces(o)).Ints(p.Hand).Ints(o.Hand)
                .Int(b.Room.StageId).Byte(o.Deck.Count).Ints(new int[0]).Ints(new int[0]).Int(0).Int(0);
        }

        // ---- turns ----

        void BattleOk(Connection c)
        {
            if (!battles.TryGetValue(c, out var b) || b.Started) return;
            b.Started = true;
            Send(c, Sc("ScGameStart"));
            StartTurn(b);
        }

        /// <summary>A turn: the table refilled, the common dice rolled, five cards drawn, then both play.</summary>
        void StartTurn(Battle b)
        {
            var c = b.Conn;
            b.Turn++;
            Send(c, Sc("ScGameTurnStart").Byte(b.Turn));
            var ids = new List<int>();
            var slots = new List<int>();
            for (int i = 0; i < TableSlots; i++)
            {
                if (b.Table[i] != 0 || PutTableCard(b, i) == 0) continue;
                ids.Add(b.Table[i]);
                slots.Add(i);
            }
            // ScTableDrawCardsEvent layout: card ids, table slots, boss flags (1: a boss; none here)
            if (ids.Count > 0) Send(c, Sc("ScTableDrawCardsEvent").Ints(ids).Ints(slots).Ints(new int[ids.Count]));
            b.Dice = Enumerable.Range(0, DiceCount).Select(_ => Game.Random.Next(6)).ToArray();
            Send(c, Sc("ScGameOpenCommonDice").Ints(b.Dice));
            foreach (var s in b.Sides)
            {
                var drawn = Draw(s, HandSize);
                if (s.Index == 0) Send(c, Sc("ScGameDrawPhase").Ints(drawn).Ints(new int[0]));
                s.Ended = false;
            }
            b.Playing = true;
            Send(c, Sc("ScGameStartPlay").Byte(0));
            StartTimer(b);
        }

        /// <summary>Draws from the deck; an empty deck takes the shuffled discard first.</summary>
        List<int> Draw(Side s, int n)
        {
            var drawn = new List<int>();
            for (int i = 0; i < n; i++)
            {
                if (s.Deck.Count == 0)
                {
                    s.Deck = Shuffled(s.Trash);
                    s.Trash.Clear();
                }
                if (s.Deck.Count == 0) break;
                drawn.Add(s.Deck[0]);
                s.Deck.RemoveAt(0);
            }
            s.Hand.AddRange(drawn);
            return drawn;
        }

        // ---- play ----

        /// <summary>Why a card may not go there (null: it may). Attack cards go on monsters, purchase cards on artifacts and
        /// on the entrant's supply piles (drop_type bit 1 attack, bit 2 purchase).</summary>
        string Refusal(Battle b, Side s, int card, int index, int dist, int distIndex)
        {
            if (!b.Playing || s.Ended) return "not in play";
            if (b.Pick != null) return "a selection is open";
            if (index >= s.Hand.Count || s.Hand[index] != card) return "not in the hand";
            int dropType = CardData(card)?.Int("drop_type") ?? 0;
            if (dist == DistSupply)
                return distIndex >= s.Supply.Count || s.Supply[distIndex].Count == 0 ? "no supply pile" : (dropType & 2) == 0 ? "not a purchase card" : null;
            if (dist != DistTable || distIndex >= TableSlots || b.Table[distIndex] == 0) return "no table card";
            int kind = CardData(b.Table[distIndex])?.Int("kind") ?? 0;
            return kind == KindMonster ? ((dropType & 1) == 0 ? "not an attack card" : null)
                 : kind == KindArtifact ? ((dropType & 2) == 0 ? "not a purchase card" : null) : "not a monster or artifact";
        }

        /// <summary>The drop's points: attack (bp) on a monster, purchase (gp) otherwise.</summary>
        int Points(Battle b, int card, int dist, int distIndex)
        {
            bool attack = dist == DistTable && CardData(b.Table[distIndex])?.Int("kind") == KindMonster;
            return CardData(card)?.Int(attack ? "bp" : "gp") ?? 0;
        }

        /// <summary>Puts the card on the pile and tells the player: their own drops in full, the bot's as a card on a table pile.
        /// ScEntrantDropCardSuccessEvent layout: entrant, card id, hand index, dist (1 table, 2 supply), dist index, the card's
        /// points there; ScSupplyUpdateCardPriceEvent: supply pile index, the price left.</summary>
        void Place(Battle b, Side s, int index, int dist, int distIndex)
        {
            int card = s.Hand[index];
            s.Hand.RemoveAt(index);
            s.Drops.Add(new Drop { Card = card, Dist = dist, Index = distIndex });
            var c = b.Conn;
            if (s.Index == 0)
                Send(c, Sc("ScEntrantDropCardSuccessEvent").Byte(0).Int(card).Byte(index).Byte(dist).Byte(distIndex).Byte(Points(b, card, dist, distIndex)));
            if (dist == DistTable)
                Send(c, Sc("ScTableAddPileCardEvent").Byte(s.Index).Byte(distIndex));
            else if (s.Index == 0)
            {
                int paid = s.Drops.Where(d => d.Dist == DistSupply && d.Index == distIndex).Sum(d => CardData(d.Card)?.Int("gp") ?? 0);
                int price = CardData(s.Supply[distIndex][0])?.Int("price") ?? 0;
                Send(c, Sc("ScSupplyUpdateCardPriceEvent").Byte(distIndex).Byte(Math.Max(0, price - paid)));
            }
        }

        /// <summary>CsEntrantDropCardAction: accepted (the card goes on the pile) or refused (it goes back to the hand,
        /// ScEntrantDropCardFailureEvent naming its hand index); the hand is touchable again either way.</summary>
        void DropCard(Connection c, Args a)
        {
            if (!battles.TryGetValue(c, out var b)) return;
            Back(b);
            int card = a.Int("card"), index = a.Int("index"), dist = a.Int("dist"), distIndex = a.Int("distIndex");
            string refusal = Refusal(b, b.Me, card, index, dist, distIndex);
            if (refusal == null)
            {
                Place(b, b.Me, index, dist, distIndex);
                Power(b, b.Me, card);
            }
            else
            {
                Log("drop refused: " + refusal);
                Send(c, Sc("ScEntrantDropCardFailureEvent").Byte(0).Int(card).Byte(index));
            }
            Send(c, Sc("ScEntrantUntouchableOffEvent"));
        }

        /// <summary>CsEntrantOnCancelAction: the player ends their play (not while a selection is open); once both have,
        /// the turn is resolved.</summary>
        void EndPlay(Connection c)
        {
            if (!battles.TryGetValue(c, out var b) || !b.Playing || b.Me.Ended) return;
            Back(b);
            if (b.Pick != null)
            {
                Log("end of play refused: a selection is open");
                return;
            }
            EndPlay(b, b.Me);
        }

        /// <summary>An entrant ends their play. The bot plays once the player has ended theirs (its drops then come after the
        /// player's, never while the client is still taking the player's drop in).</summary>
        void EndPlay(Battle b, Side s)
        {
            s.Ended = true;
            if (s.Index == 0) Send(b.Conn, Sc("ScGameEndPlay"));
            if (s.Index == 0 && !b.Sides[1].Ended) AutoPlay(b, b.Sides[1]);
            else if (b.Sides.All(x => x.Ended)) Resolve(b);
        }
    }
}
