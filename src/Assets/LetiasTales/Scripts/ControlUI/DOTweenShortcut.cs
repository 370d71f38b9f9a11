/*
 * Gives a static way to start DOTween's alpha fade on a CanvasGroup.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 対戦UIのフェード
/// </summary>
public static class DOTweenShortcut
{
    public static Tweener DOFade(CanvasGroup target, float endValue, float duration)
    {
        return target.DOFade(endValue, duration);
    }
}
