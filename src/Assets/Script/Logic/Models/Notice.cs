/*
 * Caches notices from NoticeParam records in a static dictionary keyed by notice id. Each record's
 * args string becomes a list of NoticeTreasure rewards, and its date strings become DateTime
 * values with validity flags. InitData logs the batch and hands each record to UpdateParam, which
 * creates missing entries and overwrites existing ones; ID looks notices up with a fallback to id
 * 0. NoticeTreasure picks its sprite from the reward type when it is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unlight.Models
{
    [Serializable]
    public class Notice : BaseModel
    {
        private static Dictionary<int, Notice> __notices = new Dictionary<int, Notice>();

        private int id;
        public int InvID { get { return inv_id; } }
        private int inv_id;
        public string Title { get { return title; } }
        private string title = string.Empty;
        public string Img { get { return img; } }
        private string img = string.Empty;
        public string Html { get { return html; } }
        private string html = string.Empty;
        public int Kind { get { return kind; } }
        private int kind;
        public bool PublishDateValid { get { return publish_date_valid; } }
        private bool publish_date_valid;
        public DateTime PublishDate { get { return publish_date; } }
        private DateTime publish_date = new DateTime(0);
        public bool ExpireDateValid { get { return expire_date_valid; } }
        private bool expire_date_valid;
        public DateTime ExpireDate { get { return expire_date; } }
        private DateTime expire_date = new DateTime(0);
        private bool downLoaded;
        public List<NoticeTreasure> NoticeTreasures { get { return noticeTreasures; } }
        private List<NoticeTreasure> noticeTreasures = new List<NoticeTreasure>();
        public bool IsDownLoaded { get { return downLoaded; } }


        public Notice() { }

        /// <summary>
        /// A separate path from UpdateParam: it sets only id, inv_id and the expiry. When the
        /// string does not parse, the expiry stays unchanged and ExpireDateValid is not touched.
        /// </summary>
        public Notice SetNotice(int _inv_id, int _id, int _readed, string _expire_date)
        {
            this.id = _id;
            this.inv_id = _inv_id;
            DateTime date;
            if (DateTime.TryParse(_expire_date, out date))
            {
                this.expire_date = date;
            }
            return this;
        }

        public static Notice ID(int id)
        {
            // Falls back to notice 0, then to null when the cache holds neither.
            if (__notices.ContainsKey(id)) { return __notices[id]; }

            // なかった場合はidが0のお知らせを返却する
            if (__notices.ContainsKey(0)) { return __notices[0]; }

            // 初めての時はなんもしない
            return null;
        }

        public static void InitData(NoticeParam[] data)
        {
            Debugger.LogBlue("InitData:", data);
            foreach (NoticeParam noticeParam in data)
            {
                UpdateParam(noticeParam);
            }
        }

        public static void UpdateParam(NoticeParam param)
        {
            if (false == __notices.ContainsKey(param.id))
            {
                // まだ登録されていないIDなら生成する
                __notices[param.id] = new Notice();
            }

            __notices[param.id].id = param.id;
            // inv_id is always reset to -1 here; only SetNotice gives it another value.
            __notices[param.id].inv_id = -1;
            __notices[param.id].title = param.title;
            __notices[param.id].img = param.img;
            __notices[param.id].html = param.html;
            __notices[param.id].kind = param.kind;
            // Treasures are parsed before the dates, so a non-numeric field makes int.Parse throw
            // here and leaves the dates and downLoaded from the previous update.
            __notices[param.id].SetNoticeTreasures(param.args);
            // On a parse failure the flag is false and the date becomes DateTime.MinValue, since
            // TryParse assigns its out value either way.
            __notices[param.id].expire_date_valid = StringToDatetime(param.expire_date, out __notices[param.id].expire_date);
            __notices[param.id].publish_date_valid = StringToDatetime(param.publish_date, out __notices[param.id].publish_date);
            __notices[param.id].downLoaded = true;
        }

        private void SetNoticeTreasures(string args)
        {
            noticeTreasures.Clear();
            // Example: "1+5+2|4+0+100" yields two treasures, type 1 id 5 count 2 and type 4 id 0
            // count 100. An empty string splits into one empty piece, which is skipped, so the
            // list ends up empty.
            string[] treasureArgsList = args.Split('|');
            for (int i = 0; i < treasureArgsList.Length; i++)
            {
                string[] treasureStrSet = treasureArgsList[i].Split('+');
                // Pieces with fewer than three parts are dropped, and parts after the third are
                // ignored.
                if (treasureStrSet.Length >= 3)
                {
                    NoticeTreasure noticeTreasure = new NoticeTreasure(int.Parse(treasureStrSet[0]), int.Parse(treasureStrSet[1]), int.Parse(treasureStrSet[2]));
                    noticeTreasures.Add(noticeTreasure);
                }
            }
        }

        private static bool StringToDatetime(string utcDatestring, out DateTime dateTime)
        {
            utcDatestring = utcDatestring.Replace("UTC", string.Empty);
            // AssumeUniversal treats a string without an offset as UTC, and the parsed value comes
            // back converted to local time; the null provider means the current culture's formats
            // are used.
            return DateTime.TryParse(utcDatestring.Replace("UTC", string.Empty), null, System.Globalization.DateTimeStyles.AssumeUniversal, out dateTime);
        }
    }

    public class NoticeTreasure
    {
        public NoticeTreasure(int tgType, int id, int num)
        {
            this.tgType = tgType;
            this.id = id;
            this.num = num;
            // Types other than 4, 10, 3 and 1 leave sprite null. For type 1, the IsRare flag of
            // the card from Card.ID(id) picks between the two card sprites.
            if (tgType == 4)
            {
                this.sprite = SpriteManager.Instance.GetSprite("UI_item_gem");
            }
            else if (tgType == 10)
            {
                this.sprite = SpriteManager.Instance.GetSprite("UI_item_0");
            }
            else if (tgType == 3)
            {
                this.sprite = SpriteManager.Instance.GetSprite("UI_item_parts");
            }
            else if (tgType == 1)
            {
                if (Card.ID(id).IsRare)
                {
                    this.sprite = SpriteManager.Instance.GetSprite("UI_item_card_a");
                }
                else
                {
                    this.sprite = SpriteManager.Instance.GetSprite("UI_item_card_b");
                }
            }
        }

        public int TGType { get { return tgType; } }
        private int tgType;
        public int ID { get { return id; } }
        private int id;
        public int NUM { get { return num; } }
        private int num;
        public Sprite Sprite { get { return sprite; } }
        private Sprite sprite;
    }


}
