/*
 * One closet slot that shows a part's icon and a worn mark, and forwards tap, press and release
 * with its inventory ID to AvatarClosetController.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;

/// <summary>
/// クローゼットのパーツ1枠 (アイコンと着用マーク)。タップで着脱、長押しで名前を表示する
/// </summary>
public class AvatarClosetParts : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private GameObject wearMark;

    private int partInvId;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 表示されるときの演出
    /// </summary>
    public void InAnim()
    {
        // Starting at zero scale and easing with OutBack makes the slot grow slightly past full
        // size before it settles.
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// この枠のパーツ (在庫ID) を決め、アイコンを表示する
    /// </summary>
    public void SetPartInvID(int invId)
    {
        partInvId = invId;
        var part = AvatarPartInventory.GetAvatarPartInventory(invId).AvatarPart;
        // Keeps the text after the first '|' and before the first '+'; e.g. "a|b+c" gives "b", and
        // with no '|' IndexOf returns -1, so the text starts at the beginning.
        string image = part.Image.Substring(part.Image.IndexOf('|') + 1).Split('+')[0];
        // The renderer is created only to borrow its sprite, then destroyed, so no extra object
        // stays in the scene.
        var renderer = AvatarPartsManager.Instance.CreateAvatarParts(image);
        icon.sprite = renderer != null ? renderer.sprite : null;
        icon.color = part.Color;
        if (renderer != null)
        {
            Destroy(renderer.gameObject);
        }
    }

    public void SetWearMark(bool wear)
    {
        wearMark.SetActive(wear);
    }

    public void OnTap()
    {
        AvatarClosetController.Instance.OnTap(partInvId);
    }

    public void OnPress()
    {
        AvatarClosetController.Instance.OnPartInfo(partInvId);
    }

    public void OnRelease()
    {
        AvatarClosetController.Instance.OffPartInfo(partInvId);
    }
}
