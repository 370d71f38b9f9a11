using UnityEngine.UI;
using UnityEngine;
using Unlight.Models;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// お知らせのコントローラ
/// </summary>
public class NoticeManager : MonoBehaviour
{
    /// <summary>
    /// 選択画面
    /// </summary>
    [SerializeField]
    private GameObject noticeSelect;

    /// <summary>
    /// スクロールバー
    /// </summary>
    [SerializeField]
    private Scrollbar scrollbar;

    /// <summary>
    /// スクロールレクトの親
    /// </summary>
    [SerializeField]
    private Transform content;

    /// <summary>
    /// ボタンをインスタンスするもの
    /// </summary>
    [SerializeField]
    private NoticeParts noticePartsPref;

    /// <summary>
    /// バッジ
    /// </summary>
    [SerializeField]
    private GameObject badge;

    /// <summary>
    /// 未読数
    /// </summary>
    [SerializeField]
    private Text badgeNum;

    [SerializeField]
    private GameObject readNotice;

    [SerializeField]
    private Text readTitle;

    [SerializeField]
    private Text readMain;

    [SerializeField]
    private Button readButton;


    /// <summary>
    /// プレイヤー
    /// </summary>
    private Player player;

    private Notice readingNotice;

    private TextAsset textAsset;


    /// <summary>
    /// 未読数
    /// </summary>
    private int newCount;

    [SerializeField]
    private NoticeRead noticeRead;
    
    private static bool firstView = true;

    private System.Collections.IEnumerator Start()
    {
        player = Player.Instance;

        badge.SetActive(false);
        readNotice.SetActive(false);
        noticeSelect.SetActive(false);
        Debugger.Log(player.GetState());
        yield return player.GetState() != PlayerState.AvatarReady;
        Debugger.Log(player.GetState());
        SetNoticeData();

        if (firstView)
        {
            if (newCount != 0)
            {
                OpenNotice();
            }
            firstView = false;
        }
    }

    public void SetNoticeData()
    {
        ResetContent();

        int count = player.NewsNoticeCount;

        this.newCount = 0;

        Debugger.LogYellow(count);

        List<NoticeParts> parts = new List<NoticeParts>();

        for (int i = 0; i < count; i++)
        {
            NoticeParts np = Instantiate(noticePartsPref);
            np.SetPats(player.GetNewsNotice(i), Select);
            parts.Add(np);
            if (player.GetNewsNotice(i).Readed == 0)
            {
                this.newCount++;
            }
            
        }

        parts.Sort(NoticeParts.PublishDateComparison);

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].transform.SetParent(content, false);
        }

        badge.SetActive(newCount != 0);
        badgeNum.text = newCount.ToString();
    }

    /// <summary>
    /// ニュースの初期設定
    /// </summary>
    private void ResetContent()
    {
        if (content.childCount != 0)
        {
            List<Transform> transforms = new List<Transform>();
            for (int i = 0; i < content.childCount; i++)
            {
                transforms.Add(content.GetChild(i));
            }

            for (int i = 0; i < transforms.Count; i++)
            {
                GameObject.Destroy(transforms[i].gameObject);
            }
        }
    }

    /// <summary>
    /// 選択したニュースパーツのセット
    /// </summary>
    /// <param name="ni"></param>
    private void Select(NoticeInventory ni)
    {
        readingNotice = ni.Notice;
        readTitle.text = readingNotice.Title;
        readMain.text = readingNotice.Html;
        readButton.interactable = false;
        readNotice.SetActive(true);

        if (ni.Readed == 0)
        {
            LobbyController.Instance.ReadNoice(ni.InventoryID, 0);
            ni.UpdateNoticeReaded(1);
        }

        this.noticeRead.LoadWWWImage(readingNotice.Img);
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void OpenNotice()
    {
        Sound.PlaySe(Sound.SE.Select4);

        noticeSelect.SetActive(true);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void CloseNotice()
    {
        Sound.PlaySe(Sound.SE.Select3);

        readNotice.SetActive(false);
        noticeSelect.SetActive(false);

    }

    public void OnReadedButton()
    {
        Sound.PlaySe(Sound.SE.Select4);

        readNotice.SetActive(false);
        this.readingNotice = null;
        SetNoticeData();
    }

    private void Update()
    {
        if (readNotice.activeSelf && !readButton.interactable)
        {
            this.readButton.interactable = true;
        }
    }

    /// <summary>
    /// URLをHTMLでで開く場合のHTMLを生成
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private string CreateHTML4WebView(string url)
    {
        string strings = string.Empty;
        strings += "<html>\n";
        strings += "\t<head>\n";
        strings += "\t\t<style type='text/css'>\n";
        strings += "\t\thtml{\n";
        strings += "\t\t\theight: 100%;\n";
        strings += "\t\t\twidth: 100%;\n";
        strings += "\t\t}\n";
        strings += "\t\tbody{\n";
        strings += "\t\t\tmargin: 0;\n";
        strings += "\t\t\theight: 100%;\n";
        strings += "\t\t\twidth: 100%;\n";
        strings += "\t\t}\n";
        strings += "\t\t</style>\n";
        strings += "\t</head>\n";
        strings += "\t<head>\n";
        strings += "\t\t<iframe src='" + url + "'width=100% height=100% style='overflow-y:auto;'></iframe>\n";
        strings += "\t<head>\n";
        strings += "</html>\n";

        return strings;
    }
}
