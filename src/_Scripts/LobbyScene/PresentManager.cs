using System.Collections.Generic;
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PresentManager : MonoBehaviour
{
    [SerializeField]
    private GameObject presentSelect;
    [SerializeField]
    private Scrollbar scrollbar;
    [SerializeField]
    private Transform content;
    [SerializeField]
    private PresentParts presentPartsPref;
    [SerializeField]
    private GameObject badge;
    [SerializeField]
    private Text badgeNum;

    private Player player;

    private List<PresentParts> presentPartsList = new List<PresentParts>();

    private Notice readingNotice;

    private TextAsset textAsset;

    private void Start()
    {
        Debugger.LogYellow("pre start");
        player = Player.Instance;
        badge.SetActive(false);
        presentSelect.SetActive(false);
        Debugger.LogYellow("pre start1", player.GetState());
        Debugger.LogYellow("pre start2");
        SetNoticeData();
    }

    /// <summary>
    /// プレゼントを削除する
    /// </summary>
    /// <param name="ni"></param>
    public void RemovePresent(NoticeInventory ni)
    {
        player.RemoveNotice(ni);
        UpdateBadgeCount();
    }

    /// <summary>
    /// てんきょう通信箱の設定
    /// </summary>
    public void SetNoticeData()
    {
        // Old rows are destroyed before rebuilding. Destroy takes effect at the end of the frame,
        // so the old children are still under content until then.
        ResetContent();
        presentPartsList = new List<PresentParts>();

        var presentCount = player.PresentNoticeCount;
        newCount = 0;
        Debugger.LogBlue("プレゼントカウント", presentCount);

        // newCount only counts notices with Readed == 0, and it is what the badge shows.
        for (var i = 0; i < presentCount; i++)
        {
            var parts = GameObject.Instantiate(presentPartsPref);
            parts.SetPats(player.GetPresentNotice(i), Select);
            presentPartsList.Add(parts);

            if (player.GetPresentNotice(i).Readed == 0)
            {
                newCount++;
            }
        }

        // 日付順にソートする
        presentPartsList.Sort(PresentParts.PublishDateComparison);

        // ソートした順にリストに格納する
        for (var n = 0; n < presentPartsList.Count; n++)
        {
            if (presentPartsList[n] != null)
            {
                // Sibling order follows the sorted list, so rows appear newest first.
                // worldPositionStays false keeps the prefab's local layout.
                presentPartsList[n].transform.SetParent(content, false);
            }
        }

        // 新着バッジ
        badge.SetActive(newCount == 0 ? false : true);
        badgeNum.text = newCount.ToString();
    }

    /// <summary>
    /// 新着バッジを更新する
    /// </summary>
    public void UpdateBadgeCount()
    {
        // Unlike SetNoticeData, this counts every present notice, read or not.
        var presentCount = player.PresentNoticeCount;
        badge.SetActive(presentCount == 0 ? false : true);
        badgeNum.text = presentCount.ToString();
    }

    /// <summary>
    /// メールリストを初期化
    /// </summary>
    private void ResetContent()
    {
        if (content.childCount != 0)
        {
            // All children are collected first and destroyed afterwards, so the index loop does
            // not run over a changing child list.
            var listDeleteObj = new List<Transform>();
            // とりあえずビューワーを全削除
            for (int i = 0; i < content.childCount; i++)
            {
                listDeleteObj.Add(content.GetChild(i));
            }

            for (int i = 0; i < listDeleteObj.Count; i++)
            {
                GameObject.Destroy(listDeleteObj[i].gameObject);
            }
        }
    }

    private int newCount;

    /// <summary>
    /// The server and local copy are marked read only on the first open. Later selections only
    /// update readingNotice.
    /// </summary>
    private void Select(NoticeInventory ni)
    {
        Debugger.LogBlue("ccccc", ni.InventoryID);
        readingNotice = ni.Notice;
        if (ni.Readed == 0)
        {
            Debugger.LogBlue("ccccc");
            LobbyController.Instance.ReadNoice(ni.InventoryID, 0);
            ni.UpdateNoticeReaded(1);
        }
    }

    /// <summary>
    /// プレゼント画面を開く
    /// </summary>
    public void OpenPresent()
    {
        Sound.PlaySe(Sound.SE.Select4, -1);
        presentSelect.SetActive(true);
        SetNoticeData();
    }

    /// <summary>
    /// プレゼント画面を閉じる
    /// </summary>
    public void ClosePresent()
    {
        Sound.PlaySe(Sound.SE.Select3, -1);
        presentSelect.SetActive(false);
    }

    /// <summary>
    /// 受け取ったボタン
    /// </summary>
    public void OnReadedButton()
    {
        Sound.PlaySe(Sound.SE.Select4, -1);
        readingNotice = null;

        SetNoticeData();
    }

    /// <summary>
    /// 全てのプレゼントを受け取る
    /// </summary>
    public void RecieveAll()
    {
        // OnButton hides each row but does not change presentPartsList, so the foreach stays
        // valid.
        foreach (var parts in presentPartsList)
        {
            Debugger.LogBlue("aaaaaaa");
            parts.OnButton();
        }
    }

    private void Update()
    {

    }

    #region Save

    /// <summary>
    /// html and body are set to 100% with no margin so that the iframe fills the whole view.
    /// </summary>
    private string CreateHTML4WebView(string url)
    {
        string html = string.Empty;
        html += "<html>\n";
        html += "\t<head>\n";
        html += "\t\t<style type='text/css'>\n";
        html += "\t\thtml{\n";
        html += "\t\t\theight: 100%;\n";
        html += "\t\t\twidth: 100%;\n";
        html += "\t\t}\n";
        html += "\t\tbody{\n";
        html += "\t\t\tmargin: 0;\n";
        html += "\t\t\theight: 100%;\n";
        html += "\t\t\twidth: 100%;\n";
        html += "\t\t}\n";
        html += "\t\t</style>\n";
        html += "\t</head>\n";
        html += "\t<head>\n";
        html += "\t\t<iframe src='" + url + "'width=100% height=100% style='overflow-y:auto;'></iframe>\n";
        html += "\t<head>\n";
        html += "</html>\n";

        return html;
    }

    #endregion Save
}
