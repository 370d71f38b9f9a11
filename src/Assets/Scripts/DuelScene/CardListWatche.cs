using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// カード一覧を表示するウィンドウを管理するコンポーネント
/// </summary>
public class CardListWatcher : MonoBehaviour
{
	/// <summary>
	/// ウィンドウのタイトル
	/// </summary>
	[SerializeField] private Text Title;
	/// <summary>
	/// ウィンドウ上部に表示される、親カードの効果
	/// </summary>
	[SerializeField] private TMPro.TextMeshProUGUI Caption;
	/// <summary>
	/// カードのローテーションを行うボタン
	/// </summary>
	[SerializeField] private Button LeftButton;
	/// <summary>
	/// カードのローテーションを行うボタン
	/// </summary>
	[SerializeField] private Button RightButton;
	/// <summary>
	/// ウィンドウを閉じるボタン
	/// </summary>
	[SerializeField] private Button CloseButton;
	/// <summary>
	/// 表示する WatchCard コンポーネントの入っているオブジェクトの配列
	/// </summary>
	[SerializeField] private WatchCard[] HoldCards;
	/// <summary>
	/// カードを一つずらす幅
	/// </summary>
	[SerializeField] private float CardWidth = 140.0f; //一つずらす幅 gap
	/// <summary>
	/// 表示するページ数
	/// </summary>
	/// <remark>
	/// 引数で渡される id 配列を1ページ内に並ぶカード枚数で除算したものがこれの設定値となる
	/// </remark>
	private int pageMax;
	/// <summary>
	/// 現在のページ
	/// </summary>
	private int pageNum;
	/// <summary>
	/// カードが引き上がったかどうかを表すフラグ
	/// </summary>
	private bool isIncreaseMoving;
	/// <summary>
	/// カードが引き上がったかどうかを表すフラグ２
	/// </summary>
	private bool isIncrease;
	/// <summary>
	/// MovePage maps slot i to index i + page1Max * pageNum, so HoldCards is expected to have
	/// page1Max entries.
	/// </summary>
	private int page1Max = 5; //1ページのサイズ
	/// <summary>
	/// 引き上げ拡大表示時の大きさ
	/// </summary>
	/// <remark>
	/// 実行時挙動の把握を容易にするためデフォルトは大きめの値
	/// </remark>
	private float ShowUpScale = 200;
	/// <summary>
	/// 引き上げ拡大表示時の座標
	/// </summary>
	private float ShowUpZ = -20;
	/// <summary>
	/// 引き上げ拡大表示しないときの大きさ
	/// </summary>
	private float ShowDownScale = 100;
	/// <summary>
	/// 引き上げ拡大表示しないときの座標
	/// </summary>
	private float ShowDownZ = -10;
	/// <summary>
	/// カードの引き上げか引き下げアニメーションの所要時間
	/// </summary>
	private float ShowUpDownAnimTime = 0.1f;
	/// <summary>
	/// カードの一覧ウィンドウの展開/格納アニメーションの所有時間
	/// </summary>
	private float OpenCloseAnimTime = 0.1f;
	/// <summary>
	/// 完全な id 配列
	/// </summary>
	private List<int> allCardIds = new List<int>();
	/// <summary>
	/// 引き上げ中のカード番号
	/// </summary>
	private int increaseIdx = -1; //引き上げ中のカード番号

	/// <summary>
	/// 始めの処理
	/// </summary>
	/// <remarks>
	/// 最初に非表示にしているのは、初期状態で必要ないので非アクティブにしたためです。
	/// </remarks>
	private void Start()
	{
		for (int i = 0; i < HoldCards.Length; i++)
		{
			HoldCards[i].SetParent(null);
		}
		// Start runs only once, so this hide happens only on the first activation. Later
		// visibility is driven by Open and Close.
		gameObject.SetActive(false); //最初は表示する必要ないので消す
	}

	/// <summary>
	/// 毎フレームごとの処理
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// ウィンドウの初期化を行うメソッド
	/// </summary>
	/// <remarks>
	/// ここでは、ウィンドウを開いたときのページ数を管理するフラグの数値を設定したり、ボタンの表示/非表示設定を行います。
	/// </remarks>
	public void Init(int[] ids)
	{
		allCardIds.Clear();
		allCardIds.AddRange(ids);
		pageNum = 0;
		// pageMax is the zero-based index of the last page. For 11 ids, (11 - 1) / 5 = 2, giving
		// pages 0 to 2. For 10 ids, 9 / 5 = 1. For no ids, Max keeps it at 0, giving one empty
		// page.
		pageMax = Mathf.Max(allCardIds.Count - 1, 0) / page1Max;
		//ボタン制御
		LeftButton.gameObject.SetActive(false);
		// The right button appears only when there is a second page.
		RightButton.gameObject.SetActive(pageMax != 0);
		MovePage();
	}

	/// <summary>
	/// ウィンドウを開くメソッド
	/// </summary>
	/// <param name="ids"> 表示したいカードのidが入っている配列 </param>
	/// <param name="title"> ウィンドウの上部に表示する文字列 </param>
	/// <param name="caption"> ウィンドウの下部に表示するテキスト</param>
	public void Open(int[] ids, string title, string caption)
	{
		Title.text = title;
		Caption.text = caption;
		// Input stays off until Close re-enables it. ForceClose never does, so the caller must.
		InputGestureManager.Instance.AllOff("CardListWatcher:Open");
		Sound.PlaySe(Sound.SE.Select1);
		Init(ids); //初期化
		gameObject.SetActive(true); //再表示
		// This tweens from the current Y scale, which Close leaves at 0, so the window grows open.
		transform.DOScaleY(1, OpenCloseAnimTime);
	}

