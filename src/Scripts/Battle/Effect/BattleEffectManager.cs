/*
 * Keeps one shared manager that maps each EffectType to a prefab and recycles instantiated effects
 * through per-type pools. The first access to Instance finds or loads the manager and builds the
 * prefab list. GetFreeEffect then hands out a pooled instance or instantiates a new one, and
 * RestitutionEffect parks an instance under a hidden pool object so the next request for that type
 * can reuse it. The enum order, the order of the prefab list and the size of the pool array must
 * agree, because the enum value is used directly as an index into both.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class BattleEffectManager.
/// </summary>
public class BattleEffectManager : MonoBehaviour
{
    /// <summary>
    /// 再生するためのID
    /// </summary>
    public enum EffectType
    {
        /// <summary>
        /// モンスタを倒して評価トークンが涌き出る演出
        /// </summary>
        DefeatMonster,

        /// <summary>
        /// モンスタを討伐してカードが登場してゲットする演出
        /// </summary>
        GetCard,

        CanDropCard,

        CanDrop,

        /// <summary>
        /// ダメージ判定の剣エフェクト
        /// </summary>
        DamageSword,

        /// <summary>
        /// ダメージ判定の銃エフェクト
        /// </summary>
        DamageGun,

        /// <summary>
        /// 自分の死亡演出
        /// </summary>
        DeadSelf,

        /// <summary>
        /// 誰かの死亡演出
        /// </summary>
        DeadOther,

        /// <summary>
        /// モンスター被ダメ１
        /// </summary>
        DamageMonster1,

        /// <summary>
        /// モンスター被ダメ２
        /// </summary>
        DamageMonster2,

        /// <summary>
        /// モンスターが弱って魂が出てきて周りを回る演出
        /// </summary>
        MonsterSoul,

        GetPurchase,

        /// <summary>
        /// 勝利点が付与されたときのエフェクト
        /// </summary>
        PointUpA,

        PointUpB,
        PointUpC,
        PointUpD,

        /// <summary>
        /// HPが回復したときのエフェクト
        /// </summary>
        HPHealA,

        HPHealB,
        HPHealC,
        HPHealD,

        /// <summary>
        /// モンスター死亡演出の再生
        /// </summary>
        DeadMonsS,

        DeadMonsM,
        DeadMonsMBoss,

        DeadMonsL,

        /// <summary>
        /// 他人のお宝ゲットのイラスト演出の再生
        /// </summary>
        OtherGetArtifactFig,

        /// <summary>
        /// 他人のお宝ゲットのUI演出の再生
        /// </summary>
        OtherGetArtifactUI,

        /// <summary>
        /// モンスターに色を付けるエフェクトの再生
        /// </summary>
        ColorOnS,

        ColorOnM,
        ColorOnL,

        /// <summary>
        /// 山札が開くエフェクトの再生
        /// </summary>
        OpenPileS,

        OpenPileM,
        OpenPileL,

        MonsterLightS,

        MonsterLightM,
        MonsterLightL,

        DroppableCard,

        /// <summary>
        /// チュートリアルのタップカードを強調するエフェクト
        /// </summary>
        TutorialTap,

        /// <summary>
        /// チュートリアルのドロップされたカードを強調するエフェクト
        /// </summary>
        TutorialCard,

        /// <summary>
        /// ステージクリア演出１
        /// </summary>
        StageClear1,

        /// <summary>
        /// ステージクリア演出２
        /// </summary>
        StageClear2,


        BossPop,

        /// <summary>
        /// Count must stay last: its value, 41 here, sizes the pool array in CreatePool, and each
        /// real type needs its prefab added at the same position in effectPrefab.
        /// </summary>
        Count,
    }

    /// <summary>
    /// インスタンス
    /// </summary>
    static BattleEffectManager instance;

    /// <summary>
    /// エフェクトをプールする親
    /// </summary>
    private Transform pool;

    /// <summary>
    /// These prefab fields are filled through serialization; their declaration order does not
    /// matter, only the order of the Add calls in CreatePool does.
    /// </summary>
    [SerializeField, AddName("0")]
    private GameObject defeatMonsterEffect;

    [SerializeField, AddName("1")]
    private GameObject getCardEffect;

    [SerializeField, AddName("6a1")]
    private GameObject canDropCardEffect;

    [SerializeField, AddName("6a2")]
    private GameObject canDropEffect;

    [SerializeField, AddName("8")]
    private GameObject damageSwordEffect;

    [SerializeField, AddName("9")]
    private GameObject damageGunEffect;

    [SerializeField, AddName("10")]
    private GameObject deadSelfEffect;

    [SerializeField, AddName("11")]
    private GameObject deadOtherEffect;

    [SerializeField, AddName("19a")]
    private GameObject damageMonsterEffect1;

    [SerializeField, AddName("19b")]
    private GameObject damageMonsterEffect2;

    [SerializeField, AddName("20")]
    private GameObject monsterSoulEffect;

    [SerializeField, AddName("21")]
    private GameObject purchaseEffect;

    [SerializeField, AddName("25a")]
    private GameObject pointUpAEffect;

    [SerializeField, AddName("25b")]
    private GameObject pointUpBEffect;

    [SerializeField, AddName("25c")]
    private GameObject pointUpCEffect;

    [SerializeField, AddName("25d")]
    private GameObject pointUpDEffect;

    [SerializeField, AddName("21a")]
    private GameObject hpHealAEffect;

    [SerializeField, AddName("21b")]
    private GameObject hpHealBEffect;

    [SerializeField, AddName("21c")]
    private GameObject hpHealCEffect;

    [SerializeField, AddName("21d")]
    private GameObject hpHealDEffect;

    [SerializeField, AddName("22a")]
    private GameObject deadMonsterSEffect;

    [SerializeField, AddName("22b")]
    private GameObject deadMonsterMEffect;

    [SerializeField, AddName("22b_boss")]
    private GameObject deadMonsterMBossEffect;

    [SerializeField, AddName("22c")]
    private GameObject deadMonsterLEffect;

    [SerializeField, AddName("24a")]
    private GameObject otherGetArtifactFigEffect;

    [SerializeField, AddName("24b")]
    private GameObject otherGetArtifactUIEffect;

    [SerializeField, AddName("mon1a")]
    private GameObject colorOnMonsterSEffect;

    [SerializeField, AddName("mon1b")]
    private GameObject colorOnMonsterMEffect;

    [SerializeField, AddName("mon1c")]
    private GameObject colorOnMonsterLEffect;

    [SerializeField, AddName("mon2a")]
    private GameObject openPileSEffect;

    [SerializeField, AddName("mon2b")]
    private GameObject openPileMEffect;

    [SerializeField, AddName("mon2c")]
    private GameObject openPileLEffect;

    [SerializeField, AddName("lighta")]
    private GameObject monsterLightSEffect;

    [SerializeField, AddName("lightb")]
    private GameObject monsterLightMEffect;

    [SerializeField, AddName("lightc")]
    private GameObject monsterLightLEffect;

    [SerializeField, AddName("dropcard")]
    private GameObject droppableCardEffect;

    [SerializeField, AddName("tutorialA")]
    private GameObject tutorialAEffect;

    [SerializeField, AddName("tutorialB")]
    private GameObject tutorialBEffect;

    [SerializeField, AddName("stageclear1")]
    private GameObject stageclear1Effect;

    [SerializeField, AddName("stageclear2")]
    private GameObject stageclear2Effect;


	[SerializeField, AddName("boss")]
	private GameObject bossPopEffect;


    /// <summary>
    /// プレハブリスト
    /// </summary>
    private List<GameObject> effectPrefab;

    // エフェクトのプール
    List<BattleEffect>[] effectPools;

    /// <summary>
    /// BattleEffectManagerのインスタンスを取得する。
    /// </summary>
    public static BattleEffectManager Instance
    {
        get
        {
            // The first access does the full setup in GetInstance, including building the prefab
            // list; later accesses return the cached reference.
            if (instance == null) instance = GetInstance();
            return instance;
        }
    }

    /// <summary>
    /// BattleEffectManagerのインスタンスを獲得する
    /// </summary>
    /// <returns>この参照</returns>
    private static BattleEffectManager GetInstance()
    {
        BattleEffectManager effectMap = null;

        // Reuses a scene object named BattleEffectManager if it carries this component; otherwise
        // instantiates the prefab loaded from Resources at Prefabs/BattleEffectManager.
        var effectManager = GameObject.Find("BattleEffectManager");
        if (effectManager != null)
        {
            effectMap = effectManager.GetComponent<BattleEffectManager>();
        }

        if (effectMap == null)
        {
            effectMap = Instantiate(Resources.Load<BattleEffectManager>("Prefabs/BattleEffectManager"));
        }

        // Renaming drops the (Clone) suffix Unity gives an instantiated copy, so later
        // GameObject.Find lookups by this name still match.
        effectMap.name = "BattleEffectManager";
        // Reuses an existing BattleEffectPool object or creates one, then nests it under the
        // manager.
        effectMap.pool = (GameObject.Find("BattleEffectPool") ?? new GameObject("BattleEffectPool")).transform;
        effectMap.pool.SetParent(effectMap.transform);
        // Deactivating the pool object hides every effect parented under it while idle, whatever
        // that effect's own active flag is.
        effectMap.pool.gameObject.SetActive(false);
        // CreatePool must run before any GetFreeEffect call, since that method indexes effectPools
        // and effectPrefab.
        effectMap.CreatePool();
        DontDestroyObject.Set(effectMap.gameObject);

        return effectMap;
    }

    /// <summary>
    /// スタート時に呼ばれる関数です
    /// </summary>
    void Start()
    {
        // Start only removes a copy when Instance has already been resolved to a different
        // manager; a copy that starts before any Instance access is kept.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// プールを作成する
    /// </summary>
    private void CreatePool()
    {
        // One pool slot per type; the lists themselves are created lazily in GetFreeEffect.
        effectPools = new List<BattleEffect>[(int)EffectType.Count];
        effectPrefab = new List<GameObject>();

        // The Add order must match EffectType exactly: position N holds the prefab for enum value
        // N, e.g. index 13 is pointUpBEffect, serving PointUpB whose value is 13.
        effectPrefab.Add(defeatMonsterEffect);
        effectPrefab.Add(getCardEffect);
        effectPrefab.Add(canDropCardEffect);
        effectPrefab.Add(canDropEffect);
        effectPrefab.Add(damageSwordEffect);
        effectPrefab.Add(damageGunEffect);
        effectPrefab.Add(deadSelfEffect);
        effectPrefab.Add(deadOtherEffect);
        effectPrefab.Add(damageMonsterEffect1);
        effectPrefab.Add(damageMonsterEffect2);
        effectPrefab.Add(monsterSoulEffect);
        effectPrefab.Add(purchaseEffect);
        effectPrefab.Add(pointUpAEffect);
        effectPrefab.Add(pointUpBEffect);
        effectPrefab.Add(pointUpCEffect);
        effectPrefab.Add(pointUpDEffect);
        effectPrefab.Add(hpHealAEffect);
        effectPrefab.Add(hpHealBEffect);
        effectPrefab.Add(hpHealCEffect);
        effectPrefab.Add(hpHealDEffect);
        effectPrefab.Add(deadMonsterSEffect);
        effectPrefab.Add(deadMonsterMEffect);
        effectPrefab.Add(deadMonsterMBossEffect);
        effectPrefab.Add(deadMonsterLEffect);
        effectPrefab.Add(otherGetArtifactFigEffect);
        effectPrefab.Add(otherGetArtifactUIEffect);
        effectPrefab.Add(colorOnMonsterSEffect);
        effectPrefab.Add(colorOnMonsterMEffect);
        effectPrefab.Add(colorOnMonsterLEffect);
        effectPrefab.Add(openPileSEffect);
        effectPrefab.Add(openPileMEffect);
        effectPrefab.Add(openPileLEffect);
        effectPrefab.Add(monsterLightSEffect);
        effectPrefab.Add(monsterLightMEffect);
        effectPrefab.Add(monsterLightLEffect);
        effectPrefab.Add(droppableCardEffect);
        effectPrefab.Add(tutorialAEffect);
        effectPrefab.Add(tutorialBEffect);
        effectPrefab.Add(stageclear1Effect);
        effectPrefab.Add(stageclear2Effect);
        // BossPop, value 40, is the last entry, so the list holds 41 prefabs, one for each type
        // below Count.
        effectPrefab.Add( bossPopEffect );
    }

    /// <summary>
    /// プールされているプレハブを取得する
    /// </summary>
    /// <param name="type">エフェクトの種類</param>
    /// <returns>エフェクト</returns>
    public BattleEffect GetFreeEffect(EffectType type)
    {
        // Takes the first idle instance of the type, creating one when the pool is empty, and
        // removes it from the pool so it is not handed out again until RestitutionEffect returns
        // it.
        var idx = (int)type;
        if (effectPools[idx] == null)
        {
            effectPools[idx] = new List<BattleEffect>();
        }
        if (effectPools[idx].Count == 0)
        {
            effectPools[idx].Add(createEffect(type));
        }
        BattleEffect free = effectPools[idx][0];
        effectPools[idx].RemoveAt(0);
        // Length is reset to 1 on every checkout so a value set by a previous user does not carry
        // over.
        free.Length = 1;

        return free;
    }
    /// <summary>
    /// エフェクトのプールを戻す
    /// </summary>
    /// <param name="effect">エフェクト</param>
    public void RestitutionEffect(BattleEffect effect)
    {
        if (effect == null)
        {
            return;
        }
        // The instance's own EffectType, set in createEffect, picks the pool it goes back to.
        // Parenting with worldPositionStays false keeps its local transform values, and the
        // inactive pool parent hides it.
        int idx = (int)effect.EffectType;
        effect.transform.SetParent(pool, false);
        effectPools[idx].Add(effect);
    }

    /// <summary>
    /// エフェクトの生成
    /// </summary>
    /// <param name="type">エフェクトの種類</param>
    /// <returns>エフェクト</returns>
    private BattleEffect createEffect(EffectType type)
    {
        int idx = (int)type;
        // Instantiates a fresh copy with no parent and attaches a BattleEffect that records its
        // type; the prefab itself stays untouched.
        var obj = Instantiate(effectPrefab[idx]);
        var com = obj.AddComponent<BattleEffect>();
        com.EffectType = type;
        return com;
    }
}
