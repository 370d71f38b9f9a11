/*
 * Keeps per-kind sets of seen IDs as a sorted comma-separated string in PlayerPrefs, parsing the
 * saved string again on each query and each update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 既読(見たことがある)フラグの管理。PlayerPrefsに保存する
/// </summary>
public class FlagManager
{
    public enum Kind
    {
        Card,
        DarkRoom,
    }

    private static FlagManager instance;

    public static FlagManager Instance
    {
        get { return instance ?? (instance = new FlagManager()); }
    }

    private static string Key(Kind kind)
    {
        return "Flag_" + kind;
    }

    private HashSet<int> Load(Kind kind)
    {
        string data = PlayerPrefs.GetString(Key(kind), string.Empty);
        // A missing or empty value splits into one empty piece that the length filter drops, which
        // gives an empty set.
        return new HashSet<int>(data.Split(',').Where(s => s.Length > 0).Select(int.Parse));
    }

    public bool HasFlag(int id, Kind kind)
    {
        return Load(kind).Contains(id);
    }

    public void SetFlag(int[] ids, Kind kind)
    {
        var set = Load(kind);
        // Union ignores IDs already present; e.g. saved "3,7" plus ids 5 and 3 saves "3,5,7".
        set.UnionWith(ids);
        PlayerPrefs.SetString(Key(kind), string.Join(",", set.OrderBy(i => i)));
        PlayerPrefs.Save();
    }
}