	/// <summary>
	/// ウィンドウを閉じるメソッド
	/// </summary>
	/// <returns>閉じるウィンドウの Tween を返します</returns>
	/// <remarks>
	/// このメソッドは大きくいって２つの処理を行っています。
	/// １つ目はウィンドウの格納アニメーションです。
	/// 第２の処理では、他の画面のボタンクリック等の操作が可能になっています。
	/// これらの処理の順は、上記の通りです。
	/// </remarks>
	public Tween Close()
	{
		Sequence s = DOTween.Sequence();
		Sound.PlaySe(Sound.SE.Select1);
		// The append order guarantees the window is deactivated before input is re-enabled.
		s.Append(transform.DOScaleY(0, OpenCloseAnimTime).OnComplete(() =>
		{
			gameObject.SetActive(false); //消す
		}));
		s.AppendCallback(() =>
		{
			// 入力を許可する
			InputGestureManager.Instance.AllOn("CardListWatcher:Close");
		});
		return s;
	}

	/// <summary>
	/// 効果音や入力の再許可を行わずにウィンドウを閉じるメソッド
	/// </summary>
	public Tween ForceClose()
	{
		Sequence s = DOTween.Sequence();
		s.Append(transform.DOScaleY(0, OpenCloseAnimTime).OnComplete(() =>
		{
			gameObject.SetActive(false); //消す
		}));
		return s;
	}

	/// <summary>
	/// ローテーションメソッド
	/// </summary>
	public void MovePage()
	{
		for (int i = 0; i < HoldCards.Length; i++)
		{
			int id = i + page1Max * pageNum;
			// Slots past the end of the list are hidden rather than cleared.
			if (id < allCardIds.Count)
			{
				int card_id = allCardIds[id];
				HoldCards[i].Body.SetActive(true);
				HoldCards[i].SetCard(card_id);
				Vector3 position = HoldCards[i].Scaler.localPosition;
				// Z and scale are reset so that a card left raised on the previous page starts
				// lowered on the new one.
				position.z = ShowDownZ;
				HoldCards[i].Scaler.localPosition = position;
				HoldCards[i].Scaler.localScale = Vector3.one * ShowDownScale;
			}
			else
			{
				HoldCards[i].Body.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 左ボタンを押したときの処理
	/// </summary>
	public void OnLeftButton()
	{
		Sound.PlaySe(Sound.SE.Beep2);
		// There is no lower bound check here. pageNum stays at 0 or above only because the left
		// button is hidden on page 0.
		pageNum--;
		if (pageNum == 0) LeftButton.gameObject.SetActive(false);
		RightButton.gameObject.SetActive(true);
		MovePage(); //ローテーション
	}

	/// <summary>
	/// 右ボタンを押したときの処理
	/// </summary>
	public void OnRightButton()
	{
		Sound.PlaySe(Sound.SE.Beep2);

		pageNum++;
		// The right button is hidden on the last page, which keeps pageNum at or below pageMax.
		if (pageNum == pageMax) RightButton.gameObject.SetActive(false);
		LeftButton.gameObject.SetActive(true);
		MovePage(); //ローテーション
	}

	/// <summary>
	/// 閉じるボタンを押したときの処理
	/// </summary>
	public void OnCloseButton()
	{
		Close();
	}

	/// <summary>
	/// スケールとポジションを通常時より大きくこっちにむかせる
	/// </summary>
	public void OnShowUp(int idx)
	{
		// idx must be a valid HoldCards index. Playback is handed to BattleController's tween
		// handling.
		BattleController.Instance.AddTween(GetShowUpTween(HoldCards[idx]));
	}

	/// <summary>
	/// スケールとポジションを元にもどす
	/// </summary>
	public void OnShowDown(int idx)
	{
		BattleController.Instance.AddTween(GetShowDownTween(HoldCards[idx]));
	}

	/// <summary>
	/// 縮小するTweenを取得するメソッド
	/// </summary>
	private Tween GetShowDownTween(WatchCard wc)
	{
		Vector3 scale = Vector3.one * ShowDownScale;
		float z = ShowDownZ;
		Sequence sq = DOTween.Sequence();
		// Append followed by Join makes the Z move and the scale run together over
		// ShowUpDownAnimTime, without snapping.
		sq.Append(
			wc.Scaler.DOLocalMoveZ(z, ShowUpDownAnimTime, false)
		);
		sq.Join(
			wc.Scaler.DOScale(scale, ShowUpDownAnimTime)
		);
		return sq;
	}

	/// <summary>
	/// 拡大するTweenを取得するメソッド
	/// </summary>
	private Tween GetShowUpTween(WatchCard wc)
	{
		Vector3 scale = Vector3.one * ShowUpScale;
		float z = ShowUpZ;
		Sequence sq = DOTween.Sequence();
		sq.Append(
			wc.Scaler.DOLocalMoveZ(z, ShowUpDownAnimTime, false)
		);
		sq.Join(
			wc.Scaler.DOScale(scale, ShowUpDownAnimTime)
		);
		return sq;
	}
}
