// Part of the stand-in for the game's servers: the rooms that the match server pairs and the battle server plays, and their bot opponents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unlight.StandIn
{
    /// <summary>A bot opponent: an avatar the server makes for one match (name, parts, level, a starter deck).</summary>
    public sealed class Bot
    {
        public int Id, Level;
        public string Name;
        public List<int> PartIds = new List<int>();
        public StarterDeck Deck;
    }

    /// <summary>A match made by the match server: the player's deck against a bot on a stage; the battle server
    /// takes it up when the player's CsBattleStart names its id.</summary>
    public sealed class Room
    {
        public int Id, StageId, Type;
        public Account Account;
        public Deck Deck;
        public Bot Bot;
    }

    /// <summary>The rooms and bots of the running server (callers hold the game's lock).</summary>
    public sealed class Rooms
    {
        /// <summary>Bots get ids of their own range, apart from the avatars'.</summary>
        const int BotIds = 900000;
        readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
        readonly Dictionary<int, Bot> bots = new Dictionary<int, Bot>();
        int lastRoom, lastBot;

        public Room Add(Account account, Deck deck, Bot bot, int stageId, int type)
        {
            var room = new Room { Id = ++lastRoom, Account = account, Deck = deck, Bot = bot, StageId = stageId, Type = type };
            rooms[room.Id] = room;
            return room;
        }

        public Room Find(int id) => rooms.TryGetValue(id, out var r) ? r : null;
        public void Remove(Room room) => rooms.Remove(room.Id);
        public Bot FindBot(int id) => bots.TryGetValue(id, out var b) ? b : null;

        /// <summary>A new bot of that level: one random part of each part type, a random starter deck.</summary>
        public Bot NewBot(MasterData data, List<StarterDeck> decks, int level, Random random)
        {
            int n = ++lastBot;
            var bot = new Bot { Id = BotIds + n, Name = "Bot" + n, Level = level, Deck = decks[random.Next(decks.Count)] };
            foreach (var type in data.Records("AvatarPartParamSet").GroupBy(p => p.Int("parts_type")).OrderBy(g => g.Key))
            {
                var list = type.ToList();
                bot.PartIds.Add(list[random.Next(list.Count)].Int("id"));
            }
            bots[bot.Id] = bot;
            return bot;
        }
    }
}
