/*
 * Holds a sprite array that is filled in one call and searched by name, and exposes the component
 * whose Start ran most recently as the static Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour
{
    #region Field

    // Sprite配列
    private Sprite[] sprites = null;
    private static SpriteManager instance;
    #endregion Field

    #region Initialize
    public SpriteManager()
    {
    }

    public static SpriteManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Start()
    {
        // Instance stays null until this Start runs, so code that reads it earlier gets null.
        instance = this;
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    /// <summary>
    /// スプライトアセットを仕留め配置する
    /// </summary>
    /// <param name="list">The list.</param>
    public void SetSpriteAll(List<Sprite> list)
    {
        // ToArray copies the list, so later changes to the caller's list do not reach the lookup.
        sprites = list.ToArray();
    }

    public Sprite GetSprite(string spriteName)
    {
        // Array.Find returns the first sprite whose name matches exactly, or null if none does;
        // SetSpriteAll must have run first, since Array.Find throws on a null array.
        var sp = Array.Find<Sprite>(sprites, (sprite) => sprite.name.Equals(spriteName));
        return Array.Find<Sprite>(sprites, (sprite) => sprite.name.Equals(spriteName));
    }

    #endregion Initialize
}
