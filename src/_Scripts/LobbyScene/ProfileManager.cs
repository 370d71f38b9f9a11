/*
 * Fills the profile panel with the current avatar's name, level and rank gauge, plus one
 * ProfileParts row for each character ID the avatar uses. Close destroys those rows and hides the
 * panel, so the next Open starts from an empty partsBox.
 */
using System.Collections.Generic;
using Unlight;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ProfileManager : MonoBehaviour
{
    [SerializeField]
    private Text avatarName;
    [SerializeField]
    private Text rankNum;
    [SerializeField]
    private RectTransform rankGauge;
    [SerializeField]
    private ProfileParts profilePartsPref;
    [SerializeField]
    private Transform partsBox;

    [SerializeField]
    private float rankGaugeWidth = 417f;

    private void Start()
    {
    }

    public void Open()
    {
        var avatar = Unlight.Models.Player.Instance.Avatar;

        avatarName.text = avatar.Name;
        rankNum.text = avatar.Level.ToString();
        var s = rankGauge.sizeDelta;
        // The width scales with Exp over the table entry for the current level; for example, Exp
        // 50 against 200 gives 417 * 50 / 200 = 104.25.
        s.x = rankGaugeWidth * avatar.Exp / Unlight.Const.RankPointTable[avatar.Level];
        rankGauge.sizeDelta = s;

        CreateCharaParts(avatar.GetUsedCharacterIDList());

        this.gameObject.SetActive(true);
    }

    private void CreateCharaParts(int[] charaIDs)
    {
        for (int i = 0; i < charaIDs.Length; i++)
        {
            GameObject parts = Instantiate(profilePartsPref).gameObject;
            parts.GetComponent<ProfileParts>().SetChara(charaIDs[i]);
            // Passing false keeps the prefab's local layout, not its world position, under
            // partsBox.
            parts.transform.SetParent(partsBox, false);
        }
    }

    /// <summary>
    /// プロフィールを閉じる
    /// </summary>
    public void Close()
    {
        // Destroy takes effect at the end of the frame, so the rows are gathered first and stay
        // children until then.
        var listDelete = new List<Transform>();

        for(int i = 0; i < partsBox.childCount; i++)
        {
            listDelete.Add(partsBox.GetChild(i));
        }

        // 削除
        for (int i = 0; i < listDelete.Count; i++)
        {
            GameObject.Destroy(listDelete[i].gameObject);
        }

        this.gameObject.SetActive(false);
    }
}
