// Part of the stand-in for the game's servers: the match server (stage ids, matching the player against a bot, handing the room to the battle server).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unlight.StandIn
{
    /// <summary>Speaks the client's MatchCommand (command ids: the client's CsCommandEnum).</summary>
    public sealed class MatchServer : SessionServer
    {
        static readonly string[] CsNames = { "CsNegotiation", "CsLogin", "CsGetStageInfo", "CsMatchStart", "CsLogout", "CsKeepAlive" };

        static readonly string[] ScNames =
        {
            "ScNegoCert", "ScLoginCert", "ScLoginFail", "ScStageInfo", "ScBattleServerInfo", "ScMatchOk", "ScRentoryInfo",
            "ScOtherAvatarInfo", "ScErrorNo", "ScKeepAlive",
        };

        /// <summary>The stages (StageParamSet ids) of the rank, casual and event matches.</summary>
        public const int RankStage = 1, CasualStage = 2, EventStage = 3;
        /// <summary>ScErrorNo for a deck that is not one of the avatar's verified decks ("デッキエラー").</summary>
        public const int ErrorDeck = 12;
        /// <summary>How long (ms) a player waits before a bot takes the other seat.</summary>
        const int BotJoinsAfter = 4000;

        /// <summary>Players waiting for an opponent: connection to the deck and stage they asked for.</summary>
        readonly Dictionary<Connection, Room> waiting = new Dictionary<Connection, Room>();

        public MatchServer(GameServer game) : base(game, "match", CsNames, ScNames)
        {
            On("CsGetStageInfo", "", (c, a) => SendStages(c));
            On("CsMatchStart", "b:type i:deck", MatchStart);
        }

        protected override void OnLogin(Connection c) => SendStages(c);

        protected override void OnClosed(Connection c) => waiting.Remove(c);

        void SendStages(Connection c) => Send(c, Sc("ScStageInfo").Int(RankStage).Int(CasualStage).Int(EventStage));

        /// <summary>type 0 casual, 1 rank; the deck must be one of the avatar's verified decks. The bot joins a moment later
        /// unless the player has left (CsLogout closes the connection).</summary>
        void MatchStart(Connection c, Args a)
        {
            var avatar = c.Account.Avatar;
            var deck = avatar?.Decks.Find(d => d.Id == a.Int("deck") && d.Verified);
            if (deck == null)
            {
                Send(c, Sc("ScErrorNo").Int(ErrorDeck));
                return;
            }
            var wish = new Room { Account = c.Account, Deck = deck, Type = a.Int("type"), StageId = a.Int("type") == 1 ? RankStage : CasualStage };
            waiting[c] = wish;
            Task.Delay(BotJoinsAfter).ContinueWith(_ =>
            {
                lock (Game.Sync)
                {
                    if (waiting.TryGetValue(c, out var w) && w == wish && !c.IsClosed) Pair(c, wish);
                }
            });
        }

        /// <summary>ScOtherAvatarInfo layout: avatar id, name, rank (level), parts "id,id,..." (as the client's MatchServer reads it).</summary>
        void Pair(Connection c, Room wish)
        {
            waiting.Remove(c);
            var bot = Game.Rooms.NewBot(Game.MasterData, Game.StarterDecks, wish.Account.Avatar.Level, Game.Random);
            var room = Game.Rooms.Add(wish.Account, wish.Deck, bot, wish.StageId, wish.Type);
            Log("room " + room.Id + ": " + wish.Account.Avatar.Name + " against " + bot.Name + " on stage " + room.StageId);
            Send(c, Sc("ScOtherAvatarInfo").Int(bot.Id).String(bot.Name).Int(bot.Level).String(string.Join(",", bot.PartIds)));
            Send(c, Sc("ScBattleServerInfo").String(Game.Host).Int(Game.BattlePort));
            Send(c, Sc("ScMatchOk").Int(room.Id));
        }
    }
}
