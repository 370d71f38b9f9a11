/*
 * Keeps the name shown in the field and the last two names sent, so that one refused change can be
 * undone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デッキ名の編集。編集を終えたら名前の変更をデッキ編集に伝える (サーバに断られたら前の名前に戻す)
/// </summary>
public class DeckNameEditor : MonoBehaviour
{
    [SerializeField]
    private InputField nameField;

    /// <summary>
    /// 最後に送った名前と、その前の名前 (断られたらこちらに戻す)
    /// </summary>
    private string sentName = string.Empty;
    private string previousName = string.Empty;

    public void SetDeckName(string name)
    {
        sentName = previousName = name;
        nameField.text = name;
    }

    public string GetDeckName()
    {
        return nameField.text;
    }

    public void RevertName()
    {
        // Goes back only one step: after A and then B are sent, this shows A, and a second call
        // stays at A.
        sentName = previousName;
        nameField.text = previousName;
    }

    /// <summary>
    /// 入力を終えた (入力欄の編集終了イベントから)。空の名前は元に戻す
    /// </summary>
    public void EndEdit(string name)
    {
        // An emptied field gets the last sent name back without notifying anyone, and an unchanged
        // name is not sent again.
        if (name.Length == 0)
        {
            nameField.text = sentName;
            return;
        }
        if (name == sentName)
        {
            return;
        }
        previousName = sentName;
        sentName = name;
        DeckEditController.Instance.UpdateDeckName(name);
    }
}
