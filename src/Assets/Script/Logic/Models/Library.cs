/*
 * Caches library entries from LibraryParam records in two static dictionaries, one keyed by
 * library id and one keyed by character id, both pointing at the same objects. InitData logs the
 * batch and passes each record to UpdateParam, which creates and indexes an entry the first time
 * it sees an id and then overwrites all its fields. ID and CharaID look entries up, falling back
 * to the entry under key 0 and then to null. The story helpers expose the five story slots as
 * arrays, which GetStoryId and GetPrice index from 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
namespace Unlight.Models
{
    [Serializable]
    public class Library : BaseModel
    {

        /// <summary>
        /// Primary cache by library id. All returns a copy of its values, so later changes to the
        /// dictionary don't alter an array already returned, though the Library objects inside are
        /// shared.
        /// </summary>
        private static Dictionary<int, Library> __libraries = new Dictionary<int, Library>();
        /// <summary>
        /// Secondary index by character id to the same objects as __libraries; if two libraries
        /// share a character id, the one created later holds the key.
        /// </summary>
        private static Dictionary<int, Library> __charaLibraries = new Dictionary<int, Library>();
        public int Id { get { return id; } }
        private int id;
        public string Name { get { return name; } }
        private string name = string.Empty;
        public string AbName { get { return abName; } }
        private string abName = string.Empty;
        public string NickName { get { return nickName; } }
        private string nickName = string.Empty;
        public int CharactorId { get { return charactorId; } }
        private int charactorId;
        public string Image { get { return image; } }
        private string image = string.Empty;
        public string Mat { get { return mat; } }
        private string mat = string.Empty;
        public string Caption { get { return caption; } }
        private string caption = string.Empty;
        public string Story1Cond { get { return story1Cond; } }
        private string story1Cond = string.Empty;
        public string Story2Cond { get { return story2Cond; } }
        private string story2Cond = string.Empty;
        public string Story3Cond { get { return story3Cond; } }
        private string story3Cond = string.Empty;
        public string Story4Cond { get { return story4Cond; } }
        private string story4Cond = string.Empty;
        public string Story5Cond { get { return story5Cond; } }
        private string story5Cond = string.Empty;
        public int Story1Id { get { return story1Id; } }
        private int story1Id;
        public int Story2Id { get { return story2Id; } }
        private int story2Id;
        public int Story3Id { get { return story3Id; } }
        private int story3Id;
        public int Story4Id { get { return story4Id; } }
        private int story4Id;
        public int Story5Id { get { return story5Id; } }
        private int story5Id;
        public int Color { get { return color; } }
        private int color;
        public bool On { get { return on; } }
        private bool on;

        public Library() { }
        /// <summary>
        /// Sets every field in one call and returns this so it can be chained after new Library();
        /// colour and the on flag default to 0 and false when omitted. UpdateParam does not go
        /// through this method.
        /// </summary>
        public Library SetLibrary(int _id, string _name, string _ab_name, string _nick_name, int _charactor_id, string _image, string _mat, string _caption,
            string _story_1_cond, string _story_2_cond, string _story_3_cond, string _story_4_cond, string _story_5_cond, int _story_1_id, int _story_2_id,
            int _story_3_id, int _story_4_id, int _story_5_id, int _color = 0, bool _on = false)
        {
            this.id = _id;
            this.name = _name;
            this.abName = _ab_name;
            this.nickName = _nick_name;
            this.charactorId = _charactor_id;
            this.image = _image;
            this.mat = _mat;
            this.caption = _caption;
            this.story1Cond = _story_1_cond;
            this.story2Cond = _story_2_cond;
            this.story3Cond = _story_3_cond;
            this.story4Cond = _story_4_cond;
            this.story5Cond = _story_5_cond;
            this.story1Id = _story_1_id;
            this.story2Id = _story_2_id;
            this.story3Id = _story_3_id;
            this.story4Id = _story_4_id;
            this.story5Id = _story_5_id;
            this.color = _color;
            this.on = _on;
            return this;
        }

        public static Library[] All()
        {
            return __libraries.Values.ToArray();
        }

        public static Library ID(int id)
        {
            // Falls back to key 0, then to null when neither exists, so callers must handle null,
            // for example before any UpdateParam has filled the cache.
            if (__libraries.ContainsKey(id)) { return __libraries[id]; }

            // なかった場合はidが0のライブラリを返却する
            if (__libraries.ContainsKey(0)) { return __libraries[0]; }

            // 初めての時はなんもしない
            return null;
        }

        public static Library CharaID(int id)
        {
            // Same fallback as ID, but key 0 here is character id 0 in __charaLibraries, not
            // library id 0.
            if (__charaLibraries.ContainsKey(id)) { return __charaLibraries[id]; }

            // なかった場合はidが0のライブラリを返却する
            if (__charaLibraries.ContainsKey(0)) { return __charaLibraries[0]; }

            // 初めての時はなんもしない
            return null;
        }

        public static void InitData(LibraryParam[] data)
        {
            Debugger.LogBlue("InitData:" ,data);
            foreach (LibraryParam libraryParam in data)
            {
                UpdateParam(libraryParam);
            }
        }

        public string DeckImageName()
        {
            // Replace removes every occurrence of "ch", not only a prefix: "ch0012" becomes "0012"
            // and "chch5" becomes "5".
            return this.image.Replace("ch", string.Empty);
        }

        public string[] StoryPriceType()
        {
            // Slot order 1 to 5; a new array is built on each call, so writing to it doesn't
            // change the entry.
            return new string[] { story1Cond, story2Cond, story3Cond, story4Cond, story5Cond };
        }

        public int[] StoryIdSet()
        {
            return new int[] { story1Id, story2Id, story3Id, story4Id, story5Id };
        }

        public int GetStoryId(int num)
        {
            // num is 1-based: 1 gives story1Id and 5 gives story5Id, while 0 or 6 throws
            // IndexOutOfRangeException.
            return StoryIdSet()[num - 1];
        }

        public string GetPrice(int num)
        {
            return StoryPriceType()[num - 1];
        }

        public static void UpdateParam(LibraryParam param)
        {
            if (false == __libraries.ContainsKey(param.id))
            {
                // まだ登録されていないIDなら生成する
                __libraries[param.id] = new Library();
                // キャラIDでも検索できるように
                __charaLibraries[param.charactor_id] = __libraries[param.id];
            }

            // Overwrites every field for new and existing entries, keeping the object identity
            // that both dictionaries and outside holders refer to.
            __libraries[param.id].id = param.id;
            __libraries[param.id].name = param.name;
            __libraries[param.id].abName = param.ab_name;
            __libraries[param.id].nickName = param.nick_name;
            __libraries[param.id].charactorId = param.charactor_id;
            __libraries[param.id].image = param.image;
            __libraries[param.id].mat = param.mat;
            __libraries[param.id].caption = param.caption;
            __libraries[param.id].story1Cond = param.story_1_cond;
            __libraries[param.id].story2Cond = param.story_2_cond;
            __libraries[param.id].story3Cond = param.story_3_cond;
            __libraries[param.id].story4Cond = param.story_4_cond;
            __libraries[param.id].story5Cond = param.story_5_cond;
            __libraries[param.id].story1Id = param.story_1_id;
            __libraries[param.id].story2Id = param.story_2_id;
            __libraries[param.id].story3Id = param.story_3_id;
            __libraries[param.id].story4Id = param.story_4_id;
            __libraries[param.id].story5Id = param.story_5_id;
            __libraries[param.id].color = param.color;
            __libraries[param.id].on = param.on;
        }
    }
}
