/*
 * Runs the options panel: BGM and SE volume sliders, a language dropdown and the account transfer
 * code. Volume settings live in one static OptionInfo shared by every OptionManager, loaded from
 * PlayerPrefs on first use and saved again on each slider change. Transfer code requests are
 * handed to MainController together with this component. OpenOption records the current language,
 * and CloseOption compares against it so that a language change sends the player back to the
 * title.
 */
using Unlight;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using I2.Loc;
using System;
using Unlight.Models;
using UnityEngine.Events;
using TextColor.Extensions;

public class OptionManager : MonoBehaviour
{
    // オプション管理
    [SerializeField]
    private GameObject optionSelect;
    // BGM音量調整スライダー
    [SerializeField]
    private Slider BGMTuner;
    // SE音量調整スライダー
    [SerializeField]
    private Slider SETuner;
    // 言語設定ドロップダウン
    [SerializeField]
    private Dropdown LangDropdown;
    // 移行取得ボタン
    [SerializeField]
    private Button button;
    // 移行取得文字
    [SerializeField]
    private Text text;
    // プレイヤーデータ
    private Player player;
    // 移行コード有効時間
    public DateTime ExpireDate;
    // オプションを開いた時の言語設定
    public int OpenTimeLang;

    // オプションデータ
    private static OptionInfo _optionInfo = null;
    /// <summary>
    /// Built on first access and kept for the rest of the process, so every OptionManager and
    /// GetOptionInfo share one object.
    /// </summary>
    private static OptionInfo optionInfo
    {
        get
        {
            if (_optionInfo == null)
            {
                _optionInfo = new OptionInfo().Init();
            }
            return _optionInfo;
        }
    }

    // 引き継ぎコード
    public string TransCode = string.Empty;
    // 引き継ぎコード入力フィールド
    public InputField inputField;

    private void Start()
    {
        player = Player.Instance;

        // オプションを初期化
        this.InitOption();
    }

    // ボリューム用フラグ
    private bool bValumeTap = false;
    private void Update()
    {
        // スライダー調整後は効果音を再生
        if (Input.GetMouseButtonUp(0))
        {
            // ChangeTuner sets bValumeTap when a slider change comes with a mouse press, so one
            // select sound plays on release rather than one per value change.
            if (this.bValumeTap)
            {
                Sound.PlaySe(Sound.SE.Select1, -1);
                this.bValumeTap = false;
            }
        }
    }

    /// <summary>
    /// オプションを初期化
    /// </summary>
    public void InitOption()
    {
        if (LangDropdown != null && LangDropdown != null)
        {
            // The dropdown index is used directly as the language number, so the dropdown's option
            // order must match that numbering.
            LangDropdown.value = Unlight.Models.Player.Instance.Lang;
        }
        if (BGMTuner != null)
        {
            BGMTuner.value = optionInfo.VolumeBGM;
        }
        if (SETuner != null)
        {
            SETuner.value = optionInfo.VolumeSE;
        }
        // TransCode is empty on a fresh component, so the code text is rebuilt only when a code
        // has already been received.
        if (TransCode.Length > 0)
        {
            this.SetTextTransCode();
        }
        // The panel starts hidden, and OpenOption shows it.
        this.optionSelect.SetActive(false);
    }

    /// <summary>
    /// オプションを開く
    /// </summary>
    public void OpenOption()
    {
        if (optionSelect == null)
        {
            return;
        }

        // Clearing the code on each open lets the button request a new one, and the previous code
        // is not shown again.
        this.TransCode = string.Empty;

        // 移行コードを取得ボタンを押せるように
        this.button.interactable = true;
        this.text.text = ScriptLocalization.Get("移行コード取得");

        optionSelect.SetActive(true);
        Sound.PlaySe(Sound.SE.Select4, -1);
        // 現在の言語を保持
        this.OpenTimeLang = Unlight.Models.Player.Instance.Lang;
    }

    /// <summary>
    /// オプションを閉じる
    /// </summary>
    public void CloseOption()
    {
        if (optionSelect != null)
        {
            optionSelect.SetActive(false);
            Sound.PlaySe(Sound.SE.Select3, -1);

            // ChangeLanguage can change Player.Lang while the panel is open; in that case the
            // alert's callback returns to the title.
            if (OpenTimeLang != Unlight.Models.Player.Instance.Lang)
            {
                Alerter.Instance.Show(ScriptLocalization.Get("言語切替のためにタイトルに戻ります"), MainController.Instance.GotoTitleFromError);
            }
        }
    }

    /// <summary>
    /// お問い合わせボタン
    /// </summary>
    public void OnInquiryButton()
    {
        Sound.PlaySe(Sound.SE.Button1, -1);
        Application.OpenURL(ScriptLocalization.Get("call_url"));
    }

    /// <summary>
    /// 引き継ぎコードを取得するボタン
    /// </summary>
    public void GetTransCode()
    {
        // The button is disabled before the request so that repeated taps do not send more
        // requests, and SetTextTransCode keeps it disabled once a code arrives.
        this.button.interactable = false;
        this.text.text = ScriptLocalization.Get("取得中");
        this.NewTransitionCode(Player.Instance.Password);
    }

