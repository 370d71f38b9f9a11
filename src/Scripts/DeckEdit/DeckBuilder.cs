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

    private static DeckBuilder instance;

    [SerializeField]
    private GameObject indicator;
    [SerializeField]
    private Button[] segmentButtons;

    private BuilderParamRef param;
    private List<int> originalIds = new List<int>();
    private int[] originalSegments = new int[0];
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
    /// カードを入れる区切り (入れられなければ-1)。挿入位置が決まっていればその区切り、なければキャラクターの区切りか空きの区切り
    /// </summary>
    private int TargetSegment(Unlight.Models.Card card, CardInventory moving)
    {
        int chara = card.CharactorID;
        List<int> candidates = new List<int>();
        if (insertIndex >= 0)
        {
            candidates.Add(SegmentAt(insertIndex));
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                if (chara != 0 && param.GetSegmentCharID(i) == chara) candidates.Add(i);
            }
            for (int i = 0; i < 3; i++)
            {
                if (!candidates.Contains(i)) candidates.Add(i);
            }
        }
        foreach (int i in candidates)
        {
            var seg = param.SegmentDeckSet[i].Where(ci => ci != moving).ToList();
            int segChara = seg.Select(ci => ci.Card.CharactorID).FirstOrDefault(id => id != 0);
            if (seg.Count >= SegmentMax) continue;
            if (chara != 0 && segChara != 0 && segChara != chara) continue;
            return i;
        }
        return -1;
    }

    private int SegmentAt(int position)
    {
        if (position <= param.SegmentDeckSet[0].Count) return 0;
        if (position <= param.SegmentDeckSet[0].Count + param.SegmentDeckSet[1].Count) return 1;
        return 2;
    }

    public bool IsInsertOK(int cardId)
    {
        return param.DeckCardCount < SegmentMax * 3 && TargetSegment(Unlight.Models.Card.ID(cardId), null) >= 0;
    }

    /// <summary>
    /// カードを入れる (既にデッキにあるカードなら挿入位置へ動かす)
    /// </summary>
    public void Insert(CardInventory ci)
    {
        int segment = TargetSegment(ci.Card, ci);
        if (segment < 0)
        {
            UpdateTiles();
            return;
        }
        int position = -1;
        if (insertIndex >= 0)
        {
            int start = segment == 0 ? 0 : param.GetSegmentIdx(segment);
            position = insertIndex - start;
        }
        foreach (var seg in param.SegmentDeckSet)
        {
            int at = seg.IndexOf(ci);
            if (at >= 0)
            {
                if (seg == param.SegmentDeckSet[segment] && position > at) position--;
                seg.RemoveAt(at);
            }
        }
        var target = param.SegmentDeckSet[segment];
        if (position < 0 || position > target.Count) position = target.Count;
        target.Insert(position, ci);
        insertIndex = -1;
        Sound.PlaySe(Sound.SE.CardDealShort1);
        UpdateTiles();
    }

    public void Remove(CardInventory ci)
    {
        foreach (var seg in param.SegmentDeckSet)
        {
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
        insertIndex = -1;
    }

    /// <summary>
    /// 挿入位置の目印をタイルの位置へ
    /// </summary>
    public void SetIndicator(int index)
    {
        var content = Content.transform;
        if (content.childCount == 0) return;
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
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
            child.SetParent(null);
        }
        var prefab = Resources.Load<CardTile>("Prefabs/CardTile");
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
