/*
 * Keeps the binder entries whose card meets every kind of condition that has been set. Within
 * colours or prices, any one listed value is enough. The conditions live on one lazily created
 * shared instance and stay until they are removed or Clear is called, so they carry over from one
 * Filtering call to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;

/// <summary>
/// バインダーのカードの絞り込み。同じ種類の条件はどれか一つ、種類どうしは全てを満たすものを残す。
/// 条件の無い種類は絞り込まない
/// </summary>
public class CardFilter
{
    public enum FilterType
    {
        /// <summary>色</summary>
        Color,
        /// <summary>ジェム (価格)</summary>
        Price,
        /// <summary>名前の頭文字</summary>
        Initial,
    }

    private static CardFilter instance;

    private readonly HashSet<int> colors = new HashSet<int>();
    private readonly HashSet<int> prices = new HashSet<int>();
    private string initial = string.Empty;

    public static CardFilter Instance
    {
        get { return instance ?? (instance = new CardFilter()); }
    }

    private HashSet<int> Set(FilterType type)
    {
        // Every type other than Color gets the price set, Initial included.
        return type == FilterType.Color ? colors : prices;
    }

    public void AddCriteria(FilterType type, int[] criteria)
    {
        Set(type).UnionWith(criteria);
    }

    /// <summary>
    /// 頭文字の条件 (空文字で解除)
    /// </summary>
    public void AddCriteria(FilterType type, string str)
    {
        // The type argument is not looked at; a null string is stored as empty, which switches the
        // initial condition off.
        initial = str ?? string.Empty;
    }

    public void RemoveCriteria(FilterType type, int[] criteria)
    {
        Set(type).ExceptWith(criteria);
    }

    public void Clear()
    {
        colors.Clear();
        prices.Clear();
        initial = string.Empty;
    }

    private bool Match(Unlight.Models.Card card)
    {
        // Example: with colours {1, 3}, no prices and the initial "ア", a colour-3 card whose name
        // starts with "ア" passes and a colour-2 card fails. StartsWith here compares using the
        // current culture.
        return (colors.Count == 0 || colors.Contains(card.Color))
            && (prices.Count == 0 || prices.Contains(card.Price))
            && (initial.Length == 0 || card.Name.StartsWith(initial));
    }

    /// <summary>
    /// 条件に合うカードだけを残す (中のリストはそのまま)
    /// </summary>
    public List<KeyValuePair<int, List<CardInventory>>> Filtering(List<KeyValuePair<int, List<CardInventory>>> cards)
    {
        return cards.Where(kv => Match(Unlight.Models.Card.ID(kv.Key))).ToList();
    }

    /// <summary>
    /// デッキ編集では、一枚も持っていないカードを除く (全てデッキに入っているカードは残す)
    /// </summary>
    public List<KeyValuePair<int, List<CardInventory>>> EditModeFiltering(List<KeyValuePair<int, List<CardInventory>>> cards)
    {
        // The colour, price and initial conditions are not used here; only the owned count
        // decides.
        return cards.Where(kv => CardInventory.GetCardCount(kv.Key) > 0).ToList();
    }
}
