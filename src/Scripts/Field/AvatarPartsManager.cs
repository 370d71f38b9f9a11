/*
 * Holds one process-wide registry of avatar part sprite renderers keyed by object name and hands
 * out copies of them on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class AvatarPartsManager.
/// </summary>
public class AvatarPartsManager : MonoBehaviour
{
    /// <summary>
    /// インスタンス
    /// </summary>
    private static AvatarPartsManager instance;

    /// <summary>
    /// アバターのパーツのリスト
    /// </summary>
    Dictionary<string, SpriteRenderer> partsList;

    /// <summary>
    /// AvatarPartsManagerのインスタンスを取得する。
    /// </summary>
    public static AvatarPartsManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// AvatarPartsManagerのインスタンスを作成する。
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Create()
    {
        if (instance == null)
        {
            // Runs after the first scene loads; AddComponent triggers Awake immediately, so
            // instance and partsList already exist before the name is set.
            instance = new GameObject().AddComponent<AvatarPartsManager>();
            instance.name = nameof(AvatarPartsManager);
            DontDestroyObject.Set(instance.gameObject);
        }
    }

    /// <summary>
    /// 起動時処理
    /// </summary>
    void Awake()
    {
        // Awake overwrites instance and starts an empty registry, so any later-awakened manager
        // replaces the current one.
        instance = this;
        partsList = new Dictionary<string, SpriteRenderer>();
    }

    /// <summary>
    /// アバターのパーツを作成する
    /// </summary>
    /// <param name="patsName"></param>
    /// <returns></returns>
    public SpriteRenderer CreateAvatarParts(string patsName)
    {
        SpriteRenderer renderer = null;
        // Returns a new copy of the registered renderer, or null for an unknown name.
        if (partsList.ContainsKey(patsName))
        {
            renderer = Instantiate(partsList[patsName]);
        }
        return renderer;
    }

    public void SetAvatarParts(List<SpriteRenderer> objList)
    {
        foreach (var obj in objList)
        {
            // Dictionary.Add throws on a name already registered, so each part name may be added
            // only once.
            partsList.Add(obj.name, obj);
        }
    }
}
