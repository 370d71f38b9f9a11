/*
 * Provides one lazily created, scene-persistent MonoBehaviour that runs coroutines for callers
 * without a component of their own and invokes registered callbacks when the application quits.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// シーンを跨いで存続するMonoBehaviour (コルーチンの実行とアプリ終了時処理の受け皿)
/// </summary>
public class SteadMonoBehaviour : MonoBehaviour
{
    private static SteadMonoBehaviour instance;

    /// <summary>
    /// アプリ終了時に呼ぶ処理
    /// </summary>
    public Action OnApplicationQuitFuncs;

    public static SteadMonoBehaviour Instance
    {
        get
        {
            // The first access builds the host object and marks it persistent, so coroutines
            // started through it keep running across scene loads.
            if (instance == null)
            {
                var go = new GameObject(nameof(SteadMonoBehaviour));
                DontDestroyObject.Set(go);
                instance = go.AddComponent<SteadMonoBehaviour>();
            }
            return instance;
        }
    }

    public static Coroutine StartSteadCoroutine(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    private void OnApplicationQuit()
    {
        if (OnApplicationQuitFuncs != null)
        {
            // Every delegate added to the multicast Action runs in the order it was added.
            OnApplicationQuitFuncs();
        }
    }
}
