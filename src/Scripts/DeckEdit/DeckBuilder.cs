/*
 * Keeps a deck-edit view of up to three segments of eight cards each. It edits the segment lists
 * of the BuilderParamRef passed to setCardsData in place and rebuilds one tile per card after
 * every change. setCardsData must run first: it stores the model, snapshots the card order and the
 * two inner segment boundaries for hasChanged, and clears any pending insert position. Drag
 * handling feeds SetInsertIndex and SetIndicator. TargetSegment and Insert then use that position
 * to choose a segment. Insert, OffIndicator and setCardsData reset it to -1, meaning append.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;

/// <summary>
/// デッキ編集の右側: 3人分の区切り (各8枚、合計24枚) に並ぶカードのタイル。
/// デッキの中身は渡されたBuilderParamRefそのものを書き換える。
/// 1つの区切りには1人のキャラクターのカードだけ、キャラクターは3人まで。
/// </summary>
public class DeckBuilder : MonoBehaviour
{
    private const int SegmentMax = 8;

    /// <summary>
    /// Set in Awake, so Instance returns the builder that woke most recently and is null before any
    /// has.
    /// </summary>
    private static DeckBuilder instance;

    [SerializeField]
    private GameObject indicator;
    [SerializeField]
    private Button[] segmentButtons;

    private BuilderParamRef param;
    /// <summary>
    /// Snapshot taken in setCardsData. hasChanged compares it with SequenceEqual, so reordering
    /// cards without adding or removing any still counts as a change.
    /// </summary>
    private List<int> originalIds = new List<int>();
    private int[] originalSegments = new int[0];
    /// <summary>
    /// Position across all segments laid end to end where the next Insert goes. -1 means no
    /// position, and Insert then appends to the chosen segment.
    /// </summary>
    private int insertIndex = -1;

    public static DeckBuilder Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    private GameObject Content
    {
        // Looked up by name on every access, so an object named BuilderContent must exist in the
        // scene whenever tiles are rebuilt or the indicator is moved.
        get { return GameObject.Find("BuilderContent"); }
    }

    public void setCardsData(BuilderParamRef p)
    {
        param = p;
        originalIds = param.GetIdList();
        originalSegments = new[] { param.GetSegmentIdx(1), param.GetSegmentIdx(2) };
        insertIndex = -1;
        indicator.SetActive(false);
        UpdateTiles();
    }

    public bool hasChanged()
    {
        // Only boundaries 1 and 2 are compared, besides the card order; the start of segment 0 is
        // not part of the snapshot.
        return !param.GetIdList().SequenceEqual(originalIds)
            || param.GetSegmentIdx(1) != originalSegments[0] || param.GetSegmentIdx(2) != originalSegments[1];
    }

    /// <summary>
    /// 同じカードの、デッキの中の枚数
    /// </summary>
    public int GetTileCount(int cardUniqueId)
    {
        return param.GetCardCount(cardUniqueId);
    }

    /// <summary>
    /// カードを入れる区切り (入れられなければ-1)。挿入位置が決まっていればその位置に接する区切り、
    /// なければキャラクターの区切りか空きの区切り。区切りは8枚まで、別のキャラクターのカードとは混ぜない
    /// </summary>
    private int TargetSegment(Unlight.Models.Card card)
    {
        int chara = card.CharactorID;
        List<int> candidates = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            // With a position, a segment qualifies when the position lies between its start and
            // the next segment's start, both inclusive. A position on a boundary therefore matches
            // both neighbours, and the earlier one is tried first. Example: with segment 1
            // starting at 8, position 8 lists segment 0 and then segment 1.
            bool at = insertIndex >= 0 && param.GetSegmentIdx(i) <= insertIndex && insertIndex <= param.GetSegmentIdx(i + 1);
            if (at || (insertIndex < 0 && chara != 0 && param.GetSegmentCharID(i) == chara)) candidates.Add(i);
        }
        // Without a position, segments already holding the card's character come first, then every
        // other segment in order 0, 1, 2. With a position there is no fallback, so a full or
        // mismatched segment at that spot yields -1.
        for (int i = 0; insertIndex < 0 && i < 3; i++)
        {
            if (!candidates.Contains(i)) candidates.Add(i);
        }
        foreach (int i in candidates)
        {
            int segChara = param.GetSegmentCharID(i);
            if (param.SegmentDeckSet[i].Count >= SegmentMax) continue;
            if (chara != 0 && segChara != 0 && segChara != chara) continue;
            // An empty segment is refused when the character already has cards in the deck, which
            // keeps each character in one segment. Example: character 5 fills segment 1 with 8
            // cards, segment 0 holds another character and segment 2 is empty. The candidates 1,
            // 0, 2 are all skipped and the result is -1. Character 0 passes every character check.
            if (chara != 0 && segChara == 0 && param.IsContainsCharaID(chara)) continue;
            return i;
        }
        return -1;
    }

    public bool IsInsertOK(int cardId)
    {
        // The 24-card cap is checked only here; Insert does not check it.
        return param.DeckCardCount < SegmentMax * 3 && TargetSegment(Unlight.Models.Card.ID(cardId)) >= 0;
    }

    /// <summary>
    /// カードを入れる。既にデッキにあるカードなら、いったん外してから挿入位置へ動かす (挿入位置は外した後の並びで数える)
    /// </summary>
    public void Insert(CardInventory ci)
    {
        // A card already in the deck is taken out first, so TargetSegment counts the free room
        // without it. If no segment accepts the card, it goes back at its old index and the deck
        // is unchanged.
        int from = -1, fromAt = -1;
        for (int i = 0; i < 3 && from < 0; i++)
        {
            fromAt = param.SegmentDeckSet[i].IndexOf(ci);
            if (fromAt >= 0) from = i;
        }
        if (from >= 0)
        {
            param.SegmentDeckSet[from].RemoveAt(fromAt);
        }
        int segment = TargetSegment(ci.Card);
        if (segment < 0)
        {
            if (from >= 0) param.SegmentDeckSet[from].Insert(fromAt, ci);
        }
        else
        {
            var target = param.SegmentDeckSet[segment];
            // The segment's start is subtracted from insertIndex to get the index inside the
            // segment, which is then clamped to the segment's length. Example: for a segment
            // starting at 8 with 5 cards, insertIndex 10 gives 2, while 20 is clamped to 5.
            int position = insertIndex >= 0 ? insertIndex - param.GetSegmentIdx(segment) : target.Count;
            target.Insert(Mathf.Clamp(position, 0, target.Count), ci);
            Sound.PlaySe(Sound.SE.CardDealShort1);
        }
        // The position is used only once. Later inserts append until SetInsertIndex is called
        // again.
        insertIndex = -1;
        UpdateTiles();
    }

    public void Remove(CardInventory ci)
    {
        foreach (var seg in param.SegmentDeckSet)
        {
            // List.Remove drops the first matching entry in each segment. A card that is not in
            // the deck only triggers a redraw.
            seg.Remove(ci);
        }
        UpdateTiles();
    }

    public void OnIndicator()
    {
        indicator.SetActive(true);
    }

    public void OffIndicator()
    {
        indicator.SetActive(false);
        // Clearing the position here means an insert made after the indicator is hidden appends
        // instead of using a stale position.
        insertIndex = -1;
    }

    /// <summary>
    /// 挿入位置の目印をタイルの位置へ
    /// </summary>
    public void SetIndicator(int index)
    {
        var content = Content.transform;
        if (content.childCount == 0) return;
        // An index past the last tile places the indicator on the last tile.
        var tile = content.GetChild(Mathf.Min(index, content.childCount - 1));
        indicator.transform.position = tile.position;
    }

    public void SetInsertIndex(int index)
    {
        insertIndex = index;
    }

    public void SetEnabledSegmentButtons(bool enabled)
    {
        foreach (var b in segmentButtons)
        {
            b.interactable = enabled;
        }
    }

    /// <summary>
    /// デッキのカード1枚ごとにタイルを並べ直す
    /// </summary>
    private void UpdateTiles()
    {
        var content = Content.transform;
        // The children are copied to a list first because detaching them changes the child list
        // during the loop. SetParent(null) detaches each one at once, since Destroy waits until
        // the end of the frame, so childCount and GetChild see only the new tiles.
        foreach (Transform child in content.Cast<Transform>().ToList())
        {
            Destroy(child.gameObject);
            child.SetParent(null);
        }
        var prefab = Resources.Load<CardTile>("Prefabs/CardTile");
        // Tiles are created for segment 0, then 1, then 2, in each segment's own order. A tile's
        // child index is therefore its position in the segments laid end to end, the numbering
        // that SetIndicator looks up.
        foreach (var seg in param.SegmentDeckSet)
        {
            foreach (var ci in seg)
            {
                var tile = Instantiate(prefab, content, false);
                tile.SetCard(ci);
                tile.SetBasePosition();
            }
        }
    }
}
