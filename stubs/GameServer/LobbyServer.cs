// Part of the stand-in for the game's servers: the lobby server (avatar registration, transition codes, notices, achievements, promo codes; more handlers come with later work).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Unlight.StandIn
{
    /// <summary>Speaks the client's LobbyCommand.</summary>
    public sealed partial class LobbyServer : SessionServer
    {
        static readonly string[] CsNames =
        {
            "CsNegotiation", "CsLogin", "CsLogout", "CsRelogin", "CsKeepAlive", "CsRequestAvaterInfo",
            "CsRetakeRegisterAvatarParts", "CsCreateAvatar", "CsCreateDeck", "CsUpdateDeck", "CsUpdateDeckName",
            "CsDeleteDeck", "CsReadNotice", "CsDeleteNotice", "CsNewTransitionCode", "CsSetTransitionCode",
            "CsSaveTrasitionCodeOk", "CsUseItem", "CsBuyRealMoneyItem", "CsCheckRealMoneyItem",
            "CsCheckRealMoneyItemAny", "CsDecompositionCard", "CsCompositionCard", "CsChangeAvatarPart",
            "CsSendPromoCode", "CsDecompositionSurplusCards", "CsDecompositionSurplusCardsConfirmed",
            "CsRecieveAchievementReward", "CsGetStory", "CsBuyStory",
        };

        static readonly string[] ScNames =
        {
            "ScNegoCert", "ScLoginCert", "ScLoginFail", "ScReloginOk", "ScAvatarRegistrationInfo", "ScNews",
            "ScCreateAvatarSuccess", "ScCheckAvatarName", "ScEquipChangeSucc", "ScGetPart", "ScDataServerInfo",
            "ScMatchServerInfo", "ScCreateDeckOk", "ScUpdateDeckOk", "ScUpdateDeckNameOk", "ScDeleteDeckOk",
            "ScGetCard", "ScAddItemInventory", "ScUpdateGem", "ScTransitionCode", "ScTransitionCodeOk",
            "ScTransitionCodeFailed", "ScGetLotCards", "ScUseItemSuccess", "ScDecompositionResult",
            "ScCompositionResult", "ScErrorNo", "ScKeepAlive", "ScUpdateNoticeData", "ScUpdateAchievementData",
            "ScChangeAvatarPartSucc", "ScDecompositionSurplusCardsConfirm", "ScDecompositionSurplusCardsResult",
            "ScPromoCodeSuccess", "ScUpdateAchievementProgress", "ScUpdateStoryNum", "ScStoryContent",
            "ScUpdateRGem", "ScAddPartInventory",
        };

        /// <summary>ScErrorNo code for a wrong password.</summary>
        public const int ErrorWrongPassword = 13;
        /// <summary>The chaosium of each colour a new avatar starts with (enough to compose a few cards).</summary>
        public const int StarterChaosium = 20;
        const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public LobbyServer(GameServer game) : base(game, "lobby", CsNames, ScNames)
        {
            On("CsRetakeRegisterAvatarParts", "", (c, a) => SendRegistrationInfo(c));
            On("CsCreateAvatar", "s:name s:parts b:deck s:deckName", CreateAvatar);
            On("CsNewTransitionCode", "s:pass", NewTransitionCode);
            On("CsSetTransitionCode", "s:code", SetTransitionCode);
            On("CsSaveTrasitionCodeOk", "s:code", SaveTransitionCodeOk);
            RegisterLibrary();
            RegisterShop();
            On("CsReadNotice", "i:invId i:selectIndex", ReadNotice);
            On("CsRecieveAchievementReward", "i:invId", ReceiveAchievementReward);
            On("CsSendPromoCode", "s:code", SendPromoCode);
            RegisterDeckHandlers();
        }

        protected override void OnLogin(Connection c)
        {
            Send(c, Sc("ScDataServerInfo").String(Game.Host).Int(Game.DataPort));
            Send(c, Sc("ScMatchServerInfo").String(Game.Host).Int(Game.MatchPort));
            if (c.Account.Avatar == null) SendRegistrationInfo(c);
            else SendNoticesAndAchievements(c);
        }

        // ---- avatar registration ----

        /// <summary>The kinds of part a candidate wears: the body (hair 0, eyes 1, mouth 2, skin 3), tops 10 and bottoms 11.</summary>
        static readonly int[] CandidateTypes = { 0, 1, 2, 3, 10, 11 };

        /// <summary>Three candidates "id,id,..." joined by '|': one random part of each candidate kind, ordered by type.</summary>
        string Candidates()
        {
            var byType = Game.MasterData.Records("AvatarPartParamSet").Where(p => CandidateTypes.Contains(p.Int("parts_type")))
                .GroupBy(p => p.Int("parts_type")).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
            var list = new List<string>();
            for (int i = 0; i < 3; i++)
                list.Add(string.Join(",", byType.Select(g => g[Random.Shared.Next(g.Count)].Int("id"))));
            return string.Join("|", list);
        }

        void SendRegistrationInfo(Connection c)
        {
            if (c.Account.Avatar != null) return;
            Send(c, Sc("ScAvatarRegistrationInfo").String("").String(Candidates()).String(""));
        }

        void CreateAvatar(Connection c, Args a)
        {
            string name = a.Str("name");
            int deckIndex = a.Int("deck");
            var partIds = ParseIds(a.Str("parts"));
            string refusal =
                string.IsNullOrWhiteSpace(name) ? "empty name" :
                Game.Accounts.ByAvatarName(name) != null ? "name taken" :
                c.Account.Avatar != null ? "account already has an avatar" :
                partIds == null || partIds.Count == 0 || partIds.Any(id => Game.MasterData.ById("AvatarPartParamSet", id) == null) ? "unknown part" :
                deckIndex < 0 || deckIndex > 2 || deckIndex >= Game.StarterDecks.Count ? "no such starter deck" : null;
            if (refusal != null)
            {
                Log("avatar refused: " + refusal);
                Send(c, Sc("ScCreateAvatarSuccess").Bool(false));
                return;
            }
            c.Account.Avatar = NewAvatar(name, partIds, Game.StarterDecks[deckIndex], a.Str("deckName"));
            Game.Accounts.Save();
            Log("avatar " + c.Account.Avatar.Id + " created: " + name);
            Send(c, Sc("ScCreateAvatarSuccess").Bool(true));
            GiveNoticesAndAchievements(c.Account.Avatar);
            SendNoticesAndAchievements(c);
        }

        /// <summary>"1,2,3" as ids; null when an entry is not a number.</summary>
        static List<int> ParseIds(string text)
        {
            var ids = new List<int>();
            foreach (var s in (text ?? "").Split(','))
            {
                if (!int.TryParse(s.Trim(), out int id)) return null;
                ids.Add(id);
            }
            return ids;
        }

        Avatar NewAvatar(string name, List<int> partIds, StarterDeck starter, string deckName)
        {
            var store = Game.Accounts;
            var avatar = new Avatar
            {
                Id = store.NewId("avatar"), Name = name, Gems = 100, RGems = 10, Exp = 0, Level = BattleServer.LowestRank,
                Energy = 5, EnergyMax = 5, RecoveryInterval = 0, RemainTime = 0, DeckInvMax = 9,
            };
            for (int i = 0; i < 5; i++) avatar.Chaosium[i] = StarterChaosium;
            foreach (int partId in partIds)
                avatar.Parts.Add(new PartItem { Id = store.NewId("part"), PartId = partId, Used = 1, EndAt = 0 });
            // a new avatar also owns one of every clothing part (parts_type 10 and up) it does not wear
            foreach (var p in Game.MasterData.Records("AvatarPartParamSet"))
                if (p.Int("parts_type") >= 10 && !partIds.Contains(p.Int("id")))
                    avatar.Parts.Add(new PartItem { Id = store.NewId("part"), PartId = p.Int("id"), Used = 0, EndAt = 0 });
            var deck = new Deck
            {
                Id = store.NewId("deck"), Name = deckName ?? "", Verified = true,
                NextIdxTwo = starter.nextIdxTwo, NextIdxThree = starter.nextIdxThree,
            };
            foreach (int cardId in starter.cards)
            {
                var card = new CardItem { Id = store.NewId("card"), CardId = cardId };
                avatar.Cards.Add(card);
                deck.InvIds.Add(card.Id);
                int chara = Game.MasterData.ById("CardParamSet", cardId)?.Int("charactor_id") ?? 0;
                if (chara != 0 && !avatar.Charas.Any(x => x.CharaId == chara))
                    avatar.Charas.Add(new CharaLevel { CharaId = chara, Level = 1, Points = 0, StoryNum = 1 });
            }
            avatar.Decks.Add(deck);
            return avatar;
        }

        // ---- transition codes ----

        void NewTransitionCode(Connection c, Args a)
        {
            var account = c.Account;
            string pass = a.Str("pass");
            if (!Srp.CheckPassword(account.Salt, account.Verifier, account.Name, pass))
            {
                Send(c, Sc("ScErrorNo").Int(ErrorWrongPassword));
                return;
            }
            var codes = Game.Accounts;
            codes.Codes.RemoveAll(x => x.Name == account.Name);
            string code;
            do code = new string(Enumerable.Range(0, 10).Select(_ => CodeChars[RandomNumberGenerator.GetInt32(CodeChars.Length)]).ToArray());
            while (codes.FindCode(code) != null);
            var entry = new TransitionCode { Code = code, Name = account.Name, Password = pass, Expires = DateTime.UtcNow.AddHours(24) };
            codes.Codes.Add(entry);
            codes.Save();
            Send(c, Sc("ScTransitionCode").String(code).String(entry.Expires.ToString("yyyy-MM-dd HH:mm:ss 'UTC'", System.Globalization.CultureInfo.InvariantCulture)));
        }

        void SetTransitionCode(Connection c, Args a)
        {
            var entry = Game.Accounts.FindCode(a.Str("code"));
            if (entry == null || Game.Accounts.ByName(entry.Name) == null)
            {
                Send(c, Sc("ScTransitionCodeFailed"));
                return;
            }
            // The client takes over that account: first its password, then its name.
            Send(c, Sc("ScTransitionCodeOk").String(entry.Password).String(entry.Name));
        }

        void SaveTransitionCodeOk(Connection c, Args a)
        {
            var entry = Game.Accounts.FindCode(a.Str("code"));
            if (entry == null) return;
            Game.Accounts.Codes.Remove(entry);
            Game.Accounts.Save();
            Log("transition code " + entry.Code + " used up");
        }

        // ---- notices, achievements, promo codes ----

        /// <summary>ScErrorNo code for a promotion code that is unknown or already used.</summary>
        public const int ErrorPromoCode = 25;

        /// <summary>A new avatar gets every notice of the master data and every achievement, at its default progress.</summary>
        void GiveNoticesAndAchievements(Avatar av)
        {
            var store = Game.Accounts;
            foreach (var n in Game.MasterData.Records("NoticeParamSet"))
                av.Notices.Add(new NoticeItem { Id = store.NewId("notice"), NoticeId = n.Int("id") });
            foreach (var r in Game.MasterData.Records("AchievementParamSet"))
            {
                int progress = r.Int("progressDefalt");
                av.Achievements.Add(new AchievementItem
                {
                    Id = store.NewId("achievement"), AchievementId = r.Int("id"), Progress = progress,
                    State = progress >= r.Int("progress") ? 1 : 0,
                });
            }
            store.Save();
        }

        /// <summary>ScUpdateNoticeData: inventory ids, notice ids, readed (1 read), then the expiry dates joined by ','
        /// ("yyyy-MM-dd HH:mm:ss UTC" or empty). ScUpdateAchievementData: inventory ids, achievement ids, progress,
        /// then the states joined by ',' (0 under way, 1 finished); paid ones are not sent.</summary>
        void SendNoticesAndAchievements(Connection c)
        {
            var av = c.Account.Avatar;
            Send(c, Sc("ScUpdateNoticeData")
                .Ints(av.Notices.Select(n => n.Id).ToList())
                .Ints(av.Notices.Select(n => n.NoticeId).ToList())
                .Ints(av.Notices.Select(n => n.Readed).ToList())
                .String(string.Join(",", av.Notices.Select(n => Game.MasterData.ById("NoticeParamSet", n.NoticeId)?.Str("expire_date") ?? ""))));
            var open = av.Achievements.Where(x => x.State < 2).ToList();
            Send(c, Sc("ScUpdateAchievementData")
                .Ints(open.Select(x => x.Id).ToList())
                .Ints(open.Select(x => x.AchievementId).ToList())
                .Ints(open.Select(x => x.Progress).ToList())
                .String(string.Join(",", open.Select(x => x.State))));
        }

        /// <summary>Reading a present gives its treasures and removes it; reading news marks it read.</summary>
        void ReadNotice(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var item = av?.Notices.Find(n => n.Id == a.Int("invId"));
            if (item == null)
            {
                Log("no notice " + a.Int("invId"));
                return;
            }
            var treasures = Treasures(Game.MasterData.ById("NoticeParamSet", item.NoticeId)?.Str("args"));
            if (treasures.Count == 0) item.Readed = 1;
            else av.Notices.Remove(item);
            foreach (var t in treasures) Grant(c, av, t);
            Game.Accounts.Save();
        }

        /// <summary>Pays a finished achievement's treasures once; anything else is refused (result code 1).</summary>
        void ReceiveAchievementReward(Connection c, Args a)
        {
            int id = a.Int("invId");
            var av = c.Account.Avatar;
            var item = av?.Achievements.Find(x => x.Id == id);
            if (item == null || item.State != 1)
            {
                Send(c, Sc("ScUpdateAchievementProgress").Int(id).Byte(1).Int(0));
                return;
            }
            item.State = 2;
            Send(c, Sc("ScUpdateAchievementProgress").Int(id).Byte(0).Int(0));
            foreach (var t in Treasures(Game.MasterData.ById("AchievementParamSet", item.AchievementId)?.Str("treasure"))) Grant(c, av, t);
            Game.Accounts.Save();
        }

        /// <summary>The code of --promo, once per avatar.</summary>
        void SendPromoCode(Connection c, Args a)
        {
            string promo = Game.Options.PromoCode;
            var av = c.Account.Avatar;
            if (av == null || string.IsNullOrEmpty(promo) || a.Str("code") != promo || av.PromoCodes.Contains(promo))
            {
                Send(c, Sc("ScErrorNo").Int(ErrorPromoCode));
                return;
            }
            av.PromoCodes.Add(promo);
            Game.Accounts.Save();
            Send(c, Sc("ScPromoCodeSuccess"));
        }

        /// <summary>"tgType+id+num|..." as in the client's Notice and Achievement.</summary>
        static List<int[]> Treasures(string code)
        {
            var list = new List<int[]>();
            foreach (var part in (code ?? "").Split('|'))
            {
                var f = part.Split('+');
                if (f.Length >= 3 && int.TryParse(f[0], out int type) && int.TryParse(f[1], out int id) && int.TryParse(f[2], out int num))
                    list.Add(new[] { type, id, num });
            }
            return list;
        }

        /// <summary>A treasure to the avatar: 4 gems, 1 cards, 3 avatar parts (other kinds are not served).</summary>
        void Grant(Connection c, Avatar av, int[] t)
        {
            var store = Game.Accounts;
            switch (t[0])
            {
                case 4:
                    av.Gems += t[2];
                    Send(c, Sc("ScUpdateGem").Int(av.Gems));
                    break;
                case 1:
                    for (int i = 0; i < t[2]; i++)
                    {
                        var card = new CardItem { Id = store.NewId("card"), CardId = t[1] };
                        av.Cards.Add(card);
                        Send(c, Sc("ScGetCard").Int(card.Id).Int(card.CardId));
                    }
                    break;
                case 3:
                    for (int i = 0; i < t[2]; i++)
                    {
                        var part = new PartItem { Id = store.NewId("part"), PartId = t[1], Used = 0, EndAt = 0 };
                        av.Parts.Add(part);
                        Send(c, Sc("ScGetPart").Int(part.Id).Int(part.PartId));
                    }
                    break;
                default:
                    Log("treasure type " + t[0] + " not served");
                    break;
            }
        }
    }
}
