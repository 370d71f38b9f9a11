/*
 * Plays battle effects under this object by borrowing one effect per type from the
 * BattleEffectManager singleton and caching it in a dictionary. Play and stop calls are wrapped in
 * DOTween sequences so callers can chain them. GetEffect is the single point of access: it creates
 * the dictionary on first use, and the first time a type is requested it borrows, reparents and
 * deactivates an effect. RestitutionEffect hands every cached effect back to the manager and drops
 * the dictionary, so the next request borrows afresh.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class BattleEffectPlayer : MonoBehaviour {

    private Dictionary<BattleEffectManager.EffectType, BattleEffect> effects;
    /// <summary>
    /// With bCreate false an unknown type yields null instead of borrowing a new effect.
    /// </summary>
    private BattleEffect GetEffect(BattleEffectManager.EffectType eType, bool bCreate = true)
    {

        BattleEffect ret = null;
        if (effects == null) {
            //Dictionaryの初期化
            effects = new Dictionary<BattleEffectManager.EffectType, BattleEffect>();
        }

        if (effects.ContainsKey(eType))
        {
            ret = effects[eType];
        }
        else if (bCreate) {
            effects.Add(eType, BattleEffectManager.Instance.GetFreeEffect(eType));
            // Passing false keeps the effect's local position, rotation and scale, so it sits
            // relative to this player rather than where it was in the world.
            effects[eType].transform.SetParent(this.transform, false);
            effects[eType].gameObject.SetActive(false);
            ret = effects[eType];
        }
        return ret;
    }

    public Tween GetPlayTween(BattleEffectManager.EffectType eType, Color c, bool noWait = false)
    {
        Sequence tween = DOTween.Sequence();
        tween.AppendCallback(() => Play(eType,c));
        //Lengthの長さ分だけ待機
        if (!noWait) tween.AppendInterval(GetEffect(eType).Length); 

        return tween;
    }

    public Tween GetPlayTween(BattleEffectManager.EffectType eType,  bool noWait = false)
    {
        Sequence tween = DOTween.Sequence();
        tween.AppendCallback(() => Play(eType));
        //Lengthの長さ分だけ待機
        if (!noWait) tween.AppendInterval(GetEffect(eType).Length);

        return tween;
    }

    public Tween GetStopTween(BattleEffectManager.EffectType eType)
    {
        Sequence tween = DOTween.Sequence();
        // No interval follows, so the sequence completes as soon as Stop has been called.
        tween.AppendCallback(() => Stop(eType));
        return tween;
    }

    GameObject Play(BattleEffectManager.EffectType eType, Color c)
    {
        return GetEffect(eType).Play(c);
    }

    GameObject Play(BattleEffectManager.EffectType eType)
    {
        return GetEffect(eType).Play();
    }

    GameObject Stop(BattleEffectManager.EffectType eType)
    {
        return GetEffect(eType).Stop();
    }

    public bool IsPlaying(BattleEffectManager.EffectType eType)
    {
        // False here means a status query never borrows an effect; a type never played reports not
        // playing.
        BattleEffect battleEffect = GetEffect(eType, false);
        return battleEffect != null && battleEffect.IsPlaying();
    }

    public void RestitutionEffect()
    {
        if (effects == null) return;
        foreach (var eType in effects.Keys){
            BattleEffectManager.Instance.RestitutionEffect(effects[eType]);
        }
        // The dictionary is set to null after clearing, so the next GetEffect builds a fresh one.
        effects.Clear();
        effects = null;
    }
}
