/*
 * Builds the mission list panel. Start caches Player.Instance, hides the panel and calls
 * SetMissionData. SetMissionData destroys the old rows under content and creates one MissionParts
 * per achievement inventory. Each row gets Select as its callback, which asks LobbyController to
 * grant the reward by Id. The rows are sorted with the highest Id first and then parented.
 * RecieveAll presses every row's button, and OnReadedButton rebuilds the list. CreateHTML4WebView
 * builds an HTML page that frames a URL at full size.
 */
using UnityEngine.UI;
using UnityEngine;
using Unlight.Models;
using System.Collections.Generic;
using Unlight;

/// <summary>
/// ミッションのコントローラ
/// </summary>
public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// 選択画面
    /// </summary>
    [SerializeField]
    private GameObject missionSelect;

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
    private MissionParts missionPartsPref;

    /// <summary>
    /// プレイヤー
    /// </summary>
    private Player player;

    private List<MissionParts> missionPartsList = new List<MissionParts>();

    private TextAsset textAsset;

    /// <summary>
    /// 未読数
    /// </summary>
    private int newCount;

    private int himituCounter;

    private void Start()
    {
        player = Player.Instance;

        missionSelect.SetActive(false);

        SetMissionData();
    }

    public void RemoveMission(AchievementInventory ai)
    {
        player.RemoveAchievement(ai);

        UpdateBadgeCount();
    }

    public void SetMissionData()
    {
        ResetContent();
        // The list is emptied to match the rows just destroyed, so it only holds the rows built
        // below.
        missionPartsList.Clear();

        int rintCount = player.AchievementInventoriesCount;
        for (int i = 0; i < rintCount; i++)
        {
            MissionParts mp = Instantiate(missionPartsPref);
            mp.SetPats(player.GetMission(i), Select);
            missionPartsList.Add(mp);
            // newCount goes up by one for each row built and is not reset in this method.
            this.newCount++;
        }

        // With MissionParts.PublishDateComparison, rows with higher Ids come first.
        missionPartsList.Sort(MissionParts.PublishDateComparison);

        for (int i = 0; i < missionPartsList.Count; i++)
        {
            // Rows are parented after sorting, so their sibling order matches the sorted order.
            // Passing false keeps the prefab's local layout.
            missionPartsList[i].transform.SetParent(content, false);
        }
    }

    public void UpdateBadgeCount()
    {
        int count = player.AchievementInventoriesCount;
    }

    /// <summary>
    /// ミッションの初期設定
    /// </summary>
    private void ResetContent()
    {
        // Children are gathered before destroying. Destroy takes effect at the end of the frame,
        // so the old rows are still children while the new ones are added.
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
    /// 選択したミッションの報酬受け取り
    /// </summary>
    /// <param name="ai"></param>
    private void Select(AchievementInventory ai)
    {
        // Select receives the row's inventory and sends only its Id to the lobby.
        LobbyController.Instance.RecieveAchievementReward(ai.Id);
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void OpenMission()
    {
        Sound.PlaySe(Sound.SE.Select4);

        missionSelect.SetActive(true);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void CloseMission()
    {
        himituCounter = 0;
        Sound.PlaySe(Sound.SE.Select3);

        missionSelect.SetActive(false);
    }

    public void OnReadedButton()
    {
        Sound.PlaySe(Sound.SE.Select4);

        SetMissionData();


    }

    public void RecieveAll()
    {
        // Each OnButton checks completion itself, so only finished missions claim a reward.
        foreach (MissionParts mission in missionPartsList)
        {
            mission.OnButton();
        }
    }

    private void Update()
    {

    }

    /// <summary>
    /// URLをHTMLでで開く場合のHTMLを生成
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private string CreateHTML4WebView(string url)
    {
        // The URL is placed directly inside the iframe src attribute. The style makes html and
        // body fill the view with no margin.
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
