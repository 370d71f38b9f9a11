/*
 * Keeps one shared, static cache of items keyed by item id and fills it from ItemParam records.
 * InitData logs the batch, then hands each record to UpdateParam. UpdateParam creates an entry for
 * an id not seen before, then copies every field of the record onto that entry, so feeding the
 * same id again updates the existing object in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Unlight.Models
{
    [Serializable]
    public class Item : BaseModel
    {
        public Item(int _inv_id, int _id)
        {
            id = _id;
            inv_id = _inv_id;
        }

        /// <summary>
        /// Keyed by ItemParam.id; entries are never removed here, and a repeated id reuses the same
        /// object.
        /// </summary>
        private static Dictionary<int, Item> __items = new Dictionary<int, Item>();

        private int id;
        public int InvID { get { return inv_id; } }
        private int inv_id;
        public string Name { get { return name; } }
        private string name = string.Empty;
        public string Caption { get { return caption; } }
        private string caption = string.Empty;
        public int Kind { get { return kind; } }
        private int kind;
        public int EffectNo { get { return effect_no; } }
        private int effect_no;
        public string Args { get { return args; } }
        private string args = string.Empty;
        public DateTime ExpireDate { get { return expire_date; } }
        private DateTime expire_date = default(DateTime);
        public int Used { get { return used; } }
        private int used;
        private bool downLoaded;

        public static void UpdateParam(ItemParam param)
        {
            if (false == __items.ContainsKey(param.id))
            {
                // まだ登録されていないIDなら生成する
                __items[param.id] = new Item(param.id, param.inv_id);
            }

            // Runs for new and existing entries alike, so the values the constructor stored are
            // replaced at once and the latest record for an id wins.
            __items[param.id].id = param.id;
            __items[param.id].inv_id = param.inv_id;
            __items[param.id].name = param.name;
            __items[param.id].caption = param.caption;
            __items[param.id].kind = param.kind;
            __items[param.id].effect_no = param.effect_no;
            __items[param.id].args = param.args;
            __items[param.id].expire_date = param.expire_date;
            __items[param.id].used = param.used;
            __items[param.id].downLoaded = true;
        }

        public static void InitData(ItemParam[] data)
        {
            Debugger.LogBlue(data);
            foreach (ItemParam param in data)
            {
                UpdateParam(param);
            }
        }
    }
}
