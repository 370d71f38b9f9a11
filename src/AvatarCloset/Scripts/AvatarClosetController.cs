/*
 * Runs the avatar closet screen, where the player tries parts from their inventory on a working
 * copy of their avatar and then saves or discards it. On enable, owned inventory entries are
 * sorted into per-category lists, the player's equipped parts are copied into a ClosetAvatarParts
 * instance, and the first clothing category is shown. Touch handlers change the tab, category and
 * page, which redraw a grid of nine cells with worn marks. Taps equip or remove parts on the
 * working copy and redraw the avatar. Leaving compares the copy with the player's avatar and asks
 * whether to save before switching to the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Unlight;
using Unlight.Models;

//----------------------------------------------------
//アバター着せ替え所のコントローラ
//----------------------------------------------------
public class AvatarClosetController : BaseController
{
	#region types
	/// <summary>
	/// The declaration order matters: the integer values index avatarClosetContents and the keys
	/// built in GetAvatarPartinvs (values 0 to 12). Non (13) only marks "nothing selected yet".
	/// </summary>
	public enum PartsKind
	{
		Clothes,
		Tops,
		Bottoms,
		Onepiece,
		Outerwear,
		Shoes,
		Accessories,
		Others,

		Parts,
		Hair,
		Eyes,
		Mouth,
		Skin,

		Non
	}
	#endregion

	#region inspector params
	[SerializeField] private RectTransform clothesContents;
	[SerializeField] private RectTransform partsContents;
	[SerializeField] private Text closetInfo;
	[SerializeField] private GameObject leftArrow;
	[SerializeField] private GameObject rightArrow;
	[SerializeField] private OptionManager optionManager;
	[SerializeField] private AvatarImage	avatarImage;
	[SerializeField] private AvatarClosetParts[] avatarClosetParts;
	[SerializeField] private AvatarClosetContents[] avatarClosetContents;
	#endregion

	#region private params
	/// <summary>
	/// mainKind is the open tab (Clothes or Parts) and subKind is the category whose list is shown.
	/// Both start as Non, so the first ChangeContentsSelect always plays the tab animation.
	/// </summary>
	private PartsKind mainKind = PartsKind.Non;
	private PartsKind subKind = PartsKind.Non;
	/// <summary>
	/// Working copy edited by taps. IsChanged compares it with the player's avatar, and
	/// ChangeAvatarPart sends it on save.
	/// </summary>
	private ClosetAvatarParts closetAvatarParts = new ClosetAvatarParts();
	//保持しているアバターパーツ（選択されている種類に依存）
	private List<AvatarPart> holdParts = new List<AvatarPart>();
	//保持しているアバターパーツinv.
	private Dictionary<PartsKind, List<AvatarPartInventory>> HoldAvatarPartnvs = new Dictionary<PartsKind, List<AvatarPartInventory>>();
	/// <summary>
	/// Zero-based page within HoldAvatarPartnvs[subKind], nine cells per page.
	/// </summary>
	private int nowPage;
	#endregion

	#region inspector params
	/// <summary>
	/// Input blocker, shown while waiting for the player data and again once leaving starts.
	/// </summary>
	[SerializeField] private GameObject dontTouch;
	#endregion

	#region private params
	private static AvatarClosetController instance;
	#endregion

	/// <summary>
	/// アバター着せ替え所のシングルトン
	/// </summary>
	public static AvatarClosetController Instance { get { return instance; } }

	#region oveerride Start
	//初期化
	IEnumerator Start()
	{
		// Input stays blocked until the player reaches AvatarReady. Instance is only assigned
		// after that wait.
		dontTouch.SetActive(true);
		//プレイヤー情報ができるまで
		while (Player.Instance.GetState() != PlayerState.AvatarReady)
			yield return 0;
		dontTouch.SetActive(false);

		Sound.SwitchBgm(Sound.BGM.Lobby);

		instance = this;
	}

	//オブジェクト有効化
	public void OnEnable()
	{
		//保持アバターパーツinv
		HoldAvatarPartnvs = new Dictionary<PartsKind, List<AvatarPartInventory>>();
		// Inventory lists are rebuilt on each enable, so parts gained since the last visit show
		// up.
		GetAvatarPartinvs();
		//自分のメイン画面アバターパーツ
		closetAvatarParts = new ClosetAvatarParts();
		//着せ替えパーツをセット
		closetAvatarParts.SetAvatarParts(Player.Instance.Avatar);
		UpdateAvatarImage();

		//選ばれているパーツをセット
		ChangeContentsSelect(PartsKind.Clothes, PartsKind.Tops);
	}
	#endregion

	/// <summary>
	/// 着せ替え出来るパーツのInvID取得
	/// </summary>
	public void GetAvatarPartinvs()
	{
		// Clearing first lets repeated calls start empty. The Clothes and Parts lists are created
		// but stay empty, since no part type maps to them.
		HoldAvatarPartnvs.Clear();
		//リストをPartsKind分生成
		for (int i = 0; i < 13; ++i)
			HoldAvatarPartnvs.Add((PartsKind)i, new List<AvatarPartInventory>());

		//保有パーツをファイ種類に分解
		for (int i = 0; i < Unlight.Models.AvatarPartInventory.GetAvatarPartInventoryCount(); ++i)
		{
			//対象パーツ
			AvatarPartInventory partsInv = Unlight.Models.AvatarPartInventory.GetAllItemInvs()[i];
			//タイプ別にしまう先を変更
			PartsKind pKind = PartsKind.Non;
			// Types 10 to 16 are clothing categories and 0 to 3 are body parts. Elsewhere, Type >=
			// 10 is the test for whether a part is removable clothing.
			switch (partsInv.AvatarPart.Type)
			{
				case 10:
					pKind = PartsKind.Tops;
					break;
				case 11:
					pKind = PartsKind.Bottoms;
					break;
				case 12:
					pKind = PartsKind.Onepiece;
					break;
				case 13:
					pKind = PartsKind.Outerwear;
					break;
				case 14:
					pKind = PartsKind.Shoes;
					break;
				case 15:
					pKind = PartsKind.Accessories;
					break;
				case 16:
					pKind = PartsKind.Others;
					break;

				//パーツ
				case 0:
					pKind = PartsKind.Hair;
					break;
				case 1:
					pKind = PartsKind.Eyes;
					break;
				case 2:
					pKind = PartsKind.Mouth;
					break;
				case 3:
					pKind = PartsKind.Skin;
					break;
			}
			HoldAvatarPartnvs[pKind].Add(partsInv);
		}
	}

	/// <summary>
	/// 着せ替え種類タッチ
	/// </summary>
	/// <param name="kind"></param>
	public void OnTouchContents(PartsKind kind)
	{
		// Tapping an already selected tab or category does nothing and plays no sound. A new tab
		// opens at its first category (Tops or Hair), and a new category stays under the current
		// mainKind.
		switch (kind)
		{
			case PartsKind.Clothes:
				if (mainKind != kind)
				{
					Sound.PlaySe(Sound.SE.Button1);
					ChangeContentsSelect(kind, PartsKind.Tops);
				}
				break;
			case PartsKind.Parts:
				if (mainKind != kind)
				{
					Sound.PlaySe(Sound.SE.Button1);
					ChangeContentsSelect(kind, PartsKind.Hair);
				}
				break;

				//サブ
			case PartsKind.Tops:
			case PartsKind.Bottoms:
			case PartsKind.Onepiece:
			case PartsKind.Outerwear:
			case PartsKind.Shoes:
			case PartsKind.Accessories:
			case PartsKind.Others:

			case PartsKind.Hair:
			case PartsKind.Eyes:
			case PartsKind.Mouth:
			case PartsKind.Skin:
				if (subKind != kind)
				{
					Sound.PlaySe(Sound.SE.Button1);
					ChangeContentsSelect(mainKind, kind);
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// 着せ替えメインパーツすべてオフ
	/// </summary>
	private void AllContentsOff()
	{
		for (int i = 0; i < avatarClosetContents.Length; ++i)
			avatarClosetContents[i].SetActive(false);
	}

	/// <summary>
	/// 着せ替え種類を変更
	/// </summary>
	/// <param name="main"></param>
	/// <param name="sub"></param>
	private void ChangeContentsSelect(PartsKind main, PartsKind sub)
	{
		//メインパーツの着せ替えを有効化
		for (int i = 0; i < avatarClosetContents.Length; ++i)
			avatarClosetContents[i].SetActive(i == (int)main || i == (int)sub);

		//タブの種類変更アニメーション
		if (main != mainKind)
		{
			// Runs only when the tab changes: the chosen panel grows to full height and the other
			// shrinks to zero over 0.2 s.
			float duration = 0.2f;
			if (main == PartsKind.Clothes)
			{
				clothesContents.DOScaleY(1, duration);
				partsContents.DOScaleY(0, duration);
			}
			else
			{
				partsContents.DOScaleY(1, duration);
				clothesContents.DOScaleY(0, duration);
			}
		}

		//選択状態を記録
		mainKind = main;
		subKind = sub;
		// Any tab or category change returns to the first page.
		nowPage = 0;

		//今のページをみせる
		UpdateNowPage(true);
	}

	/// <summary>
	/// 着せ替えページ更新
	/// </summary>
	/// <param name="inAnim"></param>
	private void UpdateNowPage(bool inAnim = false)
	{
		int page = nowPage;
		//保持リスト
		int holdCount = HoldAvatarPartnvs[subKind].Count;
		// endIndex is the number of cells on this page. With 20 parts: page 1 starts at 9 and
		// shows min(9, 11) = 9 cells, page 2 starts at 18 and shows 2, and pageCount = 2 + 1 = 3.
		int startIndex = page * 9;
		int endIndex = Mathf.Min(9, holdCount - startIndex);
		int pageCount = holdCount / 9 + ((holdCount % 9 != 0) ? 1 : 0);
		//テキスト情報更新
		closetInfo.text = subKind.ToString() + "           " + (page + 1) + "/" + (pageCount);
		//着せ替えセル非表示
		for (int i = 0; i < avatarClosetParts.Length; ++i)
			avatarClosetParts[i].Hide();
		//1ページの時は矢印を非表示
		leftArrow.SetActive(nowPage != 0);
		// With 20 parts, the right arrow shows on pages 0 and 1 only. With no parts, pageCount is
		// 0 and both arrows hide.
		rightArrow.SetActive(nowPage < pageCount - 1);
		//現在のページに応じて着せ替えセルを表示
		for (int i = startIndex; i < startIndex + endIndex; ++i)
		{
			// Cell i - startIndex maps the list entry onto the nine fixed cells. Hidden cells keep
			// their old IDs but are not shown.
			var partsInv = HoldAvatarPartnvs[subKind][i];
			avatarClosetParts[i - startIndex].SetPartInvID(partsInv.InventoryID);
			avatarClosetParts[i - startIndex].Show();
			if (inAnim)
				avatarClosetParts[i - startIndex].InAnim();

			//着せ替えマーク
			avatarClosetParts[i - startIndex].SetWearMark(closetAvatarParts.IsWearPartsInv(partsInv.InventoryID));
		}
	}

	/// <summary>
	/// ページ変更ボタン
	/// </summary>
	/// <param name="dir"></param>
	public void OnPageChangeButton(int dir)
	{
		Sound.PlaySe(Sound.SE.Button1);
		// Page count is derived the same way as in UpdateNowPage.
		int holdCount = HoldAvatarPartnvs[subKind].Count;
		int pageCount = holdCount / 9 + ((holdCount % 9 != 0) ? 1 : 0);

		nowPage += dir;

		if (nowPage <= 0)
			nowPage = 0;
		if (nowPage > pageCount)
			nowPage = pageCount - 1;

		UpdateNowPage(true);
	}

	/// <summary>
	/// 着せ替えすべて外して初期化
	/// </summary>
	public void ResetAvatarParts()
	{
		Sound.PlaySe(Sound.SE.Button1);
		// The loop uses a snapshot because DetachAvatarPartsInv removes entries from the same list
		// that GetEquipedPartInvs returns.
		AvatarPartInventory[] equipedAvatarPartInvs = closetAvatarParts.GetEquipedPartInvs().ToArray();
		//着せ替え部品を外して見た目をリセット
		for (int i = 0; i < equipedAvatarPartInvs.Length; ++i)
		{
			// Body parts (types below 10) stay on, so a reset never leaves the avatar without
			// them.
			if (equipedAvatarPartInvs[i].AvatarPart.Type >= 10)
				DetachAvatarPartsInv(equipedAvatarPartInvs[i].InventoryID);
		}

		//マークを外す
		if (mainKind != PartsKind.Parts)
		{
			//編集カテゴリ内のパーツマークをすべてオフに
			for (int i = 0; i < avatarClosetParts.Length; ++i)
			{
				// On the clothes tab every visible cell is clothing, so all marks can be cleared.
				// On the parts tab, worn body parts keep their marks.
				avatarClosetParts[i].SetWearMark(false);
			}
		}

		//アバター更新
		UpdateAvatarImage();
	}

	/// <summary>
	/// アバターパーツ着脱
	/// </summary>
	/// <param name="invID"></param>
	public void ChangeAvatarPartsInv(int invID)
	{
		//着せ替える
		int[] removeIds;
		// Any worn part that shares an equip layer with the new one is taken off first; the
		// returned removal list is not needed here.
		closetAvatarParts.EquipAvatarPartsInv(invID, out removeIds);

		UpdateAvatarImage();
	}

	/// <summary>
	/// アバター部品を外す
	/// </summary>
	/// <param name="invID"></param>
	public void DetachAvatarPartsInv(int invID)
	{
		closetAvatarParts.DetachAvatarPartsInv(invID);

		//アバター更新
		UpdateAvatarImage();
	}

	/// <summary>
	/// アバター画像変更
	/// </summary>
	public void UpdateAvatarImage()
	{
		// The non-merging path builds separate UI images and is ready at once, so it suits
		// redrawing on every tap.
		avatarImage.SetAvatarNoMerge(closetAvatarParts);
	}

	/// <summary>
	/// パーツ着脱
	/// </summary>
	/// <param name="invid"></param>
	public void OnTap(int invid)
	{
		//未着用
		if (!closetAvatarParts.IsWearPartsInv(invid))
		{
			// An unworn part is always equipped. A worn one is removed only if it is clothing, so
			// tapping a worn body part changes nothing. Either way the page is redrawn to refresh
			// the marks.
			Sound.PlaySe(Sound.SE.Button1);
			ChangeAvatarPartsInv(invid);
		}
		else
		{
			//体のパーツは外せない
			if (Unlight.Models.AvatarPartInventory.GetAvatarPartInventory(invid).AvatarPart.Type >= 10)
			{
				Sound.PlaySe(Sound.SE.Button1);
				DetachAvatarPartsInv(invid);
			}
		}
		//パーツマーク更新
		UpdateNowPage();
	}

	/// <summary>
	/// Temporarily replaces the category and page text with the part's name.
	/// </summary>
	public void OnPartInfo(int invid)
	{
		Sound.PlaySe(Sound.SE.Button1);
		closetInfo.text = Unlight.Models.AvatarPartInventory.GetAvatarPartInventory(invid).AvatarPart.Name;
	}

	/// <summary>
	/// Redrawing the page restores the category and page text that OnPartInfo replaced.
	/// </summary>
	public void OffPartInfo(int invid)
	{
		Sound.PlaySe(Sound.SE.Button1);
		UpdateNowPage();
	}

	#region 保存と退室
	/// <summary>
	/// ロビーに戻る
	/// </summary>
	public void GoToLobby()
	{
		Sound.PlaySe(Sound.SE.Button1);
		dontTouch.SetActive(true);
		// Only the working copy has changed so far. If it differs from the player's avatar, the
		// player chooses between saving and leaving without saving.
		if (IsChanged())
		{
			// Yes starts the save. No queues the scene switch through Commands instead of
			// switching inside the dialog callback.
			Alerter.Instance.Show(ConstPhrase.AvatarPartSaveAskMessage, Alerter.Buttons.YesNo,
				() => ChangeAvatarPart(),
				() =>
				{
					//保存せずにLobbyに戻る
					instance.Commands += () => MainController.Instance.SwitchState(MainController.SceneState.Lobby);
				});
		}
		else
			MainController.Instance.SwitchState(MainController.SceneState.Lobby);
	}

	/// <summary>
	/// 着せ替えを変更したかどうか
	/// </summary>
	/// <returns></returns>
	private bool IsChanged()
	{
		// Compares the two ID sets both ways, ignoring order. For example, now {5, 8} against
		// original {5, 8, 9} passes the first loop, but 9 fails the second, so the result is true.
		bool changeed = false;
		List<int> nowParts = new List<int>();
		foreach (var part in closetAvatarParts.GetEquipedPartInvs())
		{
			nowParts.Add(part.InventoryID);
		}

		List<int> orgParts = new List<int>();
		foreach (var part in Player.Instance.Avatar.GetEquipedPartInvs())
		{
			orgParts.Add(part.InventoryID);
		}
		//nowPartsの数分ループして元の装着状態にidが含まれているかチェック
		for (int i = 0; i < nowParts.Count; ++i)
			changeed = changeed || !orgParts.Contains(nowParts[i]);
		//元の装着状態のidの数分ループしてnowに含まれているかチェック
		//（装着部位が増えた場合は上のループでひっかかるので、ここでは装着部位が減った場合のチェック）
		for (int i = 0; i < orgParts.Count; ++i)
			changeed = changeed || !nowParts.Contains(orgParts[i]);
		return changeed;
	}

	/// <summary>
	/// 着替えを保存
	/// </summary>
	private void ChangeAvatarPart()
	{
		// Sends every equipped inventory ID, body parts included, not just the changes.
		List<int> nowParts = new List<int>();
		foreach (var part in closetAvatarParts.GetEquipedPartInvs())
		{
			nowParts.Add(part.InventoryID);
		}
		LobbyController.Instance.ChangeAvatarPart(nowParts.ToArray());
	}

	/// <summary>
	/// 変更成功
	/// </summary>
	/// <param name="equipedInvIds"></param>
	public void ChangeAvatarPartSucc(int[] equipedInvIds)
	{
		// Pressing OK queues the switch to the lobby through Commands.
		Alerter.Instance.Show(ConstPhrase.SaveCompleted, Alerter.Buttons.OK,
			() =>
			{
				instance.Commands += () => MainController.Instance.SwitchState(MainController.SceneState.Lobby);
			}
			, null);
	}
	#endregion
}

/// <summary>
/// クローゼット用、アバターパーツモデル
/// </summary>
class ClosetAvatarParts : IAvatarParts
{
	/// <summary>
	/// Equipped inventory entries, with at most one worn part per equip layer after each
	/// EquipAvatarPartsInv call.
	/// </summary>
	private List<AvatarPartInventory> equipedPartsInvSet = new List<AvatarPartInventory>();
	/// <summary>
	/// 装着パーツのInv取得
	/// </summary>
	/// <returns></returns>
	public List<AvatarPartInventory> GetEquipedPartInvs()
	{
		// Returns the live list, so callers that remove entries while iterating must copy it
		// first.
		return equipedPartsInvSet;
	}

	/// <summary>
	/// Builds a new list of the AvatarPart behind each equipped entry, in equip order.
	/// </summary>
	public List<AvatarPart> GetEquipedParts()
	{
		List<AvatarPart> apSet = new List<AvatarPart>();
		for (int i = 0; i < equipedPartsInvSet.Count; ++i)
			apSet.Add(equipedPartsInvSet[i].AvatarPart);
		return apSet;
	}
	/// <summary>
	/// アバターパーツセット
	/// </summary>
	/// <param name="iAvatarParts"></param>
	public void SetAvatarParts(IAvatarParts iAvatarParts)
	{
		equipedPartsInvSet.Clear();
		// The entries are copied into this instance's own list, so later equips and removals leave
		// the source's list untouched.
		equipedPartsInvSet.AddRange(iAvatarParts.GetEquipedPartInvs().ToArray());
	}

	public void EquipAvatarPartsInv(int equipPartsInvID, out int[] purgedPartsInvIDs)
	{
		//脱ぐ部品
		List<AvatarPartInventory> puegeParts = new List<AvatarPartInventory>();
		//着るパーツ
		var equipedPartInv = Unlight.Models.AvatarPartInventory.GetAvatarPartInventory(equipPartsInvID);

		// Each worn part is checked against every layer of the new part. The break keeps a part
		// from being added twice when it shares several layers.
		for (int i = 0; i < equipedPartsInvSet.Count; ++i)
		{
			for (int k = 0; k < equipedPartInv.AvatarPart.EquipLayers.Count; ++k)
			{
				if (equipedPartsInvSet[i].AvatarPart.EquipLayers.Contains(equipedPartInv.AvatarPart.EquipLayers[k]))
				{
					//被ってるので着てるパーツを脱がす対象に
					puegeParts.Add(equipedPartsInvSet[i]);

					//重複対策
					break;
				}
			}
		}

		//脱ぐ対象リスト
		purgedPartsInvIDs = new int[puegeParts.Count];
		for (int i = 0; i < puegeParts.Count; ++i)
		{
			// The returned array holds each removed part's PartsID. The new part is appended last,
			// after the removals.
			purgedPartsInvIDs[i] = puegeParts[i].AvatarPart.PartsID;
			equipedPartsInvSet.Remove(puegeParts[i]);
		}
		//着るパーツを追加
		equipedPartsInvSet.Add(equipedPartInv);
	}

	/// <summary>
	/// 着せ替えを外す
	/// </summary>
	/// <param name="detachPartsInvID"></param>
	public void DetachAvatarPartsInv(int detachPartsInvID)
	{
		// Removes the entry that the inventory lookup returns. If that entry is not worn,
		// List.Remove leaves the list unchanged.
		equipedPartsInvSet.Remove(Unlight.Models.AvatarPartInventory.GetAvatarPartInventory(detachPartsInvID));
	}

	/// <summary>
	/// 該当パーツが装着されているか
	/// </summary>
	/// <param name="InvID"></param>
	/// <returns></returns>
	public bool IsWearPartsInv(int InvID)
	{
		bool haveFlg = false;

		// Worn state is decided by whether the list contains the entry that the inventory lookup
		// returns for this ID.
		haveFlg = equipedPartsInvSet.Contains(Unlight.Models.AvatarPartInventory.GetAvatarPartInventory(InvID));

		return haveFlg;
	}
}