    /// <summary>
    /// 移行コードを設定
    /// </summary>
    public void TransitionCode(string code, string expireTime)
    {
        // expireTime = UTC文字列
        expireTime = expireTime.Replace('-', '/');
        // Dashes become slashes and the UTC suffix is removed before parsing, so DateTime.Parse
        // sees a plain date and time; text it cannot parse throws FormatException.
        expireTime = expireTime.Replace("UTC", string.Empty);

        Debugger.LogYellow(expireTime);

        this.TransCode = code;
        // Parse leaves the Kind unspecified, and ToLocalTime treats an unspecified value as UTC,
        // so the shown expiry is converted to device time.
        this.ExpireDate = DateTime.Parse(expireTime);
        this.SetTextTransCode();
    }

    /// <summary>
    /// 引き継ぎコードを文字に設定
    /// </summary>
    private void SetTextTransCode()
    {
        this.button.interactable = false;
        this.text.text = this.TransCode + "\n";
        // The __TIME__ token in the localized text is replaced with the local expiry, and the
        // whole line is colored red.
        this.text.text += ScriptLocalization.Get("__TIME__まで有効").Replace("__TIME__", this.ExpireDate.ToLocalTime().ToString()).Red();
    }

    public void TransitionCodeOk(string pass, string name)
    {
        // The parameters arrive as pass then name, but SetData takes name then pass; the data is
        // saved before the typed code is passed on.
        Player.Instance.SetData(name, pass);
        Player.Instance.SaveData();

        this.SaveTrasitionCodeOk(this.inputField.text);
    }

    public void TransitionCodeFailed()
    {
        this.text.text = ScriptLocalization.Get("取得失敗");
    }

    public void NewTransitionCode(string pass)
    {
        MainController.Instance.NewTransitionCode(this, pass);
    }

    public void SetTransitionCode(string code)
    {
        MainController.Instance.SetTransitionCode(this, code);
    }

    public void SaveTrasitionCodeOk(string code)
    {
        // After MainController is notified, the alert's only action quits the app, so the user has
        // to launch it again.
        MainController.Instance.SaveTrasitionCodeOk(this, code);

        // アプリケーション再起動を促す
        Alerter.Instance.Show(ScriptLocalization.Get("データ移行"),
                              ScriptLocalization.Get("データ移行のためアプリを再起動してください。"),
                              () => { Application.Quit(); });
    }

    /// <summary>
    /// 引き継ぎボタン
    /// </summary>
    public void TransButton()
    {
        // Only an entry of exactly 10 characters is submitted; any other length is ignored with no
        // message.
        if (this.inputField.text.Length == 10)
        {
            var code = this.inputField.text;
            this.SetTransitionCode(code);
        }
    }

    public static OptionInfo GetOptionInfo()
    {
        return optionInfo;
    }

    /// <summary>
    /// ボリューム変更
    /// </summary>
    /// <param name="type"></param>
    public void ChangeTuner(string type)
    {
        Debugger.Log("ChangeTuner:" + type);

        switch (type)
        {
            case "BGM":
                // Stores the slider value in the shared OptionInfo and applies it to Sound at
                // once; types other than BGM and SE skip both steps but still save.
                OptionManager.optionInfo.VolumeBGM = BGMTuner.value;
                Sound.ChangeVolumeBGM(BGMTuner.value);
                break;
            case "SE":
                OptionManager.optionInfo.VolumeSE = SETuner.value;
                Sound.ChangeVolumeSE(SETuner.value);
                break;
        }

        // GetMouseButtonDown is true only in the frame the press began, so this marks a change
        // made by the first press, and Update plays the sound on release.
        if (Input.GetMouseButtonDown(0))
        {
            this.bValumeTap = true;
        }

        // Each call writes the full JSON to PlayerPrefs and calls Save, so dragging a slider saves
        // on every value change.
        optionInfo.ChangeSave();
    }


    /// <summary>
    /// 言語変更
    /// </summary>
    public void ChangeLanguage()
    {
        // The dropdown index is stored as the language number before MainController applies it.
        Unlight.Models.Player.Instance.SetLangInt(this.LangDropdown.value);
        MainController.Instance.ChangeLang();
    }
}

/// <summary>
/// オプション情報（アプリ終了時にも残したい設定）
/// </summary>
[SerializeField]
public class OptionInfo
{
    /// <summary>
    /// These defaults apply when PlayerPrefs has no saved options.
    /// </summary>
    public float VolumeBGM = 0.5f;
    public float VolumeSE = 0.5f;
    public int LangNum = 0;
    public string TransCode = string.Empty;
    public DateTime ExpireDate;
    public OptionInfo()
    {

    }

    /// <summary>
    /// オプションデータ初期化
    /// </summary>
    /// <returns></returns>
    public OptionInfo Init()
    {
        if (PlayerPrefs.HasKey("test_OptionInfo"))
        {
            string data = PlayerPrefs.GetString("test_OptionInfo");
            // Fields are copied one by one from the parsed JSON; LangNum is not restored from it
            // but taken from Player.Lang below.
            var info = JsonUtility.FromJson<OptionInfo>(data);
            VolumeBGM = info.VolumeBGM;
            VolumeSE = info.VolumeSE;
            TransCode = info.TransCode;
            ExpireDate = info.ExpireDate;
        }

        // オプションの初期化時にセーブされるように再保存
        this.ChangeSave();

        // LangNum is set after the save, so the JSON written during Init holds LangNum 0.
        this.LangNum = Unlight.Models.Player.Instance.Lang;
        return this;
    }

    /// <summary>
    /// オプションをセーブする
    /// </summary>
    public void ChangeSave()
    {
        var jsonData = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("test_OptionInfo", jsonData);
        PlayerPrefs.Save();
    }
}
