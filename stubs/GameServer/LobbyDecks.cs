// Part of the stand-in for the game's servers: the lobby's decks (create, update, rename, delete) and card crafting
// (decompose, compose, surplus decomposition) with the chaosium table the client uses (Unlight.Const.RarityToChaosiums).
using System.Collections.Generic;
using System.Linq;

namespace Unlight.StandIn
{
    public sealed partial class LobbyServer
    {
        /// <summary>ScErrorNo codes of the client's ErrorMessages.</summary>
        public const int ErrorDeckNameTooLong = 4, ErrorDeckMax = 5, ErrorDeckUnowned = 10, ErrorDeckDelete = 11, ErrorDeck = 12;
        public const int DeckNameMax = 20;

        /// <summary>Connections that were shown a surplus decomposition, with whether it takes rare (gold) cards.</summary>
        readonly Dictionary<Connection, bool> surplusAsked = new Dictionary<Connection, bool>();

        void RegisterDeckHandlers()
        {
            string cards = string.Join(" ", Enumerable.Range(1, 24).Select(i => "i:c" + i));
            On("CsCreateDeck", "s:name i:two i:three " + cards, CreateDeck);
            On("CsUpdateDeck", "i:deck i:two i:three " + cards, UpdateDeck);
            On("CsUpdateDeckName", "i:deck s:name", RenameDeck);
            On("CsDeleteDeck", "i:deck", DeleteDeck);
            On("CsDecompositionCard", "i:inv", Decompose);
            On("CsCompositionCard", "i:card", Compose);
            On("CsDecompositionSurplusCards", "?:gold", (c, a) => SurplusConfirm(c, a.Bool("gold")));
            On("CsDecompositionSurplusCardsConfirmed", "", SurplusDecompose);
        }

        void Error(Connection c, int no, string why)
        {
            Log("refused: " + why);
            Send(c, Sc("ScErrorNo").Int(no));
        }

        // ---- decks ----

        /// <summary>The deck's card ids as inventory ids: for each card the lowest inventory ids of that card (as the
        /// client picks them); null when the avatar lacks a copy.</summary>
        static List<int> InvIds(Avatar av, Args a)
        {
            var ids = new List<int>();
            for (int i = 1; i <= 24; i++)
            {
                int cardId = a.Int("c" + i);
                if (cardId == 0) continue;
                var copy = av.Cards.Where(x => x.CardId == cardId && !ids.Contains(x.Id)).OrderBy(x => x.Id).FirstOrDefault();
                if (copy == null) return null;
                ids.Add(copy.Id);
            }
            return ids;
        }

        /// <summary>A deck fit for a duel: 24 cards of three characters.</summary>
        bool Verified(Avatar av, Deck d) =>
            d.InvIds.Count == 24 && d.InvIds.Select(id => Chara(av.Card(id).CardId)).Where(x => x != 0).Distinct().Count() == 3;

        int Chara(int cardId) => Game.MasterData.ById("CardParamSet", cardId)?.Int("charactor_id") ?? 0;

        /// <summary>The deck's 24 card ids (0 for an empty slot).</summary>
        static List<int> CardIds(Avatar av, Deck d) =>
            Enumerable.Range(0, 24).Select(i => i < d.InvIds.Count ? av.Card(d.InvIds[i]).CardId : 0).ToList();

        bool SetCards(Connection c, Deck d, Args a)
        {
            var av = c.Account.Avatar;
            var ids = InvIds(av, a);
            if (ids == null) { Error(c, ErrorDeckUnowned, "a card the avatar lacks"); return false; }
            d.InvIds = ids;
            d.NextIdxTwo = a.Int("two");
            d.NextIdxThree = a.Int("three");
            d.Verified = Verified(av, d);
            return true;
        }

        // ScCreateDeckOk / ScUpdateDeckOk: deckId, lastSortOrder (the deck's place in the list), result (verified),
        // [name,] nextIdxTwo, nextIdxThree, then 24 card ids (the client's LobbyServer reads them so).
        void CreateDeck(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            string name = a.Str("name");
            if (av.Decks.Count >= av.DeckInvMax) { Error(c, ErrorDeckMax, "deck " + (av.Decks.Count + 1) + " of " + av.DeckInvMax); return; }
            if (name.Length > DeckNameMax) { Error(c, ErrorDeckNameTooLong, "deck name of " + name.Length + " letters"); return; }
            var d = new Deck { Id = Game.Accounts.NewId("deck"), Name = name };
            if (!SetCards(c, d, a)) return;
            av.Decks.Add(d);
            Game.Accounts.Save();
            var w = Sc("ScCreateDeckOk").Int(d.Id).Int(av.Decks.Count - 1).Bool(d.Verified).String(d.Name).Int(d.NextIdxTwo).Int(d.NextIdxThree);
            foreach (int id in CardIds(av, d)) w.Int(id);
            Send(c, w);
        }

        void UpdateDeck(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var d = av.Decks.Find(x => x.Id == a.Int("deck"));
            if (d == null) { Error(c, ErrorDeck, "no deck " + a.Int("deck")); return; }
            if (!SetCards(c, d, a)) return;
            Game.Accounts.Save();
            var w = Sc("ScUpdateDeckOk").Int(d.Id).Int(av.Decks.IndexOf(d)).Bool(d.Verified).Int(d.NextIdxTwo).Int(d.NextIdxThree);
            foreach (int id in CardIds(av, d)) w.Int(id);
            Send(c, w);
        }

        void RenameDeck(Connection c, Args a)
        {
            var d = c.Account.Avatar.Decks.Find(x => x.Id == a.Int("deck"));
            string name = a.Str("name");
            if (d == null) { Error(c, ErrorDeck, "no deck " + a.Int("deck")); return; }
            if (name.Length > DeckNameMax) { Error(c, ErrorDeckNameTooLong, "deck name of " + name.Length + " letters"); return; }
            d.Name = name;
            Game.Accounts.Save();
            Send(c, Sc("ScUpdateDeckNameOk").Int(d.Id).String(d.Name));
        }

