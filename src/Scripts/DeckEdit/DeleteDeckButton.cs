/*
 * Plays the button sound and opens a yes/no alert whose first callback calls
 * DeckEditController.Instance.DeleteDeck; the second callback is null.
 */
using UnityEngine;

/// <summary>
/// デッキ削除ボタン。確認してから削除する
/// </summary>
public class DeleteDeckButton : MonoBehaviour
{
    public void OnClick()
    {
        Sound.PlaySe(Sound.SE.Button1);
        Alerter.Instance.Show(ConstPhrase.DeleteDeckAskMessage, Alerter.Buttons.YesNo,
            () => DeckEditController.Instance.DeleteDeck(), null);
    }
}
