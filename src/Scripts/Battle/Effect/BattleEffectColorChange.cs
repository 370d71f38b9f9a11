/*
 * Tints particle effects: for each assigned particle system, SetColor replaces the start color's
 * RGB with the requested color but keeps that system's existing alpha.
 */
using UnityEngine;

public class BattleEffectColorChange : MonoBehaviour
{
    /// <summary>
    /// 色を変えるパーティクル
    /// </summary>
    [SerializeField]
    private ParticleSystem[] particleSystems;

    /// <summary>
    /// エフェクトの色を設定する
    /// </summary>
    /// <param name="c">エフェクトの色</param>
    public void SetColor(Color c)
    {
        for (int i = 0; i < this.particleSystems.Length; ++i)
        {
            ParticleSystem.MainModule main = this.particleSystems[i].main;
            // c is a local copy, so overwriting its alpha on each pass leaves the caller's color
            // untouched.
            c.a = main.startColor.color.a;
            main.startColor = c;
        }
    }
}
