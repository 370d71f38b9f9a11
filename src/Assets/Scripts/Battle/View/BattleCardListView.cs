using UnityEngine;

/// <summary>
/// 対戦中のカード一覧の窓 (最初は閉じている)
/// </summary>
public class BattleCardListView : MonoBehaviour
{
    public void Init()
    {
        gameObject.SetActive(false);
    }
}
