/*
 * Holds shop item master data in a static list that InitData replaces and Index reads by tab and
 * slot, sorted by each item's order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unlight
{
    /// <summary>
    /// ショップの商品の種類 (1は現金で買うもの)
    /// </summary>
    public enum RealMoneyItemType
    {
        /// <summary>ジェムで買うもの</summary>
        GEM_ITEM = 2,
    }
}

namespace Unlight.Models
{
    /// <summary>
    /// 暗室 (ショップ) の商品 (マスターデータ)
    /// </summary>
    public class RealMoneyItem : BaseModel
    {
        private static readonly List<RealMoneyItem> __items = new List<RealMoneyItem>();
        /// <summary>
        /// Shared instance that Index returns for any slot outside the tab's range, so callers
        /// never receive null.
        /// </summary>
        private static readonly RealMoneyItem empty = new RealMoneyItem(new RealMoneyItemParam());

        public int Id { get; private set; }
        public string Name { get; private set; }
        public int Price { get; private set; }
        public int RmItemType { get; private set; }
        private readonly int tab;
        private readonly int order;

        private RealMoneyItem(RealMoneyItemParam p)
        {
            Id = p.id;
            // A null name becomes empty, so Name is never null.
            Name = p.name ?? string.Empty;
            Price = p.price;
            RmItemType = p.rm_item_type;
            tab = p.tab;
            order = p.order;
        }

        public static void InitData(RealMoneyItemParam[] data)
        {
            // Clearing first makes each call replace the whole list rather than append to it.
            __items.Clear();
            __items.AddRange(data.Select(p => new RealMoneyItem(p)));
        }

        /// <summary>
        /// タブのslot番目の商品 (並び順)。無ければIDが0の空の商品
        /// </summary>
        public static RealMoneyItem Index(int tab, int slot)
        {
            // Filters and sorts on every call; e.g. a tab holding orders 5, 2, 9 maps slots 0, 1,
            // 2 to orders 2, 5, 9, and slot 3 or -1 returns the empty item.
            var items = __items.Where(i => i.tab == tab).OrderBy(i => i.order).ToList();
            return slot >= 0 && slot < items.Count ? items[slot] : empty;
        }
    }
}
