/*
 * Holds a deck as three card segments and answers questions about it: card and character counts,
 * copies per card, the segment character and image, and whether the deck is complete. The
 * constructor cuts a flat card list at given offsets, and GetSegmentIdx rebuilds those offsets (0,
 * end of the first segment, end of the second, total) for saving; e.g. segments of 8, 7 and 9
 * cards give 0, 8, 15, 24.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;

[System.Serializable]
public class BuilderParamRef
{
    public List<CardInventory>[] SegmentDeckSet = new List<CardInventory>[3];

    private static readonly string ImageNameSuffix = "_fig";

    public BuilderParamRef(List<CardInventory> cards, int[] segmentIdxSet) {
        // segmentIdxSet must hold at least four ascending offsets; {0,8,16,24} yields three
        // segments of 8 cards.
        for (int i = 0; i < SegmentDeckSet.Length; ++i) SegmentDeckSet[i] = cards.GetRange(segmentIdxSet[i], segmentIdxSet[i + 1] - segmentIdxSet[i]);
    }

    public int DeckCardCount { get { return SegmentDeckSet[0].Count + SegmentDeckSet[1].Count + SegmentDeckSet[2].Count; } }
    public int DeckCharactorCount
    {
        get
        {
            int charaCharNum = 0;
            // A segment counts only if one of its cards carries a nonzero character id.
            for (int i = 0; i < 3; ++i)
                if (GetSegmentCharID(i) > 0) ++charaCharNum;
            return charaCharNum;
        }
    }

    /// <summary>
    /// Segment[index]はdeckのindex番目のcardInvが含まれる
    /// </summary>
    /// <param name="index">Index.</param>
    public int GetSegmentIdx(int index) { index %= (SegmentDeckSet.Length + 1); switch (index) { default: return 0; case 1: return SegmentDeckSet[0].Count; case 2: return SegmentDeckSet[0].Count + SegmentDeckSet[1].Count; case 3: return DeckCardCount; } }

    public bool IsContainsCharaID(int charID)
    {
        // A charID of 0 also matches any segment that holds no character card.
        if (GetSegmentCharID(0) == charID) return true;
        if (GetSegmentCharID(1) == charID) return true;
        if (GetSegmentCharID(2) == charID) return true;
        return false;
    }

    /// <summary>
    /// セグメントのキャラIDを返す
    /// </summary>
    /// <returns>The char ID.</returns>
    /// <param name="index">Index.</param>
    public int GetSegmentCharID(int index)
    {
        // 1.セグメントのカードリストを取ってくる
        index %= SegmentDeckSet.Length;
        var list = SegmentDeckSet[index];
        int charID = 0;
        // Stops at the first card with a nonzero character id, so the segment's character is
        // decided by card order; 0 if there is none.
        for (int i = 0; i < list.Count && charID == 0; ++i) charID = list[i].Card.CharactorID;

        return charID;
    }

    public string GetSegmentCharImageName(int index)
    {
        // 1. セグメントのカードリストを取ってくる
        // 2. カードリストの中に存在するキャラチェンジカードの画像文字列をゲットする
        // 3. 画像をどうにかしてゲットする。差分キャラチェンジカードの場合は元キャラを取得する

        index %= SegmentDeckSet.Length;
        var list = SegmentDeckSet[index];
        var image = string.Empty; 

        for (int i = 0; i < list.Count && image == string.Empty; ++i) {
            if (list[i].Card.CharactorID != 0) {
                image = list[i].Card.CardImage;
            }
        }

        // Keeps the text before the first underscore and appends "_fig"; e.g. "chr5_x" becomes
        // "chr5_fig".
        if (image != string.Empty) image = image.Substring(0, image.IndexOf('_')) + ImageNameSuffix;

        return image;
    }

    public int GetCardCount(int cardUniqueId)
    {
        int sum = 0;
        foreach (var segment in SegmentDeckSet) {
            // Sums matches over all three segments, so copies spread across segments are counted
            // together.
            sum += segment.Where(ci => { return ci.Card.CardUniqueId == cardUniqueId; }).Count();
        }
        return sum;
    }

    public List<int> GetIdList() { return SegmentDeckSet.SelectMany(ciList => { return ciList.Select(ci => { return ci.Card.Id; }); }).ToList(); }

    public bool IsFullSet() { return DeckCardCount == 24; }

    /// <summary>
    /// All three segments must contain a character card.
    /// </summary>
    public bool hasCharactorsEnough() { return 3 == DeckCharactorCount;  }
}
