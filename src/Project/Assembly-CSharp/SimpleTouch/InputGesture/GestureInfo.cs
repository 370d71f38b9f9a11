using UnityEngine;

/// <summary>
/// ジェスチャーの情報
/// </summary>
public class GestureInfo
{
    /// <summary>
    /// 入力位置 (スクリーン座標)
    /// </summary>
    public Vector3 ScreenPosition;

    /// <summary>
    /// 押した位置 (スクリーン座標)
    /// </summary>
    public Vector3 StartPosition;

    public GestureInfo(Vector3 screenPosition, Vector3 startPosition)
    {
        ScreenPosition = screenPosition;
        StartPosition = startPosition;
    }
}
