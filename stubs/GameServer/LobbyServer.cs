// Part of the stand-in for the game's servers: the lobby server (avatar registration, transition codes; more handlers come with later work).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Unlight.StandIn
{
    /// <summary>Speaks the client's LobbyCommand.</summary>
    public sealed class LobbyServer : SessionServer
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
        const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public LobbyServer(GameServer game) : base(game, "lobby", CsNames, ScNames)
        {
            On("CsRetakeRegisterAvatarParts", "", (c, a) => SendRegistrationInfo(c));
            On("CsCreateAvatar", "s:name s:parts b:deck s:deckName", CreateAvatar);
            On("CsNewTransitionCode", "s:pass", NewTransitionCode);
            On("CsSetTransitionCode", "s:code", SetTransitionCode);
            On("CsSaveTrasitionCodeOk", "s:code", SaveTransitionCodeOk);
        }

        protected override void OnLogin(Connection c)
        {
            Send(c, Sc("ScDataServerInfo").String(Game.Host).Int(Game.DataPort));
            Send(c, Sc("ScMatchServerInfo").String(Game.Host).Int(Game.MatchPort));
            if (c.Account.Avatar == null) SendRegistrationInfo(c);
        }

        // ---- avatar registration ----

        /// <summary>Three candidates "id,id,..." joined by '|': one random part of each parts_type, ordered by type.</summary>
        string Candidates()
        {
            var byType = Game.MasterData.Records("AvatarPartParamSet")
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
                Id = store.NewId("avatar"), Name = name, Gems = 100, RGems = 10, Exp = 0, Level = 1,
                Energy = 5, EnergyMax = 5, RecoveryInterval = 0, RemainTime = 0, DeckInvMax = 9,
            };
            foreach (int partId in partIds)
                avatar.Parts.Add(new PartItem { Id = store.NewId("part"), PartId = partId, Used = 1, EndAt = 0 });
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
    }
}
