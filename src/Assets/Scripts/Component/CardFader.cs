/*
 * Swaps the card background between a default and a fade material and fades the background and its
 * CanvasGroup text together. Awake maps each Type to an inspector material, so SetShader and
 * ResetShader only work after Awake has run. DoFade returns one sequence in which both alpha
 * tweens start at the same moment, while SetAlpha applies an alpha to both at once without
 * animating.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;

/// <summary>
/// カードの背景のシェーダーを取り替えることを目的としたクラス
/// </summary>
public class CardFader : MonoBehaviour
{
	public enum Type
	{
		Default,
		Fade
	}
	/// <summary>
	/// 主に背景画像の制御をしているコンポーネント
	/// </summary>
	[SerializeField] private MeshRenderer backGround;
	/// <summary>
	/// テキストや攻撃力をフェードさせるためのコンポーネント
	/// </summary>
	[SerializeField] private CanvasGroup canvasGroup;
	/// <summary>
	/// デフォルトのシェーダー
	/// </summary>
	[SerializeField] private Material defaultShader;
	/// <summary>
	/// フェードさせる時のシェーダー
	/// </summary>
	[SerializeField] private Material fadeShader;
	/// <summary>
	/// フェードさせる前の画像データ
	/// </summary>
	[SerializeField] private Texture texture;
	/// <summary>
	/// シェーダーを割り当てるディクショナリ
	/// </summary>
	private Dictionary<Type, Material> shaders = new Dictionary<Type, Material>();

	private void Awake()
	{
		shaders = new Dictionary<Type, Material>()
		{
			{ Type.Default, defaultShader },
			{ Type.Fade, fadeShader }
		};
	}

	/// <summary>
	/// シェーダーのセッター
	/// </summary>
	public void SetShader(Type type)
	{
		// The dictionary is empty until Awake fills it, so an earlier call throws
		// KeyNotFoundException.
		backGround.material = shaders[type];
		// The stored texture is bound again after each swap, because the newly assigned material
		// replaces the previous one.
		backGround.material.SetTexture("card_frame_base", texture);
	}

	/// <summary>
	/// シェーダーのリセッター
	/// </summary>
	public void ResetShader()
	{
		SetShader(Type.Default);
	}

	/// <summary>
	/// フェードするTweenを取得するメソッド
	/// </summary>
	public Tween DoFade(float to, float duration)
	{
		var sequence = DOTween.Sequence();
		// Join rather than Append, so the background tween and the CanvasGroup tween run in
		// parallel with the same duration and ease.
		sequence.Join(
			DOTween.ToAlpha(
					() => backGround.material.color,
					color => backGround.material.color = color,
					to,
					duration
				)
				.SetEase(Ease.InExpo)
		);
		sequence.Join(
			canvasGroup.DOFade(to, duration)
				.SetEase(Ease.InExpo)
		);
		return sequence;
	}

	/// <summary>
	/// テキストと背景の透明度を制御するメソッド
	/// </summary>
	public void SetAlpha(float a)
	{
		// Color is a struct, so a whole new value is assigned: RGB is kept and only alpha changes.
		backGround.material.color = new Color(
				backGround.material.color.r,
				backGround.material.color.g,
				backGround.material.color.b,
				a
			);
		canvasGroup.alpha = a;
	}
}
