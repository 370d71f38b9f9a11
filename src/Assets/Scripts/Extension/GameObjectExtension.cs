/*
 * Sets a layer on a GameObject and, unless told otherwise, on every descendant.
 */
using UnityEngine;

/// <summary>
/// ゲームオブジェクトのメソッドを拡張するクラス
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// ゲームオブジェクトのレイヤーを設定するメソッド
	/// </summary>
    public static void SetLayer(this GameObject gameObject, int layerNo, bool needSetChildrens = true)
    {
        if (gameObject == null) return;

        gameObject.layer = layerNo;

        if (!needSetChildrens) return;
        foreach (Transform transform in gameObject.transform)
        {
            // Recursion covers the full hierarchy, not just direct children.
            SetLayer(transform.gameObject, layerNo, needSetChildrens);
        }
    }
}
