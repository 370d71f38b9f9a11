/*
 * Shows one slot of the deck picker. The slot holds either an existing deck, with its name and up
 * to charaImages.Length character pictures, or the new-deck mark. A tap passes the slot's index to
 * the callback given when the slot was filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デッキ選択画面のデッキ1枠 (既存のデッキか、新規作成の枠)
/// </summary>
public class DeckSelectDeck : MonoBehaviour
{
    [SerializeField]
    private Text deckName;
    [SerializeField]
    private Image[] charaImages;
    [SerializeField]
    private GameObject newDeckMark;

    private int index;
    private Action<int> onEdit;

    public int DeckId { get; private set; }

    /// <summary>
    /// 既存のデッキを表示する (charaImgNamesはキャラ画像名 "001" など、キャラがいない枠は "000")
    /// </summary>
    public void SetDeck(int index, int deckId, string name, string[] charaImgNames, Action<int> onEdit)
    {
        this.index = index;
        this.onEdit = onEdit;
        DeckId = deckId;
        deckName.text = name;
        newDeckMark.SetActive(false);
        for (int i = 0; i < charaImages.Length; i++)
        {
            // Images past the end of charaImgNames, and any named "000", are hidden; the others
            // get their sprite by name from SpriteManager.
            bool hasChara = i < charaImgNames.Length && charaImgNames[i] != "000";
            charaImages[i].gameObject.SetActive(hasChara);
            if (hasChara)
            {
                charaImages[i].sprite = SpriteManager.Instance.GetSprite(charaImgNames[i]);
            }
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 新規デッキの枠を表示する
    /// </summary>
    public void SetNewDeck(Action<int> onEdit)
    {
        // The new-deck slot reports index -1 to the callback and has DeckId -1.
        index = -1;
        this.onEdit = onEdit;
        DeckId = -1;
        deckName.text = string.Empty;
        newDeckMark.SetActive(true);
        foreach (var image in charaImages)
        {
            image.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 枠をタップした
    /// </summary>
    public void OnClick()
    {
        // A slot that was never filled has no callback, so tapping it does nothing.
        if (onEdit != null)
        {
            onEdit(index);
        }
    }
}
