using UnityEngine;

/// <summary>
/// カード一覧の1枚 (本体の表示と拡大用の親)
/// </summary>
public class WatchCard : MonoBehaviour
{
    /// <summary>
    /// 表示の本体
    /// </summary>
    public GameObject Body;

    /// <summary>
    /// 拡大縮小と前後移動をする親
    /// </summary>
    public Transform Scaler;

    [SerializeField]
    private Card card;

    private CardListWatcher parent;

    /// <summary>
    /// 一覧の親 (タップで拡大を頼む先。nullなら頼まない)
    /// </summary>
    public void SetParent(CardListWatcher watcher)
    {
        parent = watcher;
    }

    public void SetCard(int cardId)
    {
        card.SetCard(cardId);
    }
}
