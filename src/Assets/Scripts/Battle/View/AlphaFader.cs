/*
 * Fades a CanvasGroup's alpha to fully shown or fully hidden over a serialized duration using
 * DOTween.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// パネルを透明度でフェードする (何度呼んでも同じ状態に向かう)
/// </summary>
public class AlphaFader : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private float duration = 0.2f;

    public void FadeIn()
    {
        // Killing the running tween first makes the new fade start from the current alpha instead
        // of competing with an older one.
        canvasGroup.DOKill();
        canvasGroup.DOFade(1f, duration);
    }

    public void FadeOut()
    {
        canvasGroup.DOKill();
        canvasGroup.DOFade(0f, duration);
    }
}
