/*
 * Forwards opening a card with the IDs piled under it, and forced closing, to a FeaturedCardView
 * set in the inspector.
 */
using UnityEngine;

/// <summary>
/// 山 (積まれたカード) の中身を見る窓。長押ししたカードと、その下に積まれたカードを表示する
/// </summary>
public class PiledCardWatcher : MonoBehaviour
{
    [SerializeField]
    private FeaturedCardView view;

    public void Open(Card fCard, int[] dropedCardIDs)
    {
        view.Open(fCard, dropedCardIDs);
    }

    public void ForceClose()
    {
        view.Close();
    }
}