        void DeleteDeck(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            if (av.Decks.RemoveAll(x => x.Id == a.Int("deck")) == 0) { Error(c, ErrorDeckDelete, "no deck " + a.Int("deck")); return; }
            Game.Accounts.Save();
            Send(c, Sc("ScDeleteDeckOk").Int(a.Int("deck")));
        }

        // ---- crafting ----

        /// <summary>Chaosium white, green, blue, red, yellow that decomposing (0) or composing (1) the card moves:
        /// the table's amount for its rarity (three times for a rare card when decomposed) in its colour,
        /// a fifth of it in each colour for a colourless card (as the client's CardInfo shows).</summary>
        static int[] Chaosium(MasterRecord card, int kind)
        {
            int n = Const.RarityToChaosiums[card.Int("rarity"), kind] * (kind == 0 && card.Bool("is_rare") ? 3 : 1);
            int color = card.Int("color");
            var amounts = new int[5];
            for (int i = 0; i < 5; i++) amounts[i] = color == 0 ? n / 5 : (color - 1 == i ? n : 0);
            return amounts;
        }

        bool InDeck(Avatar av, int invId) => av.Decks.Any(d => d.InvIds.Contains(invId));

        void Take(Avatar av, int[] amounts, int sign)
        {
            for (int i = 0; i < 5; i++) av.Chaosium[i] += sign * amounts[i];
        }

        // ScDecompositionResult / ScCompositionResult (seven ints, named Gold..Coin on the client): the card id, its
        // inventory id, then the avatar's chaosium white, green, blue, red, yellow after the change.
        MessageWriter CraftResult(string sc, Avatar av, CardItem card)
        {
            var w = Sc(sc).Int(card.CardId).Int(card.Id);
            foreach (int v in av.Chaosium) w.Int(v);
            return w;
        }

        void Decompose(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var card = av.Card(a.Int("inv"));
            var data = card == null ? null : Game.MasterData.ById("CardParamSet", card.CardId);
            if (data == null || !data.Bool("decomposable") || InDeck(av, card.Id)) { Error(c, ErrorDeck, "card " + a.Int("inv") + " can't be decomposed"); return; }
            av.Cards.Remove(card);
            Take(av, Chaosium(data, 0), 1);
            Game.Accounts.Save();
            Send(c, CraftResult("ScDecompositionResult", av, card));
        }

        void Compose(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var data = Game.MasterData.ById("CardParamSet", a.Int("card"));
            var cost = data == null ? null : Chaosium(data, 1);
            if (data == null || !data.Bool("craftable") || data.Bool("is_rare") || cost.Where((n, i) => av.Chaosium[i] < n).Any())
            {
                Error(c, ErrorDeck, "card " + a.Int("card") + " can't be composed");
                return;
            }
            Take(av, cost, -1);
            var card = new CardItem { Id = Game.Accounts.NewId("card"), CardId = data.Int("id") };
            av.Cards.Add(card);
            Game.Accounts.Save();
            Send(c, CraftResult("ScCompositionResult", av, card));
        }

        /// <summary>The surplus copies: of each decomposable card (rare ones only with gold), the copies beyond the
        /// most a deck may hold and beyond those in decks, taken from the copies in no deck, newest first.</summary>
        List<CardItem> Surplus(Avatar av, bool gold)
        {
            var list = new List<CardItem>();
            foreach (var group in av.Cards.GroupBy(x => x.CardId))
            {
                var data = Game.MasterData.ById("CardParamSet", group.Key);
                if (data == null || !data.Bool("decomposable") || (data.Bool("is_rare") && !gold)) continue;
                int used = group.Count(x => InDeck(av, x.Id));
                int extra = group.Count() - System.Math.Max(data.Int("max"), used);
                list.AddRange(group.Where(x => !InDeck(av, x.Id)).OrderByDescending(x => x.Id).Take(System.Math.Max(0, extra)));
            }
            return list;
        }

        int[] Gain(List<CardItem> cards)
        {
            var sum = new int[5];
            foreach (var card in cards)
            {
                var amounts = Chaosium(Game.MasterData.ById("CardParamSet", card.CardId), 0);
                for (int i = 0; i < 5; i++) sum[i] += amounts[i];
            }
            return sum;
        }

        // ScDecompositionSurplusCardsConfirm (five ints, named cardCount, gold, silver, gem, coin on the client):
        // the chaosium white, green, blue, red, yellow that the surplus copies would give.
        void SurplusConfirm(Connection c, bool gold)
        {
            surplusAsked[c] = gold;
            var w = Sc("ScDecompositionSurplusCardsConfirm");
            foreach (int v in Gain(Surplus(c.Account.Avatar, gold))) w.Int(v);
            Send(c, w);
        }

        // ScDecompositionSurplusCardsResult: result, five ints (named cardCount..coin on the client) = the avatar's
        // chaosium white, green, blue, red, yellow afterwards, then the decomposed inventory ids.
        void SurplusDecompose(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            bool asked = surplusAsked.TryGetValue(c, out bool gold);
            surplusAsked.Remove(c);
            var cards = asked ? Surplus(av, gold) : new List<CardItem>();
            foreach (var card in cards) av.Cards.Remove(card);
            Take(av, Gain(cards), 1);
            Game.Accounts.Save();
            var w = Sc("ScDecompositionSurplusCardsResult").Bool(asked);
            foreach (int v in av.Chaosium) w.Int(v);
            Send(c, w.Ints(cards.Select(x => x.Id).ToList()));
        }
    }
}
