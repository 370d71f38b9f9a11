/*
 * Joins any arguments into one comma-separated line, prefixes a tag naming the log kind, and sends
 * it to Unity's log at info, warning or error level.
 */
using System;
using UnityEngine;

/// <summary>
/// 開発用ログ出力 (色付きのログの種類ごとにDebugへ書き出す)
/// </summary>
public static class Debugger
{
    static string Join(string kind, object[] args)
    {
        // A null args array counts as one null argument, and each null prints as "null"; e.g.
        // Log(1, null, "x") writes "1,null,x".
        string[] items = Array.ConvertAll(args ?? new object[] { null }, o => o == null ? "null" : o.ToString());
        return kind + string.Join(",", items);
    }

    public static void Log(params object[] args) { Debug.Log(Join("", args)); }
    public static void LogRed(params object[] args) { Debug.Log(Join("<red>", args)); }
    public static void LogBlue(params object[] args) { Debug.Log(Join("<blue>", args)); }
    public static void LogGreen(params object[] args) { Debug.Log(Join("<green>", args)); }
    public static void LogYellow(params object[] args) { Debug.Log(Join("<yellow>", args)); }
    /// <summary>
    /// Alert goes to warnings, and both fatal variants go to errors.
    /// </summary>
    public static void LogAlert(params object[] args) { Debug.LogWarning(Join("<alert>", args)); }
    public static void LogFatal(params object[] args) { Debug.LogError(Join("<fatal>", args)); }
    public static void LogFatalError(params object[] args) { Debug.LogError(Join("<fatal error>", args)); }
}
