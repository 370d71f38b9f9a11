/*
 * Declares a source of a stage-change tween and one implementation that hides a before object,
 * shows an after object, then holds for half a second.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// ボスが出たときにステージの見た目を変えるもの
/// </summary>
public interface IStageChanger
{
    Tween GetChangeStageTween();
}

/// <summary>
/// ステージ6のボス用: 背景を暗くして差し替える
/// </summary>
public class Stage06Changer : MonoBehaviour, IStageChanger
{
    [SerializeField]
    private GameObject before;
    [SerializeField]
    private GameObject after;

    public Tween GetChangeStageTween()
    {
        var seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            before.SetActive(false);
            after.SetActive(true);
        });
        // The swap runs at the sequence's start; this interval makes the returned tween last 0.5
        // seconds after it.
        seq.AppendInterval(0.5f);
        return seq;
    }
}
