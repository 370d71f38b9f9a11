// Part of the stand-in for the game's servers: the accounts, their avatars and transition codes, in memory or in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Unlight.StandIn
{
    public class Account
    {
        public int Uid;
        public string Name;
        public string Email;
        public string Salt;
        public string Verifier;
        public Avatar Avatar;
    }

    public class Avatar
    {
        public int Id;
        public string Name;
        public int Gems, RGems, Exp, Level, Energy, EnergyMax, RecoveryInterval, RemainTime, DeckInvMax;
        /// <summary>Chaosium white, green, blue, red, yellow.</summary>
        public int[] Chaosium = new int[5];
        public List<PartItem> Parts = new List<PartItem>();
        public List<Deck> Decks = new List<Deck>();
        public List<CardItem> Cards = new List<CardItem>();
        public List<CharaLevel> Charas = new List<CharaLevel>();
        public List<NoticeItem> Notices = new List<NoticeItem>();
        public List<AchievementItem> Achievements = new List<AchievementItem>();
        /// <summary>The promotion codes this avatar has used.</summary>
        public List<string> PromoCodes = new List<string>();

        public CardItem Card(int invId) => Cards.Find(c => c.Id == invId);
    }

    /// <summary>A notice of NoticeParamSet sent to the avatar; Readed is 1 once read (a present is gone once received).</summary>
    public class NoticeItem
    {
        public int Id, NoticeId, Readed;
    }

    /// <summary>An achievement of AchievementParamSet: State 0 under way, 1 finished, 2 reward paid.</summary>
    public class AchievementItem
    {
        public int Id, AchievementId, Progress, State;
    }

    /// <summary>An avatar part in the inventory: Used is 1 when equipped; EndAt 0 means it never runs out.</summary>
    public class PartItem
    {
        public int Id, PartId, Used, EndAt;
    }

    public class CardItem
    {
        public int Id, CardId;
    }

    /// <summary>A deck: its 24 slots hold card inventory ids.</summary>
    public class Deck
    {
        public int Id;
        public string Name;
        public bool Verified;
        public List<int> InvIds = new List<int>();
        public int NextIdxTwo, NextIdxThree;
    }

    public class CharaLevel
    {
        public int CharaId, Level, Points, StoryNum;
    }

    public class TransitionCode
    {
        public string Code;
        public string Name;
        public string Password;
        public DateTime Expires;
    }

    /// <summary>All accounts. Callers hold the game's lock while they use it; Save writes the file (if any).</summary>
    public class Accounts
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public List<Account> List = new List<Account>();
        public List<TransitionCode> Codes = new List<TransitionCode>();
        /// <summary>The last id given per kind ("uid", "avatar", "part", "card", "deck", "notice", "achievement").</summary>
        public Dictionary<string, int> Counters = new Dictionary<string, int>();

        [JsonIgnore] public string File;

        public static Accounts Load(string file)
        {
            Accounts a = null;
            if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
                a = JsonSerializer.Deserialize<Accounts>(System.IO.File.ReadAllText(file), Json);
            a ??= new Accounts();
            a.File = file;
            return a;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(File)) return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(File));
            Directory.CreateDirectory(dir);
            var tmp = File + ".tmp";
            System.IO.File.WriteAllText(tmp, JsonSerializer.Serialize(this, Json));
            System.IO.File.Move(tmp, File, true);
        }

        public int NewId(string kind)
        {
            Counters.TryGetValue(kind, out int last);
            Counters[kind] = ++last;
            return last;
        }

        public Account ByName(string name) => List.Find(a => a.Name == name);
        public Account ByUid(int uid) => List.Find(a => a.Uid == uid);
        public Account ByAvatarName(string name) => List.Find(a => a.Avatar != null && a.Avatar.Name == name);

        public Account Create(string name, string email, string salt, string verifier)
        {
            var a = new Account { Uid = NewId("uid"), Name = name, Email = email, Salt = salt, Verifier = verifier };
            List.Add(a);
            return a;
        }

        /// <summary>A live (unexpired) code, or null; expired codes are dropped.</summary>
        public TransitionCode FindCode(string code)
        {
            Codes.RemoveAll(c => c.Expires <= DateTime.UtcNow);
            return Codes.Find(c => string.Equals(c.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
