/*
 * Turns filter button input into DeckEditController.Instance.ChangeCardFilter calls. Each call
 * carries a single colour or price value with its on/off state, or an initial string.
 */
using UnityEngine;

/// <summary>
/// 色の絞り込みボタンの並び
/// </summary>
public class ColorFilterPanel : MonoBehaviour
{
    private static ColorFilterPanel instance;

    [SerializeField]
    private ColorFilterButton[] buttons;

    public static ColorFilterPanel Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // Instance is null until Awake runs, and the panel that wakes last replaces any earlier
        // one.
        instance = this;
    }

    /// <summary>
    /// 色の条件を切り替える (ボタンの押下から)
    /// </summary>
    public void ChangeState(int color, bool on)
    {
        CriateCriteria(color, on);
    }

    public void CriateCriteria(int color, bool on)
    {
        // The colour is sent as a one-element array, matching the int[] criteria of CardFilter.
        DeckEditController.Instance.ChangeCardFilter(CardFilter.FilterType.Color, new[] { color }, on);
    }
}

/// <summary>
/// ジェム (価格) の絞り込み
/// </summary>
public class PriceFilterPanel : MonoBehaviour
{
    public void ChangeState(int price, bool on)
    {
        DeckEditController.Instance.ChangeCardFilter(CardFilter.FilterType.Price, new[] { price }, on);
    }
}

/// <summary>
/// 名前の頭文字の絞り込み
/// </summary>
public class InitialFilterPanel : MonoBehaviour
{
    public void CriateCriteria(string initial)
    {
        DeckEditController.Instance.ChangeCardFilter(CardFilter.FilterType.Initial, initial);
    }
}
