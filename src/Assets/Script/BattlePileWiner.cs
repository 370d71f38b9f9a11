/*
 * Panel announcing a pile's winner: the winning entrant's face and name, the bonus number, and a
 * battle or auction caption. As with BattlePilePiece, SetAvatarImages clones every entrant's face
 * once, and SetData shows only the clone at the winner's index. GetPopTween plays a sound, puts
 * the background and bonus at StartPos and slides them to the origin, then holds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;
using Unlight;
using TMPro;

public class BattlePileWiner : MonoBehaviour {
    [SerializeField]
    private Transform BG;
    [SerializeField]
    private Transform Bonus;
    [SerializeField]
    private GameObject BattleInfo;
    [SerializeField]
    private GameObject AuctionInfo;

    [SerializeField]
    private Transform AvatarFace;
    [SerializeField]
    private Text AvatarName;
    [SerializeField]
    private TextMeshProUGUI BonusNum;
    [SerializeField]
    private Transform StartPos;

    readonly string imageNameSuffix = "_b";

    private AvatarImage[] avatarImgs;

    Vector3     PoPPos = Vector3.zero;

    EntrantUI EntrantUI;

    public void SetData(int winerAvatarIdx, int bonusPoint, bool isPurchase) {
        for (int i = 0; i < avatarImgs.Length; ++i) {
            avatarImgs[i].gameObject.SetActive(winerAvatarIdx == i);
        }

        BonusNum.text = bonusPoint.ToString();

        BattleInfo.gameObject.SetActive(!isPurchase);
        AuctionInfo.gameObject.SetActive(isPurchase);
        AvatarName.text = Unlight.Models.Game.Instance.Entrant(winerAvatarIdx).Name;

        // Init resets only the background; the bonus is returned to StartPos when GetPopTween
        // plays.
        Init();
    }

    public void SetAvatarImages(EntrantUI entrantUI) {
        this.EntrantUI = entrantUI;
        if (avatarImgs != null) {
            return;
        }

        avatarImgs = new AvatarImage[Unlight.Models.Game.Instance.EntrantNum];

        // Avatarを生成しておいて、部屋のアバターの状態に合わせて表示する画像を選択している。
        for (int i = 0; i < avatarImgs.Length; i++) {
            avatarImgs[i] = Object.Instantiate(entrantUI.GetEntrantAvatar(i).AvataInfoUI.AvatarFace);
            avatarImgs[i].transform.SetParent(AvatarFace, false);
            avatarImgs[i].transform.localPosition = Vector3.zero;
            avatarImgs[i].gameObject.SetActive(false);
        }
    }
    public void Init()
    {
        BG.transform.localPosition = StartPos.localPosition;
    }

    public Tween GetPopTween() {
        Sequence tween = DOTween.Sequence();

        tween.AppendCallback(() => Sound.PlaySe(Sound.SE.Unlock));

        // Positions are reset inside callbacks, so each playback starts from StartPos even if the
        // panel was left at the origin.
        tween.AppendCallback(() => BG.transform.localPosition = StartPos.localPosition);
        tween.AppendCallback(() => Bonus.transform.localPosition = StartPos.localPosition);
        tween.Append(BG.transform.DOLocalMove(PoPPos, 0.2f));

        // The background slides over 0 to 0.2 s and the bonus over 0.05 to 0.25 s. The one-second
        // hold then starts at 0.25 s, for about 1.25 s in total.
        tween.Insert(0.05f, Bonus.transform.DOLocalMove(PoPPos, 0.2f));

        tween.AppendInterval(1f);

        return tween;
    }
}
