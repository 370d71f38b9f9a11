/*
 * Plays background music and sound effects through two AudioSources on a lazily created,
 * scene-persistent object, looking clips up by name in one dictionary. Clips come from asset
 * bundles fetched relative to a base URL, so SetABURL must be called before SetABHashSets starts
 * the loading coroutine. A BGM request records its name even when the clip is not loaded yet, and
 * the coroutine plays that name again once all bundles are read. Effects with no loaded clip are
 * skipped, and volumes start from saved options and change through the static setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Unlight.Models;

/// <summary>
/// BGMとSEの再生。クリップはアセットバンドル(bgm/, se/)から読み、クリップ名は列挙子の名前。
/// 音量はオプション(OptionInfo)の保存値。
/// </summary>
public class Sound : MonoBehaviour
{
    /// <summary>
    /// Enum names must match clip names in the bundles, because playback looks clips up by
    /// ToString().
    /// </summary>
    public enum BGM
    {
        Title,
        Lobby,
        DeckSelect,
        DeckEdit,
        Match,
        DarkRoom,
        Boss,
    }

    public enum SE
    {
        Button1,
        Button2,
        Select1,
        Select2,
        Select3,
        Select4,
        Beep2,
        CardCut1,
        CardDeal1,
        CardDeal2,
        CardDealShort1,
        CardDealShort2,
        CardDealShort3,
        CardSteal1,
        CardSteal2,
        Dice,
        PointUp,
        Popup,
        ResultWin1,
        ResultLose1,
        ResultLose2,
        Shooting1,
        Slash,
        Unlock,
    }

    private static Sound instance;

    /// <summary>
    /// Keyed by clip name; a later clip with the same name replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    private AudioSource bgmSource;
    private AudioSource seSource;
    private string abURL = string.Empty;
    /// <summary>
    /// Last requested BGM name; null means none is requested or music was stopped.
    /// </summary>
    private string bgmName;

    public static Sound GetInstance()
    {
        if (instance == null)
        {
            var go = new GameObject(nameof(Sound));
            DontDestroyObject.Set(go);
            instance = go.AddComponent<Sound>();
        }
        return instance;
    }

    void Awake()
    {
        // Awake runs inside AddComponent, so both sources exist and carry the saved volumes before
        // GetInstance returns.
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
        seSource = gameObject.AddComponent<AudioSource>();
        var option = OptionManager.GetOptionInfo();
        bgmSource.volume = option.VolumeBGM;
        seSource.volume = option.VolumeSE;
    }

    public void SetABURL(string url)
    {
        abURL = url;
    }

    /// <summary>
    /// サウンドのアセットバンドルからクリップを読み込む
    /// </summary>
    public void SetABHashSets(ABHashSet[] sets)
    {
        StartCoroutine(LoadClips(sets));
    }

    private IEnumerator LoadClips(ABHashSet[] sets)
    {
        foreach (var set in sets)
        {
            // The hash lets Unity's cache reuse a bundle already downloaded with that hash, and a
            // crc of 0 skips the checksum test.
            UnityWebRequest request = UnityWebRequest.GetAssetBundle(Path.Combine(abURL, set.path), set.hash, 0);
            AsyncOperation ao = request.SendWebRequest();
            // Yields once per frame until the download finishes.
            while (!ao.isDone)
            {
                yield return null;
            }
            var handler = (DownloadHandlerAssetBundle)request.downloadHandler;
            // A bundle that fails to load is logged and skipped, and loading goes on with the next
            // set.
            if (handler == null || handler.assetBundle == null)
            {
                Debugger.LogAlert("Sound: no bundle", set.path);
                continue;
            }
            foreach (var o in handler.assetBundle.LoadAllAssets())
            {
                var clip = o as AudioClip;
                if (clip != null)
                {
                    clips[clip.name] = clip;
                }
            }
            // Unload(false) frees the bundle while the clips already taken from it stay usable.
            handler.assetBundle.Unload(false);
        }
        // 読み込み前に指定されたBGMを鳴らす
        if (bgmName != null)
        {
            Play(bgmName, true);
        }
    }

    private void Play(string name, bool restart)
    {
        // Without restart, asking for the track that is already playing does nothing, so PlayBgm
        // always starts over while SwitchBgm keeps a running track going.
        if (!restart && bgmName == name && bgmSource.isPlaying)
        {
            return;
        }
        bgmName = name;
        AudioClip clip;
        // When the clip is missing, the source gets a null clip and plays nothing, yet bgmName
        // still records the request for the replay after loading.
        clips.TryGetValue(name, out clip);
        bgmSource.clip = clip;
        bgmSource.Play();
        Debugger.Log("Sound: BGM", name, clip != null ? "playing" : "waiting for its clip");
    }

    public static void PlayBgm(BGM bgm)
    {
        GetInstance().Play(bgm.ToString(), true);
    }

    public static void SwitchBgm(BGM bgm)
    {
        GetInstance().Play(bgm.ToString(), false);
    }

    /// <summary>
    /// ステージのBGM (ステージのアセットバンドル名のクリップ)
    /// </summary>
    public static void SwitchBgm(int stageId)
    {
        // A stage's track is the clip named after that stage's asset bundle name.
        GetInstance().Play(Stage.ID(stageId).AbName, false);
    }

    public static void StopBgm()
    {
        var s = GetInstance();
        // Clearing the name keeps the loading coroutine from starting the track once bundles
        // finish.
        s.bgmName = null;
        s.bgmSource.Stop();
    }

    public static void PlaySe(SE se)
    {
        PlaySe(se, -1);
    }

    /// <summary>
    /// SEを鳴らす (channelは重ねて鳴らすための番号、-1は指定なし)
    /// </summary>
    public static void PlaySe(SE se, int channel)
    {
        var s = GetInstance();
        AudioClip clip;
        // Effects whose clip isn't loaded are dropped, not queued; PlayOneShot lets several
        // effects overlap on the one source.
        if (s.clips.TryGetValue(se.ToString(), out clip))
        {
            s.seSource.PlayOneShot(clip);
        }
    }

    public static void ChangeVolumeBGM(float volume)
    {
        GetInstance().bgmSource.volume = volume;
    }

    public static void ChangeVolumeSE(float volume)
    {
        GetInstance().seSource.volume = volume;
    }
}
