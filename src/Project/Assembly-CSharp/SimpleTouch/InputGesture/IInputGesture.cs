using UnityEngine;

/// <summary>
/// タッチ入力(ジェスチャー)を受け取るオブジェクト
/// </summary>
public interface IInputGesture
{
    /// <summary>
    /// 優先度 (大きいものから処理を問い合わせる)
    /// </summary>
    int Order { get; }

    /// <summary>
    /// このジェスチャーを処理するか
    /// </summary>
    bool IsGestureProcess(GestureInfo info);

    void OnGestureDown(GestureInfo info);
    void OnGestureUp(GestureInfo info);
    void OnGestureDrag(GestureInfo info);
    void OnGestureFlick(GestureInfo info);

    GameObject gameObject { get; }
}
