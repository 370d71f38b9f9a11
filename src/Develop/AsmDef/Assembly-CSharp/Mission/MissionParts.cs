/*
 * One mission row built from an AchievementInventory. SetPats shows the first treasure's sprite as
 * the icon, plus the title, caption, progress text and fill bar. It enables the receive button
 * only when the progress equals the target. When complete, OnButton calls the owner's callback and
 * hides the row. It then raises MissionRecievedEvent with LobbyController's handler attached only
 * for that call. PublishDateComparison orders rows by inventory Id, highest first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Unlight;
using Unlight.Models;
using TMPro;

public class MissionParts : MonoBehaviour
{
    /// <summary>
    /// 表示する日付のフォーマット
    /// </summary>
    private const string DateFormat = @"yyyy\/MM\/dd HH: mm";

    /// <summary>
    /// 無効日付
    /// </summary>
    private const string InvalidDate = "----";


    [SerializeField]
    private Image Icon;

    /// <summary>
    /// タイトル
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI Title;

    /// <summary>
    /// キャプション
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI Caption;

    [SerializeField]
    private Text ExpirationDate;

    /// <summary>
    /// 進捗
    /// </summary>
    [SerializeField]
    private Text Progress;

    [SerializeField]
    private Image ProgressBarImage;

    /// <summary>
    /// ボタンの参照先
    /// </summary>
    [SerializeField]
    private Button ReceiveButton;

    /// <summary>
    /// アイコン画像
    /// </summary>
    [SerializeField]
    private Image IconImage;

    /// <summary>
    /// Carries the inventory whose reward was received to the event handler.
    /// </summary>
    public class MissionEventArgs : EventArgs
    {
        public AchievementInventory AchievementInventory;
    }

    public event EventHandler MissionRecievedEvent;

    private System.Action<AchievementInventory> callback;

    private Unlight.Models.AchievementInventory achievementInventory;

    private void OnEnable()
    {
    }

    /// <summary>
    /// ミッションのセット
    /// </summary>
    /// <param name="ai"></param>
    /// <param name="callback"></param>
    public void SetPats

        (AchievementInventory ai, System.Action<AchievementInventory> callback)

    {
        this.callback = callback;
        achievementInventory = ai;

        // Reads Treasures[0], so the achievement needs at least one treasure.
        if (ai.Achievement.Treasures[0].Sprite != null)
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = ai.Achievement.Treasures[0].Sprite;
        }
        else
        {
            Icon.gameObject.SetActive(false);
        }

        Title.text = achievementInventory.Achievement.Name;
        Caption.text = achievementInventory.Achievement.Caption;

        int progress = achievementInventory.Achievement.Pogress;
        int current = achievementInventory.Progress;

        Progress.text = current.ToString() + "/" + progress.ToString();

        // For example, 3 of 10 fills the bar to 0.3.
        ProgressBarImage.fillAmount = (float)current / (float)progress;

        // Needs exact equality, so a progress above the target leaves the button disabled.
        ReceiveButton.interactable = current == progress ;
    }

    /// <summary>
    /// ボタンを押した際の処理
    /// </summary>
    public void OnButton()
    {
        int progress = achievementInventory.Achievement.Pogress;
        int current = achievementInventory.Progress;

        // The same equality as in SetPats, so calls through RecieveAll skip unfinished missions.
        if (current == progress)
        {
            if (callback != null)
            {
                callback(achievementInventory);
            }

            //見た目だけ消す
            ReceiveButton.enabled = false;
            gameObject.SetActive(false);

            var eventArgs = new MissionEventArgs();

            eventArgs.AchievementInventory = achievementInventory;

            // The handler is added, fired and removed within one call, so it runs once per press
            // and subscriptions do not pile up.
            MissionRecievedEvent += LobbyController.Instance.AchievementRewardRecievedHandler;
            this.MissionRecievedEvent(this, eventArgs);
            this.MissionRecievedEvent -= LobbyController.Instance.AchievementRewardRecievedHandler;
        }
    }

    public static int PublishDateComparison(MissionParts x, MissionParts y)
    {
        if (x == null && y == null)
        {
            return 0;
        }
        if (x == null)
        {
            return -1;
        }
        if (y == null)
        {
            return 1;
        }
        // Returns 1 when x's Id is less than or equal to y's, which puts higher Ids first. Null
        // rows sort first. Equal Ids never give 0.
        return x.achievementInventory.Id <= y.achievementInventory.Id ? 1 : -1;
    }
}
