/*
 * Keeps a process-wide registry of the avatar parts a player owns, each with an inventory id, the
 * part, a used flag and an optional end time. Creating an instance is what registers it: the
 * constructor appends it to the static list and indexes it by inventory id. The static getters
 * read that shared list and sort it in place. End times of timed parts are also gathered, one per
 * distinct second, into a static list kept sorted by TimeComparer. ResetData empties the list and
 * the index so a fresh set can be loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unlight.Models
{
    public class AvatarPartInventory
    {
        /// <summary>
        /// The list can hold several entries with the same inventory id, while __dic keeps only the
        /// last one registered, and GetAvatarPartInventoryCount counts __dic.
        /// </summary>
        public static List<AvatarPartInventory> __items = new List<AvatarPartInventory>();
        private static Dictionary<int,AvatarPartInventory> __dic = new Dictionary<int, AvatarPartInventory>();
        /// <summary>
        /// Holds distinct end times of timed parts, with the latest first after each sort.
        /// </summary>
        private static ArrayList __remainTimeSet = new ArrayList();
        private static DateTime __lastTimerDate;

        private int inventoryID;
        private AvatarPart avatarPart;
        private int used;
        private DateTime endAt;

        public AvatarPartInventory(AvatarPartinventoryParam param)
        {
            this.inventoryID = param.inventoryID;
            this.setEndAt(param.duration);
            this.avatarPart = param.avatarPart;
            this.used = param.used;
            __items.Add(this);
            __dic[param.inventoryID] = this;
        }

        public static AvatarPartInventory GetAvatarPartInventory( int invID )
        {
            // Returns null for an unknown id instead of throwing.
            return __dic.ContainsKey(invID) ? __dic[ invID ] : null;
        }
        public static int GetAvatarPartInventoryCount()
        {
            return __dic.Count;
        }

        public int InventoryID
        {
            get { return this.inventoryID; }
            set { this.inventoryID = value; }
        }

        public AvatarPart AvatarPart
        {
            get { return this.avatarPart; }
            set { this.avatarPart = value; }
        }

        public int Used
        {
            get { return this.used; }
            set { this.used = value; }
        }

        public DateTime EndAt
        {
            get { return this.endAt; }
            set { this.endAt = value; }
        }

        /// <summary>
        /// Only the list and the index are replaced; __remainTimeSet keeps its entries.
        /// </summary>
        public static void ResetData()
        {
            __items = new List<AvatarPartInventory>();
            __dic = new Dictionary<int, AvatarPartInventory>();
        }

        /// <summary>
        /// Only a positive duration sets an end time, counted from the local clock. An end time
        /// less than a whole second away from a stored one is not added, because the difference
        /// truncates to 0. With a duration of 0, endAt stays at DateTime's default.
        /// </summary>
        private void setEndAt(int durationTime)
        {
            if (durationTime > 0)
            {
                endAt = DateTime.Now.AddSeconds((double)durationTime);

                bool isAdd = true;
                for (int i = 0; i < __remainTimeSet.Count; i++)
                {

                    // 期限が同じものは入れない
                    int diff = (int)((DateTime)__remainTimeSet[i] - endAt).TotalSeconds;
                    if (diff == 0)
                    {
                        isAdd = false;
                        break;
                    }
                }

                if (isAdd)
                {
                    __remainTimeSet.Add(endAt);
                    this.timerCheck();
                }
            }
        }
        
        public void timerCheck()
        {
            if (__remainTimeSet.Count <= 0)
            {
                return;
            }
            TimeComparer wc = new TimeComparer();
            __remainTimeSet.Sort(wc);
        }

        // 装備されているアイテム一覧を取得
        public static List<AvatarPart> GetEquipedItems()
        {

            // タイプ順にならべて格納
            PartsInventryTypeComparer wc = new PartsInventryTypeComparer();
            // Sorting reorders the same shared list that GetAllItemInvs returns.
            __items.Sort(wc);

            List<AvatarPart> list = new List<AvatarPart>();
            foreach(AvatarPartInventory item in  __items ) {
                if (item.equiped())
                {
                    list.Add(item.AvatarPart);
                }
            }
            return  list;
        }
        public static List<AvatarPartInventory> GetEquipedItemInvs()
        {
            // タイプ順にならべて格納
            PartsInventryTypeComparer wc = new PartsInventryTypeComparer();
            __items.Sort(wc);

            List<AvatarPartInventory> list = new List<AvatarPartInventory>();
            foreach(AvatarPartInventory item in  __items ) {
                if (item.equiped())
                {
                    list.Add(item);
                }
            }
            return  list;
        }
        /// <summary>
        /// Returns the shared list itself, sorted by part id, not a copy.
        /// </summary>
        public static List<AvatarPartInventory> GetAllItemInvs()
        {
            PartsInventryPartsIDComparer wc = new PartsInventryPartsIDComparer();
            __items.Sort(wc);
            return __items;
        }

        /// <summary>
        /// Only a value of exactly 1 counts as equipped.
        /// </summary>
        public bool equiped()
        {
            return (this.used == 1 );
        }

    }

    /// <summary>
    /// Returns y minus x in whole seconds, so later times sort first and times under a second apart
    /// compare as equal; Compare(10:00:05, 10:00:02) returns -3, which places 10:00:05 first.
    /// </summary>
    public class TimeComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            DateTime x1 = (DateTime)x;
            DateTime y1 = (DateTime)y;

            int sabun = (int)(y1 - x1).TotalSeconds;

             return sabun;

        }
    }

    public class AvatarPartinventoryParam
    {
        // 一個ごとのアイテムを区別するID
        public int inventoryID;
        // アイテム
        public AvatarPart avatarPart;
        /// <summary>
        /// A value of 1 marks the part as equipped, and any other value means not equipped.
        /// </summary>
        public int used;
        // 耐久時間（秒）
        public int duration;
    }
}
