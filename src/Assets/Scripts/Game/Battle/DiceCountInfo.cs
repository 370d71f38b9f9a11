/*
 * Shows how many dice of each color are on the table, using one DiceCount entry per color, and
 * fades the panel through its CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

[System.Serializable]
public class DiceCount
{
	[SerializeField]private GameObject dice;

	/// <summary>
	/// ダイス残数を表示しているテキスト
	/// </summary>
	[SerializeField]public TextMeshProUGUI Text;

	/// <summary>
	/// ダイスの表示
	/// </summary>
	[SerializeField]
	[Tooltip("ダイスイメージ")]
	public Image Dice;

	public void UpdateCount(int num)
	{
		//ダイスのカウントを上ダイス残りカウントに、数字が張り付けられているTextにカウントを反映
		Text.text = num.ToString();
		// The dice icon is hidden at zero and shown for any other count.
		dice.SetActive(num != 0);//ダイスが0でない場合は、表示させる立ち上げ。増えるダイスの表示。
	}
}

public class DiceCountInfo : MonoBehaviour
{
	[SerializeField]private DiceCount[] diceContInfos;
	
	[SerializeField]
	private CanvasGroup canvasGroup;

	void Start()
	{
		for (int i = 0; i < diceContInfos.Length; i++)
		{
			diceContInfos[i].UpdateCount(0);//カウントを0で初期化
			// Entry i shows color i+1, so ColorSet index 0 is skipped; this matches
			// CountColor(color + 1) below.
			diceContInfos[i].Text.color = ULConstant.Instance.ColorSet[i + 1];//ダイスの色の指定
			diceContInfos[i].Dice.color = ULConstant.Instance.ColorSet[i + 1];//ダイスの色を反映
		}
	}

	/// <summary>
	/// キャンパスの透過　 0->1に設定
	/// </summary>
	/// <returns></returns>
	public Tween GetShowTween()
	{
		return canvasGroup.DOFade(1, 0.3f);
	}

	/// <summary>
	/// キャンパスの透過　1->0に設定
	/// </summary>
	/// <returns></returns>
	public Tween GetHideTween()
	{
		return canvasGroup.DOFade(0, 0.3f);
	}

	/// <summary>
	/// ダイスのカウントをクリア
	/// </summary>
	public void ClearDiceCount()
	{
		for (int i = 0; i < diceContInfos.Length; i++)
		{
			diceContInfos[i].UpdateCount(0);
		}
	}

	/// <summary>
	/// ダイスの値を更新
	/// </summary>
	public void UpdateDiceCount()
	{
		for (int color = 0; color < diceContInfos.Length; color++)
		{
			int c = 0;
			// Outside a running game with a table, every entry shows 0.
			if (Unlight.Models.Game.Instance != null && Unlight.Models.Game.Instance.Going
				&& Unlight.Models.Game.Instance.Table != null)//ゲームの状況を判定
			{
				c = Unlight.Models.Game.Instance.Table.CountColor(color + 1);
			}
			diceContInfos[color].UpdateCount(c);
		}
	}
}
