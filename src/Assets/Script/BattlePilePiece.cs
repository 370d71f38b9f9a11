/*
 * One row of the pile-resolution board, showing a single entrant's played card, its speed marks
 * and point total, and sliding them in with a tween. SetAvatarImages must run once before SetData;
 * it clones each entrant's face under AvatarFace, and SetData then shows only the clone whose
 * index matches the avatar. Init records the row's order and moves the background, card image and
 * face to StartPos. GetPopTween slides these parts to the local origin and fades in the point text
 * and number base that SetData hid. UseNumBase is assigned only in SetData, so GetPopTween depends
 * on SetData having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Serialization;
using Unlight;
using TMPro;

public class BattlePilePiece : MonoBehaviour {
    [SerializeField]
    private Color PlayerColor;
    [SerializeField]
    private Image BG;

    [SerializeField]
    private RectTransform CharaImageT;  
    [SerializeField]
    private Image CharaImage;
    [SerializeField]
    private AspectRatioFitter CharaImageFitter;
    [SerializeField]
    private Transform AvatarFace;
    [SerializeField]
    private Text AvatarName;
    [SerializeField]
    private Transform StartPos;
    [SerializeField]
    private Image BattleNumBase;
    [SerializeField]
    private Image ArtifactNumBase;
    [SerializeField]
    private TextMeshProUGUI PointText;
    [SerializeField]
    private GameObject[] speedMarks;

    /// <summary>
    /// Set by SetData to either the battle or the artifact number base; GetPopTween fades in
    /// whichever was chosen.
    /// </summary>
    private Image UseNumBase;

    readonly string imageNameSuffix = "_b";

    private AvatarImage[] avatarImgs;

    public int PieceIndex { get { return pieceIndex; } }
    /// <summary>
    /// Order in which this piece joined the current pile, set by Init; BattlePileSolution uses it
    /// to break equal totals.
    /// </summary>
    private int pieceIndex;

    /// <summary>
    /// Local target that every part slides to in GetPopTween.
    /// </summary>
    Vector3 PoPPos = Vector3.zero;

    public void SetData(int avatarIdx, string spriteName, int speed, int point, bool isPurchase) {
        for (int i = 0; i < avatarImgs.Length; i++) {
            avatarImgs[i].gameObject.SetActive(avatarIdx == i);
        }

        // The local player's row gets PlayerColor; every other entrant's row is black.
        BG.color = avatarIdx == Unlight.Models.Game.Instance.MyIndex ? PlayerColor : Color.black;
        Debugger.LogRed(new object[] { "spname", spriteName });
        CharaImage.sprite = SpriteManager.Instance.GetSprite(spriteName + imageNameSuffix);
        Rect r = CharaImage.sprite.rect;
        // A 64x32 sprite gives an aspect ratio of 2, and SetNativeSize then sizes the image to the
        // sprite's pixels.
        CharaImageFitter.aspectRatio = r.width / r.height;
        CharaImage.SetNativeSize();
        PointText.text = point.ToString();
        // Fading over 0.001 s leaves the text effectively invisible until GetPopTween fades it
        // back to 1.
        PointText.DOFade(0, 0.001f);//ドット絵が透明度によってギザギザが強調されるので
        PointText.gameObject.SetActive(true);

        BattleNumBase.gameObject.SetActive(!isPurchase);
        ArtifactNumBase.gameObject.SetActive(isPurchase);
        UseNumBase = isPurchase ? ArtifactNumBase : BattleNumBase;
        UseNumBase.DOFade(0, 0.001f);

        AvatarName.text = Unlight.Models.Game.Instance.Entrant(avatarIdx).Name;

        // The first `speed` marks are shown; speed 3 with five marks shows marks 0 to 2, and zero
        // shows none.
        for(int i = 0; i < speedMarks.Length; ++i)
        {
             speedMarks[i].SetActive(i < speed);
        }

        ResetCharaImgPosition();
    }

    public void SetAvatarImages(EntrantUI entrantUI) {
        // Pooled pieces are reused, so the face clones are made only on the first call.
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


    public void ResetCharaImgPosition() {
        CharaImageT.transform.localPosition = StartPos.localPosition;
    }

    public void Init(int _piceIndex) {
        pieceIndex = _piceIndex;

        ResetCharaImgPosition();
        BG.transform.localPosition = StartPos.localPosition;
        AvatarFace.transform.localPosition = StartPos.localPosition;
    }

    /// <summary>
    /// キャラの画像、背景
    /// </summary>
    /// <returns></returns>
    public Tween GetPopTween()
    {
        Sequence tween = DOTween.Sequence();
        tween.AppendCallback(() => Sound.PlaySe(Sound.SE.CardDealShort1));

        // The background and card image slide during the first 0.05 s; the face, name, point text
        // and number base follow from 0.05 s, giving about 0.1 s in total.
        tween.Insert(0, BG.transform.DOLocalMove(PoPPos, 0.05f));
        tween.Insert(0, CharaImageT.transform.DOLocalMove(PoPPos, 0.05f));
        tween.Insert(0.05f, AvatarFace.DOLocalMove(PoPPos, 0.05f));
        tween.Insert(0.05f, AvatarName.transform.DOLocalMove(PoPPos, 0.05f));
        tween.Insert(0.05f, PointText.DOFade(1, 0.025f));
        tween.Insert(0.05f, UseNumBase.DOFade(1, 0.025f));

        return tween;
    }

}
