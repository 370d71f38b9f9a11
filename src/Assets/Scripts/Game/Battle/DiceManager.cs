/*
 * Runs the battle's on-table dice: rolls base and additional dice, re-rolls single dice and slides
 * dice away, taking Dice objects from a pool and returning them to it. Each public action builds
 * one DOTween sequence and hands it to BattleController.AddTween. That sequence shows the dice
 * area by moving this object to its start position and fading out the count panel, adds the dice
 * tweens, then hides the area and refreshes the counts. diceList holds the base dice and
 * additionalDiceList the extra ones; together they define the combined index used by ChangeDice.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Linq = System.Linq;

public class DiceManager : MonoBehaviour
{
	//Dice ダイス
	[SerializeField]
	private DiceCountInfo diceCountInfo;
	[SerializeField]
	public Transform DiceRollStartPos;
	[SerializeField]
	public Transform DiceRollDropPos;
	[SerializeField]
	public Transform BaseDiceCenterPos;
	[SerializeField]
	public Transform AdditionalDiceLeftPos;

	/// <summary>
	/// ダイスログを表示するため
	/// </summary>
	[System.Serializable]
	public class DiceView
	{
		public string[] dice_names;
		public int[] indexs;
		public int[] colors;
	}
	public float DiceStartPositionXBase = 1.48f;
	public float DiceStartPositionXSpace = 0.73f;
	public float DiceStartPositionY = 5f;
	public float DiceStartPositionZ = -8f;
	private List<Vector3> dicePositionList = new List<Vector3>();
	private List<Dice> diceList = new List<Dice>();
	private List<Dice> additionalDiceList = new List<Dice>();
	/// <summary>
	/// Inactive dice ready for reuse: GetFreeDice takes from the front, and RestitutionDice adds to
	/// the end.
	/// </summary>
	private List<Dice> poolDices = new List<Dice>();
	public DiceView dv = new DiceView();

	private Dice dicePrefab;
	private Vector3 defaultPosition;
	/// <summary>
	/// Delete tweens subtract this value, so dice slide 25 units toward +X.
	/// </summary>
	private float diceDeleteMove = -25f;

	/// <summary>
	/// ダイスゲッターを返す
	/// </summary>
	private Dice DicePrefab
	{
		get { return dicePrefab ?? (dicePrefab = Resources.Load<Dice>("Prefabs/Dice")); }
	}

	void Update()
	{
	}

	/// <summary>
	/// 初期処理
	/// </summary>
	public void Start()
	{
		// Every show and hide move is relative to this captured position.
		defaultPosition = transform.position;
		StartCoroutine(WaitGameGo());
	}
    System.Collections.IEnumerator WaitGameGo()
	{
		// Checks once a second until the game is running.
		while (!Unlight.Models.Game.Instance.Going)
		{
			yield return new WaitForSeconds(1.0f);
		}
		SetUp();
	}

	/// <summary>
	/// ダイスの初期生成処理
	/// </summary>
	private void SetUp()
	{
	}

	public void RollBaseDice(int[] num)
	{
	}

	public void DeleteBaseDice(int[] num)
	{
	}

	/// <summary>
	/// ロール前のベースダイスの座標を生成
	/// </summary>
	/// <param name="num"></param>
	/// <param name="max"></param>
	/// <returns></returns>
	private Vector3 GetRollStartPos(int num, int max)
	{
		return AddRandamVector(DiceRollStartPos.transform.localPosition, num, max);
	}

	/// <summary>
	/// ロール後のベースダイスの座標を生成
	/// </summary>
	/// <param name="num"></param>
	/// <param name="max"></param>
	/// <returns></returns>
	private Vector3 GetRollDropPos(int num, int max)
	{
		return AddRandamVector(DiceRollDropPos.transform.localPosition, num, max);
	}


	/// <summary>
	/// 基準座標の周りにランダムにずらした座標を生成
	/// </summary>
	/// <param name="v"></param>
	/// <param name="num"></param>
	/// <param name="max"></param>
	/// <returns></returns>
	private Vector3 AddRandamVector(Vector3 v, int num, int max)
	{
		// Spreads max dice evenly around a circle, each jittered by up to a quarter of its share,
		// at 1 to 1.5 units out (0 for a single die). Example: num 1 with max 4 gives 90° ±22.5°,
		// which lands roughly +X from v.
		float angle = 360f * num / max;
		float diff = 90f / max;
		angle = angle + Random.Range(-diff, diff);
		float distance = max == 1 ? 0 : Random.Range(1, 1.5f);

		Vector3 adjust = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distance;
		adjust.y = 0;
		return v + adjust;
	}

	public void RollAdditionalDice(int[] colorsArray)
	{
		Sequence sequence = DOTween.Sequence();
		// The sound and the rolls are inserted at 0.1 s, so they overlap the show tween instead of
		// waiting for it.
		sequence.InsertCallback(0.1f, () => Sound.PlaySe(Sound.SE.Dice));
		sequence.Append(GetShowDiceTween());
		List<Dice> dl = new List<Dice>();
		for (int i = 0; i < colorsArray.Length; i++)
		{
			dl.Add(GetFreeDice());
			// Numbered after all base dice and earlier additional dice, which matches ChangeDice's
			// combined index.
			dl[i].Index = diceList.Count + additionalDiceList.Count + i;
		}

		for (int i = 0; i < dl.Count; i++)
		{
			dl[i].name = "add_dice";
			Vector3 start = GetRollStartPos(i, dl.Count);
			Vector3 drop = GetRollDropPos(i, dl.Count);
			Vector3 end = AdditionalDiceLeftPos.transform.localPosition;
			// Lines new dice up to the right of existing ones, one WidthSpace per die.
			end += Vector3.right * dl[i].WidthSpace * (additionalDiceList.Count + i);
			sequence.Insert(0.1f, dl[i].GetRollSequence(colorsArray[i], start, drop, end));
		}
		additionalDiceList.AddRange(dl);
		sequence.Append(GetHideDiceTween());
		BattleController.Instance.AddTween(sequence);
	}

	/// <summary>
	/// ダイスの削除
	/// </summary>
	/// <param name="dice"></param>
	/// <returns></returns>
	public Tween GetDeleteDiceTween(Dice dice)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Join(dice.transform.DOLocalMoveX(dice.transform.localPosition.x - diceDeleteMove, 0.2f)
			.OnComplete(() => RestitutionDice(dice)));
		return sequence;
	}

	public void DeleteAdditionalDice(int[] index)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(GetShowDiceTween());
		sequence.AppendInterval(0.5f);
		List<Dice> dl = new List<Dice>();
		for (int i = 0; i < index.Length; i++)
		{
			// Indices beyond the list are skipped. All dice are gathered before any removal, so
			// later indices still point at the original entries.
			if (additionalDiceList.Count > index[i])
			{
				dl.Add(additionalDiceList[index[i]]);
			}
		}
		for (int i = 0; i < dl.Count; i++)
		{
			additionalDiceList.Remove(dl[i]);
			sequence.Join(GetDeleteDiceTween(dl[i]));
		}
		sequence.Append(GetHideDiceTween());
		BattleController.Instance.AddTween(sequence);
	}

    /// <summary>
    /// ベースダイスの挙動
    /// 消えて、作る挙動を統合
    /// </summary>
    /// <param name="colorsArray"></param>
	public void DiceRoll(int[] colorsArray)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(GetShowDiceTween());
		for (int i = 0; i < diceList.Count; i++)
		{
			sequence.Join(GetDeleteDiceTween(diceList[i]));
		}
		sequence.AppendInterval(0.5f);
		diceList.Clear();
		// With no colors, the old dice are still removed and the area is hidden without a roll.
		if (colorsArray.Length <= 0)
		{
			sequence.Append(GetHideDiceTween());
			BattleController.Instance.AddTween(sequence);
			return;
		}
		List<DiceInfo> dil = genDicesInfo(colorsArray);
		// Sorts a copy, so dil keeps roll order while dilSeted gives each die's slot by color.
		List<DiceInfo> dilSeted = getSortedDices(new List<DiceInfo>(dil));

		List<Dice> dl = new List<Dice>();
		for (int i = 0; i < colorsArray.Length; i++)
		{
			dl.Add(GetFreeDice());
			dl[i].Index = diceList.Count + i;
		}

		//ダイス数によらずセンター基準で並べるためのX位置求める
		List<float> xlist = AlignCenter.GetXSet(dl[0].WidthSpace, dl.Count);

		sequence.AppendCallback(() => Sound.PlaySe(Sound.SE.Dice));
		for (int i = 0; i < dl.Count; i++)
		{
			dl[i].name = "bace_dice";
			Vector3 start = GetRollStartPos(i, dl.Count);
			Vector3 drop = GetRollDropPos(i, dl.Count);
			Vector3 end = BaseDiceCenterPos.transform.localPosition;
			// Each die lands at the slot of its own DiceInfo in the sorted list. Example: colors
			// {3,1,2} sort to 1,2,3, so die 0 takes xlist[2] and die 1 takes xlist[0]. IndexOf
			// matches by reference, so equal colors still get distinct slots.
			end += Vector3.right * xlist[dilSeted.IndexOf(dil[i])];
			sequence.Join(dl[i].GetRollSequence(colorsArray[i], start, drop, end));
		}
		diceList.AddRange(dl);
		sequence.AppendInterval(0.3f);
		sequence.Append(GetHideDiceTween());
		BattleController.Instance.AddTween(sequence);
	}

    /// <summary>
    /// 再度投げダイスされた場合の対象
    /// </summary>
    /// <param name="index"></param>
    /// <param name="color"></param>
	public void ChangeDice(int index, int color)
	{
		int t = index;
		int total = diceList.Count + additionalDiceList.Count;
		Dice dice = null;
		// index counts base dice first, then additional ones: with 3 base dice, index 4 means
		// additionalDiceList[1]. Out-of-range indices do nothing.
		if (index < diceList.Count)
		{
			dice = diceList[index];
		}
		else if (index - diceList.Count < additionalDiceList.Count)
		{
			dice = additionalDiceList[index - diceList.Count];
		}
		if (dice != null)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.Append(GetShowDiceTween());
			sequence.Append(dice.GetRerollColorSequence(color,
				GetRollStartPos(t, total),
				GetRollDropPos(t, total)));
			sequence.Append(GetHideDiceTween());
			BattleController.Instance.AddTween(sequence);
		}
	}

	/// <summary>
	/// ダイスアニメーションを用意 下を隠す
	/// </summary>
	/// <returns></returns>
	public Tween GetHideDiceTween()
	{
		Sequence sequence = DOTween.Sequence();
		// Counts are refreshed before the area moves up 5 units and the panel fades in.
		sequence.AppendCallback(diceCountInfo.UpdateDiceCount);
		sequence.AppendInterval(0.5f);
		sequence.Append(GetAllDiceMoveTween(Vector3.up * 5f));
		sequence.Join(diceCountInfo.GetShowTween());
		return sequence;
	}

	/// <summary>
	/// ダイスアニメーションを用意 上を隠す
	/// </summary>
	/// <returns></returns>
	public Tween GetShowDiceTween()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(GetAllDiceMoveTween(Vector3.zero));
		sequence.Join(diceCountInfo.GetHideTween());
		// Counts are cleared only after the move and fade finish.
		sequence.AppendCallback(diceCountInfo.ClearDiceCount);
		return sequence;
	}

	/// <summary>
	/// ダイスのアニメーションを作成
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public Tween GetAllDiceMoveTween(Vector3 pos)
	{
		float moveTime = 0.5f;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOMove(defaultPosition + pos, moveTime));
		return sequence;
	}

	/// <summary>
	/// ダイス情報を生成
	/// </summary>
	/// <param name="colorsArray"></param>
	/// <returns></returns>
	private List<DiceInfo> genDicesInfo(int[] colorsArray)
	{
		List<DiceInfo> list = new List<DiceInfo>();
		foreach (var ci in Linq.Enumerable.Select(colorsArray, (c, i) => new { c, i }))
		{
			list.Add(new DiceInfo(ci.c, ci.i));
		}
		return list;
	}

	/// <summary>
	/// ダイスを色順にソート
	/// </summary>
	/// <param name="dil"></param>
	/// <returns></returns>
	private List<DiceInfo> getSortedDices(List<DiceInfo> dil)
	{
		// Sorts ascending by color; List.Sort does not keep the order of equal colors.
		dil.Sort(delegate (DiceInfo a, DiceInfo b) { return a.Color - b.Color; });
		return dil;
	}

	/// <summary>
	/// 利用可能なダイスを呼び出す
	/// </summary>
	/// <returns></returns>
	public Dice GetFreeDice()
	{
		// The pool grows by one instance whenever it is empty.
		if (poolDices.Count == 0)
		{
			poolDices.Add(createDice());
		}
		Dice dice = poolDices[0];
		poolDices.RemoveAt(0);
		dice.gameObject.SetActive(true);

		return dice;
	}

	/// <summary>
	/// ダイスを元の位置に戻す
	/// </summary>
	/// <param name="dice"></param>
	public void RestitutionDice(Dice dice)
	{
		dice.transform.SetParent(transform);
		// Clearing Tachable also unregisters the die from gesture input before it is pooled.
		dice.Tachable = false;
		dice.gameObject.SetActive(false);
		dice.transform.position = Vector3.zero;
		dice.transform.rotation = Quaternion.identity;
		poolDices.Add(dice);
	}

	/// <summary>
	/// 新規ダイスを作る処理
	/// </summary>
	/// <returns></returns>
	private Dice createDice()
	{
		Dice d = Instantiate(DicePrefab);
		d.transform.SetParent(transform);
		
		return d;
	}
	
	private void createDice(int diceCount)
	{
		List<float> xSet = AlignCenter.GetXSet(DiceStartPositionXSpace, diceCount);
		Dice dp = Resources.Load<Dice>("Prefabs/Dice");
		// Instantiates only the dice that are missing; dice beyond diceCount are deactivated
		// rather than destroyed.
		int diff = diceList.Count - diceCount;
		if (diff < 0)
		{
			for (int i = 0; i < -diff; i++)
			{
				diceList.Add(Instantiate(dp));
				diceList[diceList.Count - 1].transform.parent = transform;
			}
		}
		for (int i = 0; i < diceList.Count; i++)
		{
			if (i < diceCount)
			{
				diceList[i].gameObject.SetActive(true);
				diceList[i].transform.position = new Vector3(xSet[i], DiceStartPositionY, DiceStartPositionZ);
			}
			else
			{
				diceList[i].gameObject.SetActive(false);
			}
		}
	}

	
}
/// <summary>
/// Pairs a color with the die's position in roll order; DiceManager locates instances by reference.
/// </summary>
public class DiceInfo
{
	public int Color;
	public int Index;

	public DiceInfo(int c, int i)
	{
		Color = c;
		Index = i;
	}
}
