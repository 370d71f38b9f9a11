/*
 * Keeps the app's single player: the saved account, the language choice, the progress state, the
 * player's own avatar, and the notices and achievements sent to it. Account and language live in
 * PlayerPrefs, and everything else is in memory on a lazily made instance. Reset runs in the
 * constructor and from MainController before a fresh sign-in; it reloads the saved account and
 * clears the session data. Notices are split on demand into presents, which have treasures, and
 * news, which has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unlight.Models
{
    /// <summary>
    /// プレイヤーの状態
    /// </summary>
    public enum PlayerState
    {
        /// <summary>起動直後 (サインイン前)</summary>
        Start,
        /// <summary>アバター未作成 (登録へ)</summary>
        AvatarRegister,
        /// <summary>アバター情報受信済み</summary>
        AvatarReady,
        /// <summary>チュートリアル中</summary>
        Tutorial,
        /// <summary>対戦中</summary>
        Battle,
    }

    /// <summary>
    /// このアプリのプレイヤー (アカウント、言語、アバター、進行状態)
    /// </summary>
    public class Player : BaseModel
    {
        /// <summary>
        /// The keys under which the account name, password and language are stored in PlayerPrefs.
        /// </summary>
        private const string NameKey = "PlayerName";
        private const string PasswordKey = "PlayerPassword";
        private const string LangKey = "PlayerLang";

        private static Player instance;

        private PlayerState state = PlayerState.Start;
        private string name;
        private string password;

        public static Player Instance
        {
            // Made on first access; the constructor's Reset then loads the saved account.
            get { return instance ?? (instance = new Player()); }
        }

        private Player()
        {
            Reset();
        }

        /// <summary>
        /// Fixed numbers read by ConstLoader.BuildVersion.
        /// </summary>
        public int ClientMajorVersion { get { return 1; } }
        public int ClientMinorVersion { get { return 0; } }
        public int ClientRevisionVersion { get { return 0; } }

        /// <summary>
        /// 言語 (0:日本語 1:英語)
        /// </summary>
        public int Lang
        {
            // Read from PlayerPrefs on each access, and 0 when never stored.
            // MainController.ChangeLang maps 1 to English and anything else to Japanese.
            get { return PlayerPrefs.GetInt(LangKey, 0); }
        }

        public void SetLangInt(int lang)
        {
            // Saved at once, but the UI language changes only when ChangeLang runs.
            PlayerPrefs.SetInt(LangKey, lang);
            PlayerPrefs.Save();
        }

        public PlayerState GetState()
        {
            return state;
        }

        public void SetState(PlayerState s)
        {
            Debugger.Log("Player state", state, "->", s);
            state = s;
        }

        public bool IsTutorial
        {
            get { return state == PlayerState.Tutorial; }
        }

        /// <summary>
        /// アカウント名
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// アカウントを持っているか (初回起動ではまだ無い)
        /// </summary>
        public bool HasAccount
        {
            // Both strings must be non-empty. After Reset they hold the saved values or empty
            // strings, so a first launch has no account.
            get { return name.Length > 0 && password.Length > 0; }
        }

        public void SetData(string n, string pass)
        {
            // Kept in memory only, until SaveData writes them.
            name = n;
            password = pass;
        }

        public void SaveData()
        {
            PlayerPrefs.SetString(NameKey, name);
            PlayerPrefs.SetString(PasswordKey, password);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 初回起動時のアカウント (名前とパスワード) を作る
        /// </summary>
        public void MakeAccount()
        {
            var random = new System.Random();
            // The name is "player" followed by a six-digit and a four-digit number, since Next
            // excludes its upper bound: 123456 and 7890 give "player1234567890". The password is a
            // Guid in "N" form, which is 32 hex digits with no dashes.
            SetData("player" + random.Next(100000, 1000000) + random.Next(1000, 10000), Guid.NewGuid().ToString("N"));
            SaveData();
        }

        /// <summary>
        /// 自分のアバター
        /// </summary>
        public Avatar Avatar { get; set; }

        /// <summary>
        /// アバター登録候補 (候補ごとの "パーツID,パーツID,...")
        /// </summary>
        public string[] ResistrationInfo { get; set; }

        /// <summary>
        /// 選んだ初期デッキ (0〜2)
        /// </summary>
        public int StarterDeck { get; set; }

        /// <summary>
        /// マッチした対戦部屋 (-1は未マッチ)
        /// </summary>
        public int MatchRoomID { get; set; }

        /// <summary>
        /// 対戦に使うデッキのキャラクターID
        /// </summary>
        public int[] CurrentSupplyCharaIDs { get; set; }

        /// <summary>
        /// ストーリーを見るキャラクター
        /// </summary>
        public int StoryCharaID { get; set; }

        private List<NoticeInventory> notices = new List<NoticeInventory>();
        private List<AchievementInventory> achievements = new List<AchievementInventory>();
        private bool inRealMoneyShop;

        /// <summary>
        /// アバターに届いているお知らせ (宝物つきはプレゼント、無いものはニュース)
        /// </summary>
        public void SetNotices(List<NoticeInventory> list)
        {
            // The given list object is stored as it is.
            notices = list;
        }

        private List<NoticeInventory> Presents
        {
            // Filtered anew on every access, so GetPresentNotice(i) indexes presents in the order
            // of the notices list, and the indexes shift after RemoveNotice.
            get { return notices.Where(n => n.Notice.NoticeTreasures.Count > 0).ToList(); }
        }

        private List<NoticeInventory> News
        {
            get { return notices.Where(n => n.Notice.NoticeTreasures.Count == 0).ToList(); }
        }

        public int PresentNoticeCount
        {
            get { return Presents.Count; }
        }

        public NoticeInventory GetPresentNotice(int i)
        {
            return Presents[i];
        }

        public int NewsNoticeCount
        {
            get { return News.Count; }
        }

        public NoticeInventory GetNewsNotice(int i)
        {
            return News[i];
        }

        public void RemoveNotice(NoticeInventory ni)
        {
            // List.Remove drops only the first matching entry.
            notices.Remove(ni);
        }

        /// <summary>
        /// アバターの実績 (ミッション)
        /// </summary>
        public void SetAchievements(List<AchievementInventory> list)
        {
            achievements = list;
        }

        public int AchievementInventoriesCount
        {
            get { return achievements.Count; }
        }

        public AchievementInventory GetMission(int i)
        {
            return achievements[i];
        }

        public void RemoveAchievement(AchievementInventory ai)
        {
            achievements.Remove(ai);
        }

        /// <summary>
        /// 課金ショップ (暗室) にいる間
        /// </summary>
        public void OnRealMoneyShop()
        {
            inRealMoneyShop = true;
        }

        public void OffRealMoneyShop()
        {
            inRealMoneyShop = false;
        }

        /// <summary>
        /// 保存されたアカウントを読み、状態を初期に戻す (起動時と再ログインの前)
        /// </summary>
        public void Reset()
        {
            // Re-reading PlayerPrefs drops any SetData that was not saved yet.
            name = PlayerPrefs.GetString(NameKey, string.Empty);
            password = PlayerPrefs.GetString(PasswordKey, string.Empty);
            state = PlayerState.Start;
            Avatar = null;
            ResistrationInfo = null;
            StarterDeck = 0;
            notices = new List<NoticeInventory>();
            achievements = new List<AchievementInventory>();
            // -1 marks no matched room. CurrentSupplyCharaIDs, StoryCharaID and the shop flag are
            // left as they were.
            MatchRoomID = -1;
        }
    }
}
