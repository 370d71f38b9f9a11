// Part of the stand-in for the game's servers: the character library's stories (their text is the stand-in's
// own data, data/Stories.json), buying a story with red gems, and the avatar closet's part changes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Unlight.StandIn
{
    public sealed partial class DataServer
    {
        Dictionary<string, Dictionary<string, string[]>> stories;

        /// <summary>CsGetStory(libId, num, lang) -> ScStoryContent(story id, title, subtitle, text) in the
        /// language asked (0 Japanese, 1 English); the client reads them as (id, beforeDetail, returnPath, afterDetail).</summary>
        void GetStory(Connection c, Args a)
        {
            if (stories == null)
                stories = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string[]>>>(
                    File.ReadAllText(Path.Combine(Game.Options.DataPath, "Stories.json")));
            var lib = Game.MasterData.ById("LibraryParamSet", a.Int("libId"));
            int storyId = lib == null ? 0 : lib.Int("story_" + a.Int("num") + "_id");
            if (!stories.TryGetValue(storyId.ToString(), out var texts))
            {
                Log("no story " + storyId);
                Send(c, Sc("ScErrorNo").Int(0));
                return;
            }
            string[] t = texts[a.Int("lang") == 1 ? "en" : "ja"];
            Send(c, Sc("ScStoryContent").Compress().Int(storyId).String(t[0]).String(t[1]).String(t[2]));
        }
    }

    public sealed partial class LobbyServer
    {
        /// <summary>ScErrorNo code when the avatar has not enough of what a purchase costs.</summary>
        public const int ErrorNotEnough = 1;

        void RegisterLibrary()
        {
            On("CsBuyStory", "i:libId i:num", BuyStory);
            On("CsChangeAvatarPart", "s:attachInvIds", ChangeAvatarPart);
        }

        /// <summary>The next story of a character, at the price its library entry names ("TR_R_GEM=>N": red gems).</summary>
        void BuyStory(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            int libId = a.Int("libId"), num = a.Int("num");
            var lib = Game.MasterData.ById("LibraryParamSet", libId);
            var chara = lib == null ? null : av.Charas.Find(x => x.CharaId == lib.Int("charactor_id"));
            string cond = lib == null ? "" : lib.Str("story_" + num + "_cond");
            if (chara == null || num != chara.StoryNum + 1 || !cond.StartsWith("TR_R_GEM=>"))
            {
                Log("story " + libId + "/" + num + " is not for sale");
                Send(c, Sc("ScErrorNo").Int(0));
                return;
            }
            int price = int.Parse(cond.Substring("TR_R_GEM=>".Length));
            if (av.RGems < price)
            {
                Log("not enough red gems: " + av.RGems + " < " + price);
                Send(c, Sc("ScErrorNo").Int(ErrorNotEnough));
                return;
            }
            av.RGems -= price;
            chara.StoryNum = num;
            Game.Accounts.Save();
            Send(c, Sc("ScUpdateRGem").Int(av.RGems));
            Send(c, Sc("ScUpdateStoryNum").Int(libId).Byte(num));
        }

        /// <summary>CsChangeAvatarPart("inv,inv,"): exactly those part inventories are worn; every id must be the avatar's.</summary>
        void ChangeAvatarPart(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var ids = a.Str("attachInvIds").Split(',').Where(x => x.Length > 0).Select(int.Parse).ToList();
            if (ids.Any(id => av.Parts.All(p => p.Id != id)))
            {
                Log("part change refused: not the avatar's parts");
                Send(c, Sc("ScErrorNo").Int(0));
                return;
            }
            foreach (var p in av.Parts) p.Used = ids.Contains(p.Id) ? 1 : 0;
            Game.Accounts.Save();
            Send(c, Sc("ScChangeAvatarPartSucc").Ints(ids));
        }
    }
}
