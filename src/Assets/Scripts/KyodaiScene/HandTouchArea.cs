/*
 * Turns touch drags over the hand area into card picking. It registers with InputGestureManager
 * while enabled. On press it records the hand size and the area's screen position. On drag it maps
 * the finger's world x to a hand slot and lifts that card. On release it lets go of the lifted
 * card and stops the entrant's drop-hint effects. Purchase and attack cards follow the finger once
 * it rises above the pick border.
 */
using System.Linq;
using System;
using DG.Tweening;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class HandTouchArea : MonoBehaviour, IInputGesture
{
	#region event arg.
	[SerializeField]
	private Hand hand;
	#endregion

	#region private.
	private Card pickCard;
	private int handCount;
	private Vector3 sPos;
	private Vector3 wPos;

	private Entrant entrant_;
	private Entrant entrant
	{
		get
		{
			// Found by object name on first use and then cached.
			return entrant_ ?? (entrant_ = GameObject.Find("Entrants").GetComponent<EntrantManager>().Entrant);
		}
	}
	//決定ゾーンの下限 この値より上だとカードを手札に入れる
	private float fPickBorder = 0.3f;
	//チェンジエリアの下限 ここを下回った時のみ重ならないように
	private float fChangeBorder = -0.4f;
	#endregion

	#region IInputGestureの実装.
	public int Order { get { return 0; } }
	public bool IsGestureProcess(GestureInfo info) { return true; }
	private void OnEnable()
	{
		OnGesture();
	}

	private void OnDisable()
	{
		OffGesture();
	}

	public void OnGesture()
	{
		//ジェスチャーマネージャが存在するなら登録する.
		if (InputGestureManager.Instance != null)
			InputGestureManager.Instance.RegisterGesture(this);
	}

	public void OffGesture()
	{
		//ジェスチャーマネージャが存在するなら登録を解除する.
		if (InputGestureManager.Instance != null)
			InputGestureManager.Instance.UnregisterGesture(this);
	}

	public void OnGestureDown(GestureInfo info)
	{
		// The count is fixed at press, so the slot math for the rest of the drag uses this value.
		handCount = hand.GetCardCount();

		// Keeps the area's depth in sPos.z, which ScreenToWorldPoint needs during the drag to land
		// on the same plane.
		sPos = Camera.main.WorldToScreenPoint(transform.position);
	}

	public void OnGestureDrag(GestureInfo info)
	{
		sPos.x = info.ScreenPosition.x;	sPos.y = info.ScreenPosition.y;

		wPos = Camera.main.ScreenToWorldPoint(sPos);

		// カードがないなら以下処理を行わない
		if (handCount <= 0)return;

		// The hand spans 1 plus 0.5 world units per card, centered on x 0 and capped at 5, a cap
		// reached at 8 cards. With 4 cards the width is 3 and the start is -1.5; a finger at x 0
		// gives 1.5 / 3 * 4 = 2, so slot 2.
		float width = 1f + handCount * 0.5f;

		// 幅が一定以上になったら更新をやめる
		if (width >= 5) width = 5;

		float startPoint = -width / 2;

		float dis = wPos.x - startPoint;

		float floatPart = dis / width * handCount;

		int place = Mathf.FloorToInt(dis / width * handCount);

		if (wPos.y < fPickBorder)
		{
			//重なり処理

			if (place >= 0 && place < handCount)
			{
				if (pickCard != hand.GetCard(place))
				{
					// Once a card is lifted, sideways movement switches to another card only when
					// the finger is below fChangeBorder; above it the current card stays picked.
					if (pickCard == null || (wPos.y < fChangeBorder))
					{
						if (pickCard != null)
						{
							pickCard.TmpPickUpOff(false);
						}

						pickCard = hand.GetCard(place);
						pickCard.TmpPickUpOn();

						// Old hints are stopped first, then the new card's kind decides which drop
						// hint to play.
						entrant.StopCardDroppableEffect();
						if (pickCard.IsPurchaseCard)
						{
							entrant.PlayPurchaseCardDroppableEffect();
						}
						if (pickCard.IsAttackCard)
						{
							//攻撃の敵の演出
							entrant.PlayAtackCardDroppableEffect();
						}
					}
				}
			}
			else
			{
				// Outside the hand span no card stays picked.
				if (pickCard != null)
				{
					pickCard.TmpPickUpOff(false);
				}
				pickCard = null;
			}
		}

		// Below fPickBorder, purchase and attack cards sit in their lifted pose; above it they are
		// dragged to the finger's screen position.
		if (pickCard != null)
		{
			if (wPos.y < fPickBorder)
			{
				if (pickCard.IsPurchaseCard || pickCard.IsAttackCard)
				{
					pickCard.TmpPickUpOut();
				}
			}
			else
			{
				if (pickCard.IsPurchaseCard || pickCard.IsAttackCard)
				{
					pickCard.TmpPickUpDrag(info.ScreenPosition);
				}
			}
		}
	}

	public void OnGestureFlick(GestureInfo info)
	{
	}

	public void OnGestureUp(GestureInfo info)
	{
		if (pickCard != null)
		{
			// Release passes true, where switching cards during a drag passes false.
			pickCard.TmpPickUpOff(true);
			pickCard = null;
		}

		entrant.StopCardDroppableEffect();
	}

	#endregion

	#region method.
	/// <summary>
	/// カメラで当たり判定を調べる
	/// </summary>
	Card GetCardCameraRaycast(Vector3 screanPos)
	{

		Card card = null;

		// zに手前に向いている。1ぐらいでいいかな。
		screanPos.z = 1;

		// screanPosを基にしてカメラから画面のタッチした延長線上にあるオブジェクトを全て取得
		Camera mycam = Camera.main;
		Ray ray = mycam.ScreenPointToRay(screanPos);
		RaycastHit[] hit = Physics.RaycastAll(ray);
		
		// インデックス番号がdistanceについて昇順に並ぶよう、全てのRaycastHitを振り分ける
		Array.Sort(hit, delegate(RaycastHit a, RaycastHit b) { return a.distance.CompareTo(b.distance); });
		
		string[] eArray = hit.Select(c => c.collider.name).ToArray();
		string[] fArray = hit.Select(c => c.distance.ToString("0.00")).ToArray();
		
		for (int i = 0; i < hit.Length && card == null; i++)
		{
			GameObject g = hit[i].collider.gameObject;

			card = g.GetComponent<Card>();

			if (card != null && card.Holder != Card.CardHolder.Hand)
			{
				card = null;
			}
		}

		return card;
	}
	#endregion
}
