/*
 * Fills and animates the player's post-battle board: four gauges show the three characters' level
 * and experience and the avatar's rank. SetData loads them from one EntrantResult and the player's
 * avatar, and GetFrameInTween slides the board in. When that slide ends, a coroutine raises the
 * three character gauges together, then the rank gauge, and only then fades in the two buttons
 * passed by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BattlePlayerBoard
{
	[SerializeField]
	Transform board;

	[SerializeField]
	private ResultPointGauge[] resultPointGauge;

	/// <summary>
	/// Needs at least three entries in charaIds and charaExps and four gauges. Slots 0 to 2 get the
	/// character's current level and points from the avatar plus the experience gained; slot 3 uses
	/// the overload that takes the avatar's level, total experience and the entrant's overall gain.
	/// </summary>
	public void SetData(EntrantResult entrantResult)
	{
		Unlight.Models.Avatar avatar = Player.Instance.Avatar;
		int idx = 0;
		int cid = entrantResult.charaIds[idx];
		resultPointGauge[idx].SetData( cid ,avatar.GetCharacterLv( cid ), avatar.GetCharacterPoint(cid), entrantResult.charaExps[idx] );
		idx++;
		cid = entrantResult.charaIds[idx];
		resultPointGauge[idx].SetData( cid, avatar.GetCharacterLv( cid ), avatar.GetCharacterPoint(cid), entrantResult.charaExps[idx] );
		idx++;
		cid = entrantResult.charaIds[idx];
		resultPointGauge[idx].SetData( cid, avatar.GetCharacterLv( cid ), avatar.GetCharacterPoint(cid), entrantResult.charaExps[idx] );
		idx++;
		resultPointGauge[idx].SetData( avatar.Level, avatar.Exp, entrantResult.exp );
	}

	public Tween GetFrameInTween(CanvasGroup button1, CanvasGroup button2)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append( board.DOLocalMove( Vector3.zero, 0.3f, false ).SetEase( Ease.InCubic ) );
		sequence.Append( board.DOShakePosition( 0.2f, 20, 20 ) );
		// This class is a plain serializable object, not a MonoBehaviour, so it borrows
		// SteadMonoBehaviour.Instance to run the coroutine once the board has landed and shaken.
		sequence.AppendCallback(() => 
		{
			SteadMonoBehaviour.Instance.StartCoroutine(UpdateLevelUp(button1, button2));
		});
		return sequence;
	}

	IEnumerator UpdateLevelUp(CanvasGroup button1, CanvasGroup button2)
	{
		//여기서 좌측 3개 동시에 실행
		Coroutine c1 = SteadMonoBehaviour.Instance.StartCoroutine(resultPointGauge[0].UpdateCharaLevel());
		Coroutine c2 = SteadMonoBehaviour.Instance.StartCoroutine(resultPointGauge[1].UpdateCharaLevel());
		Coroutine c3 = SteadMonoBehaviour.Instance.StartCoroutine(resultPointGauge[2].UpdateCharaLevel());

		// Yielding a Coroutine waits until it ends, or returns at once if it already has, so all
		// three character gauges finish before the rank gauge starts.
		yield return c1;
		yield return c2;
		yield return c3;

		//우측 실행
		Coroutine c4 = SteadMonoBehaviour.Instance.StartCoroutine(resultPointGauge[3].UpdateRank());

		yield return c4;

		// The buttons become clickable only when each fade completes, so they cannot be pressed
		// while still invisible.
		button1.DOFade(1f, 0.5f).OnComplete(() => 
		{
			button1.interactable = true;
			button1.blocksRaycasts = true;
		});
		button2.DOFade(1f, 0.5f).OnComplete(() => 
		{
			button2.interactable = true;
			button2.blocksRaycasts = true;
		});
	}
}
