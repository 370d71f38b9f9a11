// Part of the stand-in for the game's servers: the data server (the avatar's information; more handlers come with later work).
using System.Collections.Generic;
using System.Linq;

namespace Unlight.StandIn
{
    /// <summary>Speaks the client's DataCommand.</summary>
    public sealed partial class DataServer : SessionServer
    {
        static readonly string[] CsNames =
        {
            "CsNegotiation", "CsLogin", "CsLogout", "CsKeepAlive", "CsCreateAvatarSuccess", "CsRequestAvatarInfo",
            "CsRequestOtherAvatarInfo", "CsRequestStoryInfo", "CsRequestFriendsInfo", "CsFriendInvite",
            "CsSendComebackFriend", "CsCheckExistPlayer", "CsRequestChannelListInfo", "CsRequestRankInfo",
            "CsRequestRankingList", "CsFindAvatar", "CsGetStory", "CsRelogin",
        };

        static readonly string[] ScNames =
        {
            "ScNegoCert", "ScLoginCert", "ScLoginFail", "ScKeepAlive", "ScErrorNo", "ScAvatarInfo",
            "ScAchievementInfo", "ScRegisterInfo", "ScOtherAvatarInfo", "ScStoryInfo", "ScFriendListInfo",
            "ScExistPlayerInfo", "ScChannelListInfo", "ScUpdateRank", "ScAchievementClear", "ScAddNewAchievement",
            "ScDeleteAchievement", "ScUpdateAchievementInfo", "ScResultAvatarsList", "ScUpdateAchievementData",
            "ScUpdateAchievementProgress", "ScStoryContent", "ScReloginOk",
        };

        public DataServer(GameServer game) : base(game, "data", CsNames, ScNames)
        {
            On("CsCreateAvatarSuccess", "", (c, a) => { });
            On("CsRequestAvatarInfo", "", (c, a) => SendAvatarInfo(c));
            On("CsGetStory", "i:libId i:num b:lang", GetStory);
            On("CsRequestOtherAvatarInfo", "i:id", (c, a) => SendOtherAvatarInfo(c, a.Int("id")));
        }

        /// <summary>ScOtherAvatarInfo layout (as the client's DataServer reads it): avatar id, name, rank (the level),
        /// the equipped parts "id,id,...". Avatars of accounts and the match server's bots are known.</summary>
        void SendOtherAvatarInfo(Connection c, int id)
        {
            var av = Game.Accounts.List.Select(x => x.Avatar).FirstOrDefault(x => x != null && x.Id == id);
            var bot = Game.Rooms.FindBot(id);
            if (av != null)
                Send(c, Sc("ScOtherAvatarInfo").Int(id).String(av.Name).Int(av.Level).String(string.Join(",", av.Parts.Where(p => p.Used == 1).Select(p => p.PartId))));
            else if (bot != null)
                Send(c, Sc("ScOtherAvatarInfo").Int(id).String(bot.Name).Int(bot.Level).String(string.Join(",", bot.PartIds)));
            else
                Log("no avatar " + id);
        }

        protected override void OnLogin(Connection c) => SendAvatarInfo(c);

        void SendAvatarInfo(Connection c)
        {
            if (c.Account.Avatar == null) return;
            Send(c, AvatarInfo(c.Account.Avatar));
        }

        /// <summary>ScAvatarInfo: the avatar in the generic fields of DataCommand.ScAvatarInfo (zlib body).</summary>
        MessageWriter AvatarInfo(Avatar av)
        {
            var w = Sc("ScAvatarInfo").Compress();
            w.Int(av.Id).String(av.Name)
             .Int(av.Gems).Int(av.RGems).Int(av.Exp).Int(av.Level)
             .Int(av.Energy).Int(av.EnergyMax).Int(av.RecoveryInterval).Int(av.RemainTime)
             .Int(av.Parts.Count).Int(av.DeckInvMax)
             .Ints(av.Chaosium)
             .Ints(av.Parts.Select(p => p.Id).ToList())
             .Ints(av.Parts.Select(p => p.PartId).ToList())
             .Ints(av.Parts.Select(p => p.Used).ToList())
             .Int(0).Int(0)
             .Ints(av.Parts.Select(p => p.EndAt).ToList())
             .String(string.Join(",", av.Decks.Select(d => d.Name)))
             .String(string.Join(",", av.Decks.Select(d => d.Verified ? "True" : "False")))
             .Ints(av.Decks.Select(d => d.Id).ToList());
            for (int n = 0; n < 24; n++)
            {
                int slot = n;
                w.Ints(av.Decks.Select(d => CardAt(av, d, slot)).ToList());
            }
            w.Ints(av.Decks.Select(d => d.NextIdxTwo).ToList())
             .Int(0)
             .Ints(av.Decks.Select(d => d.NextIdxThree).ToList())
             .Ints(av.Cards.Select(x => x.Id).ToList())
             .Ints(av.Cards.Select(x => x.CardId).ToList())
             .Ints(av.Charas.Select(x => x.CharaId).ToList())
             .Ints(av.Charas.Select(x => x.Level).ToList())
             .String("")
             .Ints(av.Charas.Select(x => x.Points).ToList())
             .Ints(av.Charas.Select(x => x.StoryNum).ToList());
            for (int i = 34; i <= 39; i++) w.Ints(new List<int>());
            w.String("").Ints(new List<int>());
            return w;
        }

        /// <summary>The card id in a deck slot (0 for an empty slot).</summary>
        static int CardAt(Avatar av, Deck d, int slot) =>
            slot < d.InvIds.Count ? av.Card(d.InvIds[slot])?.CardId ?? 0 : 0;
    }
}
