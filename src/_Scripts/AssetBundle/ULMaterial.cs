/*
 * Keeps two name-keyed maps on one lazily created shared instance. Setting a name that is already
 * there replaces its entry, and an unknown name gives null rather than throwing. Nothing here ever
 * removes entries.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アセットバンドルから読んだマテリアルとマスクテクスチャを名前で引く
/// </summary>
public class ULMaterial
{
    private static ULMaterial instance;
    private readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
    private readonly Dictionary<string, Texture> masks = new Dictionary<string, Texture>();

    public static ULMaterial GetInstance()
    {
        return instance ?? (instance = new ULMaterial());
    }

    public void SetData(string name, Material m)
    {
        materials[name] = m;
    }

    public Material GetData(string name)
    {
        Material m;
        return materials.TryGetValue(name, out m) ? m : null;
    }

    public void SetMask(string name, Texture t)
    {
        masks[name] = t;
    }

    public Texture GetMask(string name)
    {
        Texture t;
        return masks.TryGetValue(name, out t) ? t : null;
    }
}
