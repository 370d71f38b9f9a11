using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デッキ名の編集。編集を終えたら名前の変更をデッキ編集に伝える
/// </summary>
public class DeckNameEditor : MonoBehaviour
{
    [SerializeField]
    private InputField nameField;

    /// <summary>
    /// 確定している名前 (サーバに断られたらこれに戻す)
    /// </summary>
    private string confirmedName = string.Empty;

    public void SetDeckName(string name)
    {
        confirmedName = name;
        nameField.text = name;
    }

    public string GetDeckName()
    {
        return nameField.text;
    }

    public void RevertName()
    {
        nameField.text = confirmedName;
    }

    /// <summary>
    /// 入力を終えた (入力欄の編集終了イベントから)
    /// </summary>
    public void EndEdit(string name)
    {
        if (name == confirmedName)
        {
            return;
        }
        if (name.Length == 0)
        {
            RevertName();
            return;
        }
        string before = confirmedName;
        confirmedName = name;
        DeckEditController.Instance.UpdateDeckName(name);
        Debugger.Log("DeckName", before, "->", name);
    }
}
