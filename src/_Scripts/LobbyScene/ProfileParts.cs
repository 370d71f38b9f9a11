/*
 * Sets one profile row's name, level and experience gauge for a character ID, using the current
 * avatar's data.
 */
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ProfileParts : MonoBehaviour
{
    [SerializeField]
    private Text charaName;
    [SerializeField]
    private Text charaLv;
    [SerializeField]
    private RectTransform gauge;
    [SerializeField]
    private float gaugeWidth = 417f;

    public void SetChara(int id)
    {
        Unlight.Models.Avatar avatar = Unlight.Models.Player.Instance.Avatar;

        var name = ULConstant.Instance.CharacterNameSet[id];
        var lv = avatar.GetCharacterLv(id);
        var point = avatar.GetCharacterPoint(id);
        var lvMaxPoint = Unlight.Const.CharaLevelExpTable[lv];

        charaName.text = name;
        charaLv.text = lv.ToString();

        Vector2 size = gauge.sizeDelta;
        // The gauge is the share of the level's maximum points; for example, 30 of 120 gives 417 *
        // 30 / 120 = 104.25.
        size.x = gaugeWidth * point / lvMaxPoint;
        gauge.sizeDelta = size;
    }
}
