/*
 * Marks a GameObject so Unity keeps it when a new scene loads.
 */
using UnityEngine;

/// <summary>
/// シーン遷移で破棄されないオブジェクトにする
/// </summary>
public static class DontDestroyObject
{
    public static void Set(GameObject go)
    {
        Object.DontDestroyOnLoad(go);
    }
}
