/*
 * Shows the chaosium amounts for the five colours through write-only properties. OK or Cancel is
 * reported to DeckEditController.Instance with this panel as the sender.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 余剰カードの一括分解の確認パネル (得られるカオシウムを表示し、OKかキャンセルを選ぶ)
/// </summary>
public class SurplusDecompositionPanel : MonoBehaviour
{
    [SerializeField]
    private Text whiteText;
    [SerializeField]
    private Text greenText;
    [SerializeField]
    private Text blueText;
    [SerializeField]
    private Text redText;
    [SerializeField]
    private Text yellowText;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// Setting writes the number into its Text; there is no getter, so the panel itself keeps no
    /// value.
    /// </summary>
    public int ChaosiumWhite { set { whiteText.text = value.ToString(); } }
    public int ChaosiumGreen { set { greenText.text = value.ToString(); } }
    public int ChaosiumBlue { set { blueText.text = value.ToString(); } }
    public int ChaosiumRed { set { redText.text = value.ToString(); } }
    public int ChaosiumYellow { set { yellowText.text = value.ToString(); } }

    public void SetButtonInteractable(bool interactable)
    {
        okButton.interactable = interactable;
        cancelButton.interactable = interactable;
    }

    public void OnOK()
    {
        // Both buttons are disabled first, so further clicks cannot report again; they stay off
        // until SetButtonInteractable(true) is called from outside.
        SetButtonInteractable(false);
        DeckEditController.Instance.SurplusDecompositionStart(this, EventArgs.Empty);
    }

    public void OnCancel()
    {
        SetButtonInteractable(false);
        DeckEditController.Instance.SurplusDecompositionCancel(this, EventArgs.Empty);
    }
}
