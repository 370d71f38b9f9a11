using UnityEngine;

/// <summary>
/// Class BattleEffect.
/// </summary>
public class BattleEffect : MonoBehaviour
{
    /// <summary>
    /// エフェクトの種類
    /// </summary>
    public BattleEffectManager.EffectType EffectType { get; set; }

    /// <summary>
    /// エフェクトを再生する
    /// </summary>
    public GameObject Play()
    {
        // Deactivating first lets a replay restart, since SetActive(true) on an object that is
        // already active does nothing and would not re-trigger OnEnable.
        Stop();
        gameObject.SetActive(true);
        return gameObject;
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public GameObject Stop()
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// この再生中か否かを判定する
    /// </summary>
    /// <returns>この再生中か否か</returns>
    public bool IsPlaying()
    {
        // This checks only the object's own flag, so an effect parked under an inactive parent
        // still reports true until Stop is called.
        return gameObject.activeSelf;
    }

    /// <summary>
    /// 呼び出すエフェクトの再生時間
    /// </summary>
    public float Length { get; set; }

    /// <summary>
    /// 指定色でエフェクトを再生する
    /// </summary>
    /// <param name="c">エフェクトの色</param>
    /// <returns>自分の参照</returns>
    public GameObject Play(Color c)
    {
        // The lookup is cached once found; with no BattleEffectColorChange the color is skipped
        // and the effect still plays.
        if (colorChange == null)
        {
            colorChange = GetComponent<BattleEffectColorChange>();
        }
        if (colorChange != null)
        {
            colorChange.SetColor(c);
        }
        Stop();
        gameObject.SetActive(true);
        return gameObject;
    }
    /// <summary>
    /// 色に変更を加えるコンポーネント
    /// </summary>
    public BattleEffectColorChange colorChange;
}
