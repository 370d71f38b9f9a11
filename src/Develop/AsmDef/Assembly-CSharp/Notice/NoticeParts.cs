/*
 * One notice row that shows a notice's title, HTML body as caption, and publish date, or "----"
 * when the date is not valid. SetPats marks the row as new while the notice is unread. OnButton
 * passes the notice to the owner's callback and clears enableButton. PublishDateComparison sorts
 * newer notices first.
 */
using System;
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせパーツ
/// </summary>
public class NoticeParts : MonoBehaviour
{
    /// <summary>
    /// 表示する日付のフォーマット
    /// </summary>
    private const string DateFormat = @"yyyy\/MM\/dd HH: mm";

    /// <summary>
    /// 無効日付
    /// </summary>
    private const string InvalidDate = "----";

    /// <summary>
    /// 新しい画像
    /// </summary>
    [SerializeField]
    GameObject New;

    /// <summary>
    /// タイトル
    /// </summary>
    [SerializeField]
    private Text Title;

    /// <summary>
    /// キャプション
    /// </summary>
    [SerializeField]
    private Text Caption;

    /// <summary>
    /// 日付
    /// </summary>
    [SerializeField]
    private Text Date;

    /// <summary>
    /// Set true by SetPats and false after OnButton runs.
    /// </summary>
    bool enableButton;

    private System.Action<NoticeInventory> callback;

    private Unlight.Models.NoticeInventory noticeInventory;



    /// <summary>
    /// ニュースのセット
    /// </summary>
    /// <param name="ni"></param>
    /// <param name="callback"></param>
    public void SetPats

        (NoticeInventory ni, System.Action<NoticeInventory> callback)

    {
        this.callback = callback;
        noticeInventory = ni;

        Title.text = ni.Notice.Title;
        Caption.text = ni.Notice.Html;

        // 日付セット
        Date.text = ni.Notice.PublishDateValid ? ni.Notice.PublishDate.ToString(DateFormat) : InvalidDate;

        // 新規取得
        New.SetActive(ni.Readed == 0);

        SetEnableButton(true);
    }

    /// <summary>
    /// ボタンのセット有効のセット
    /// </summary>
    /// <param name="enable"></param>
    public void SetEnableButton(bool enable = true)
    {
        enableButton = enable;
    }

    /// <summary>
    /// ボタンを押した際の処理
    /// </summary>
    public void OnButton()
    {
        if (callback != null)
        {
            callback(noticeInventory);
        }

        // This runs even when no callback was set.
        SetEnableButton(false);
    }

    public static int PublishDateComparison(NoticeParts x, NoticeParts y)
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
        // A later date sorts first. Equal dates return 1 in both directions, never 0.
        return x.noticeInventory.Notice.PublishDate <= y.noticeInventory.Notice.PublishDate ? 1 : -1;
    }
}
