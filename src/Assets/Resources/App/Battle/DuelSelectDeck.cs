/*
 * Shows one deck slot of the battle deck picker. SetDeck fills in the name and character images,
 * remembers the slot index and deck ID, and makes the slot visible. A click plays a sound and
 * passes both numbers to the callback given to SetDeck.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 対戦に使うデッキを選ぶ枠
/// </summary>
public class DuelSelectDeck : MonoBehaviour
{
    [SerializeField]
    private Text deckName;
    [SerializeField]
    private Image[] charaImages;

    private int index;
    private int deckId;
    private Action<int, int> onSelect;

    /// <summary>
    /// デッキの3人のキャラクターID
    /// </summary>
    public int[] CharactorIDs { get; private set; }

    public void SetDeck(int idx, int deckId, string name, string[] charaImgNames, int[] charaIds, Action<int, int> onSelect)
    {
        index = idx;
        this.deckId = deckId;
        this.onSelect = onSelect;
        CharactorIDs = charaIds;
        deckName.text = name;
        for (int i = 0; i < charaImages.Length; i++)
        {
            // An image shows only when a non-empty name exists at its index. Images past the names
            // are hidden, and names past the images are ignored.
            bool hasChara = i < charaImgNames.Length && charaImgNames[i].Length > 0;
            charaImages[i].gameObject.SetActive(hasChara);
            if (hasChara)
            {
                charaImages[i].sprite = SpriteManager.Instance.GetSprite(charaImgNames[i]);
            }
        }
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        Sound.PlaySe(Sound.SE.Select1);
        if (onSelect != null)
        {
            onSelect(index, deckId);
        }
    }
}
