/*
 * Loads every master data table from JSON text assets and hands each array to its model's
 * InitData. It also derives the client build version from Player. Read wraps the array in ParamSet
 * because JsonUtility only parses an object at the top level.
 */
using System;
using UnityEngine;
using Unlight.Models;

/// <summary>
/// マスターデータ (Resources/MasterData/*ParamSet.json) を読み込んで各モデルを初期化する
/// </summary>
public class ConstLoader : MonoBehaviour
{
    /// <summary>
    /// クライアントのビルドバージョン (アセットのフォルダ名もこれで決まる)
    /// </summary>
    public Version BuildVersion
    {
        get
        {
            var p = Player.Instance;
            // With Player's fixed numbers this gives version 1.0.0.
            return new Version(p.ClientMajorVersion, p.ClientMinorVersion, p.ClientRevisionVersion);
        }
    }

    private static T[] Read<T>(string name)
    {
        var asset = Resources.Load<TextAsset>("MasterData/" + name);
        // A missing asset is logged as fatal and that model gets an empty array instead of
        // stopping the load. A file without Array also yields an empty array.
        if (asset == null)
        {
            Debugger.LogFatal("master data missing", name);
            return new T[0];
        }
        return JsonUtility.FromJson<ParamSet<T>>(asset.text).Array ?? new T[0];
    }

    [Serializable]
    private class ParamSet<T>
    {
        public int Version;
        public T[] Array;
    }

    /// <summary>
    /// 全マスターデータを読み込む
    /// </summary>
    public void Load()
    {
        Unlight.Models.Card.InitData(Read<CardParam>("CardParamSet"));
        Power.InitData(Read<PowerParam>("PowerParamSet"));
        Stage.InitData(Read<StageParam>("StageParamSet"));
        Talk.InitData(Read<TalkParam>("TalkParamSet"));
        Library.InitData(Read<LibraryParam>("LibraryParamSet"));
        Notice.InitData(Read<NoticeParam>("NoticeParamSet"));
        Achievement.InitData(Read<AchievementParam>("AchievementParamSet"));
        Unlight.Models.RealMoneyItem.InitData(Read<RealMoneyItemParam>("RealMoneyItemParamSet"));
        AvatarPart.InitData(Read<AvatarPartParam>("AvatarPartParamSet"));
    }
}
