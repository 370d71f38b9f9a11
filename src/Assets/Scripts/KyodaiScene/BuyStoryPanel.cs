/*
 * Confirmation dialog for buying one story episode. EpisodeButton.OpenStory calls SetPrice with
 * the episode's price and number, then animates the panel open. Buy disables both buttons and
 * sends the purchase request for the character whose id is in Player.StoryCharaID. Cancel shrinks
 * and hides the panel. While the panel is enabled it listens to the avatar's
 * UpdateCharaLevelEvent, and it closes itself whenever that event fires.
 */
using System;
using DG.Tweening;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;

public class BuyStoryPanel : BaseController
{
    [SerializeField]
    public Image TipImage;

    [SerializeField]
    public Image RedGem;

    /// <summary>
    ///  残りジェム数のtextui
    /// </summary>
    [SerializeField]
    public Text CurrentNumber;

    /// <summary>
    /// 何ジェム必要かのtextui
    /// </summary>
    [SerializeField]
    public Text PriceNumber;

    /// <summary>
    /// エピソードタイトル
    /// </summary>
    [SerializeField]
    public Text Title;

    /// <summary>
    /// キャンセルボタンUIButton
    /// </summary>
    [SerializeField]
    public Button CancelButton;

    /// <summary>
    /// 購入ボタンUIButton
    /// </summary>
    [SerializeField]
    public Button BuyButton;

    /// <summary>
    /// 画面タッチ不許可UIPanel
    /// </summary>
    [SerializeField]
    public GameObject DontTouch;

    private static int storyId;

    private int storyNum;

    private Library charaLib;

    /// <summary>
    /// Red gem balance left after paying the price; it is negative when the avatar cannot afford
    /// the episode.
    /// </summary>
    private int afterNum;

    /// <summary>
    /// 画面表示切り替わった時の処理。
    /// </summary>
    public void OnEnable()
    {
        Player.Instance.Avatar.UpdateCharaLevelEvent += UpdateCharaLevelEventHandler;
    }

    /// <summary>
    /// 画面表示OFF時の処理。
    /// </summary>
    public void OnDisable()
    {
        Player.Instance.Avatar.UpdateCharaLevelEvent -= UpdateCharaLevelEventHandler;
    }

    /// <summary>
    /// The label shows the balance after payment, not the price. With 50 gems and a price of 30 it
    /// reads 20 and Buy is enabled. With a price of 60 it reads -10 in red and Buy is disabled. The
    /// else branch restores the normal color, so a red left over from an earlier episode does not
    /// carry over.
    /// </summary>
    public void SetPrice(int type, int num, int snum)
    {
        Debugger.LogRed(num);
        afterNum = Player.Instance.Avatar.RGems - num;
        PriceNumber.text = afterNum.ToString();
        Title.text = "Episode " + snum;
        CancelButton.interactable = true;
        storyNum = snum;
        if (afterNum < 0)
        {
            BuyButton.interactable = false;
            PriceNumber.color = Color.red;
        }
        else
        {        
            BuyButton.interactable = true;
            PriceNumber.color = CurrentNumber.color;
        }    
    }
    public void UpdateCharaLevelEventHandler(object sender, EventArgs args)
    {
        Debugger.LogBlue();
        Cancel();
    }

    public void Cancel()
    {
        // The touch blocker is released at once, before the shrink animation finishes.
        DontTouch.SetActive(false);
        var seq = DOTween.Sequence();
        var origScale = gameObject.transform.localScale;

        seq.Append(transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuad))
            .AppendCallback
            (
                () =>
                {
                    gameObject.SetActive(false);
                }
            )
            .AppendCallback
            (
                () =>
                {
                    // Scale is restored after hiding because the next open animation grows the
                    // panel to its current localScale; without this it would stay at zero.
                    gameObject.transform.localScale = origScale;
                }
            );
        seq.Play();

    }

    public void Buy()
    {
        // Both buttons stay disabled until the next SetPrice call, so one tap sends only one
        // request.
        BuyButton.interactable = false;
        CancelButton.interactable = false;
        LobbyServer.Instance.CsBuyStory(Library.CharaID(Player.Instance.StoryCharaID).Id, storyNum);
    }
}
