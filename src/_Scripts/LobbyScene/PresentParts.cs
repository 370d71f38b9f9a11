/*
 * Displays one notice entry (icon from its first treasure, title, body text and publish date). On
 * tap, it passes the entry to the caller's callback, hides itself and raises PresentRecievedEvent
 * to LobbyController. PublishDateComparison sorts parts with the newest publish date first.
 */
using System;
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;

public class PresentParts : MonoBehaviour
{
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private Text Title;
    [SerializeField]
    private Text Caption;
    [SerializeField]
    private Text ExpirationDate;

    public class PresentEventArgs : EventArgs
    {
        public NoticeInventory NoticeInventory;
    }

    public event EventHandler PresentRecievedEvent;

    private bool enableButton;

    private Action<NoticeInventory> callback;

    private NoticeInventory noticeInventory;

    /// <summary>
    /// 表記非表記
    /// </summary>
    private void OnEnable()
    {

    }

    /// <summary>
    /// データをセット
    /// </summary>
    /// <param name="ni"></param>
    /// <param name="callback"></param>
    public void SetPats(NoticeInventory ni, Action<NoticeInventory> callback)
    {
        this.callback = callback;
        noticeInventory = ni;

        // Requires at least one treasure in the notice; an empty list throws before the title or
        // text are set.
        if (ni.Notice.NoticeTreasures[0].Sprite != null)
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = ni.Notice.NoticeTreasures[0].Sprite;
        }else{
            Icon.gameObject.SetActive(false);
        }

        Title.text = noticeInventory.Notice.Title;
        Caption.text = noticeInventory.Notice.Html;
        // The escaped slash stays a literal slash instead of the culture's date separator; an
        // invalid publish date shows dashes instead.
        ExpirationDate.text = noticeInventory.Notice.PublishDateValid ? noticeInventory.Notice.PublishDate.ToString(DateFormat) : InvalidDate;
        this.SetEnableButton();
    }

    private const string DateFormat = @"yyyy\/MM\/dd HH: mm";
    private const string InvalidDate = "----";

#region Button
    public void SetEnableButton(bool enable = true)
    {
        enableButton = enable;
    }

    /// <summary>
    /// メールを開く
    /// </summary>
    public void OnButton()
    {
        if (callback != null)
        {
            // The callback runs before the part is hidden and the event is raised.
            callback(noticeInventory);
        }
        if (this.gameObject != null)
        {
            SetEnableButton(false);
            // てんきょう通信箱削除
            gameObject.SetActive(false);
            PresentEventArgs args = new PresentEventArgs();
            args.NoticeInventory = noticeInventory;
            // The lobby handler is attached only for this one raise and removed right after, so it
            // receives only taps made through OnButton.
            PresentRecievedEvent += LobbyController.Instance.PresentRecievedHandler;
            PresentRecievedEvent(this, args);
            PresentRecievedEvent -= LobbyController.Instance.PresentRecievedHandler;
        }
    }
#endregion Button
    /// <summary>
    /// Null parts sort first. Between two parts, x later than y returns -1, so later dates come
    /// first; equal dates return 1.
    /// </summary>
    public static int PublishDateComparison(PresentParts x, PresentParts y)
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

        // 安定しないので+1に変更
        return x.noticeInventory.Notice.PublishDate <= y.noticeInventory.Notice.PublishDate ? 1 : -1;
    }
}
