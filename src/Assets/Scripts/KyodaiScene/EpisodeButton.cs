/*
 * One episode slot on the character story screen. SetStoryID stores the character, episode number,
 * story id, owned flag and price string, then SetContent draws one of three states: unavailable
 * (gray, with the button disabled), owned (book icon), or for sale (lock plus a gem or colored tip
 * price). Each enabled button listens to the avatar's UpdateCharaLevelEvent and redraws, so
 * ownership and the availability of the next episode update after a change. Tapping opens either
 * the StoryPanel reader or the BuyStoryPanel with a short scale-up animation.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class EpisodeButton : BaseController {

    [SerializeField]
    public Text Name;

    [SerializeField]
    public Text Number;

    [SerializeField]
    public GameObject NumberContent;

    [SerializeField]
    public GameObject LockImage;
    [SerializeField]
    public GameObject GemImage;
    [SerializeField]
    public GameObject BookImage;

    [SerializeField]
    public GameObject Tip;
    [SerializeField]
    public GameObject BuyPanel;
    [SerializeField]
    public GameObject StoryPanel;
    [SerializeField]
    public GameObject DontTouch;
    
    [SerializeField]
    public Image TipImage;
    [SerializeField]
    public Image CircleImage;
    
    [SerializeField]
    public GameObject Content;

    private String name = String.Empty;
    private String type = String.Empty;
    /// <summary>
    /// True when the avatar already has this episode enabled.
    /// </summary>
    private bool alreadyOn;
    
    private int storyId;
    private int tipColor;
    private int needNum;
    private int storyNum;
    /// <summary>
    /// Cost parsed from the price string and passed to BuyStoryPanel.SetPrice.
    /// </summary>
    private int price;

    private Library charaLib;

    public void OnEnable()
    {
        Player.Instance.Avatar.UpdateCharaLevelEvent += UpdateCharaLevelEventHandler;
    }

    public void OnDisable()
    {
        Player.Instance.Avatar.UpdateCharaLevelEvent -= UpdateCharaLevelEventHandler;
    }

    public void UpdateCharaLevelEventHandler(object sender, EventArgs args)
    {
        // Ownership is re-read here, and SetContent runs StoryOn again, so a newly enabled
        // previous episode also unlocks this slot.
        alreadyOn = Player.Instance.Avatar.IsEnableStory(charaLib.CharactorId, storyNum);
        SetContent();
    }

    //横にストーリ入れたのを叩いて配置
    public void SetStoryID( Library l, int i )
    {
        charaLib = l;
        storyNum = i;
        storyId = charaLib.GetStoryId(i);
        name = i.ToString();
        alreadyOn = Player.Instance.Avatar.IsEnableStory(charaLib.CharactorId, storyNum);

        // Price string of the form KIND=>amount, which SetContent reads.
        type = charaLib.GetPrice(i);
        SetContent(); 
    }

    private void SetContent()
    {
        if ( StoryOn() )
        {
            Content.SetActive(true);
            CircleImage.color = Color.white;
            CircleImage.GetComponent<Button>().enabled = true;
            Name.text = name;
            if( alreadyOn )
            {
                Debugger.LogBlue( "OPEN" );
                LockImage.SetActive( false );
                BookImage.SetActive( true );
                GemImage.SetActive( false );
                Tip.SetActive( false );
                NumberContent.SetActive( false );

            }
            else
            {
                Debugger.LogBlue( "CLOSE" );
                LockImage.SetActive( true );
                BookImage.SetActive( false );
                NumberContent.SetActive( true );
                Debugger.LogBlue( type.IndexOf("TR_R_GEM") > 0 );
                Debugger.LogBlue( type.IndexOf("TR_TIP") > 0 );
                GemImage.SetActive( false );
                Tip.SetActive( false );
                
                Number.text = String.Empty;

                // Gem prices are checked first. Each kind strips its own prefix and leaves only
                // the amount, so "TR_R_GEM=>30" leaves "30".
                if ( type.Contains("TR_R_GEM") )
                {
                    GemImage.SetActive( true );
                    Tip.SetActive( false );

                    Number.text = type.Replace("TR_R_GEM=>", String.Empty);
                }
                else
                {

                    // Each tip kind picks a fixed entry of ULConstant's ColorSet for the tip icon.
                    // The kinds are tested in the order white, green, blue, red, yellow.
                    List<Color> cc = ULConstant.Instance.ColorSet;
                    GemImage.SetActive( false );
                    // 2016 6 16修正 文字列認識が間違ってたので修正
                    if( type.Contains("TR_TIP_WHITE") )
                    {
                        Tip.SetActive( true );
                        Number.text = type.Replace("TR_TIP_WHITE=>", String.Empty);
                        TipImage.color = cc[1];
                    }
                    else if ( type.Contains("TR_TIP_GREEN") )
                    {
                        Tip.SetActive( true );
                        Number.text = type.Replace("TR_TIP_GREEN=>", String.Empty);
                        TipImage.color = cc[2];
                    }
                    else if ( type.Contains("TR_TIP_BLUE") )
                    {
                        Tip.SetActive( true );
                        Number.text = type.Replace("TR_TIP_BLUE=>", String.Empty);
                        TipImage.color = cc[3];
                    }
                    else if ( type.Contains("TR_TIP_RED") )
                    {
                        Tip.SetActive( true );
                        Number.text = type.Replace("TR_TIP_RED=>", String.Empty);
                        TipImage.color = cc[4];
                    }
                    else if ( type.Contains("TR_TIP_YELLOW") )
                    {
                        Tip.SetActive( true );
                        Number.text = type.Replace("TR_TIP_YELLOW=>", String.Empty);
                        TipImage.color = cc[5];
                    }
                }
                // Whatever text remains after the prefix is removed is parsed as the price, so
                // "TR_TIP_BLUE=>5" gives 5.
                price = int.Parse( Number.text );
                Debugger.LogBlue("saet price", price);
                }
        }
        else
        {
            // Unavailable slots hide their content and disable the button, so they cannot be
            // opened.
            Content.SetActive(false) ;
            CircleImage.color = Color.gray;
            CircleImage.GetComponent<Button>().enabled = false;
        }
    }
    
    /// <summary>
    /// A slot is available when its story id is nonzero and either it is episode 1 or the avatar
    /// has the previous episode enabled. For example, episode 3 shows only once episode 2 is
    /// enabled.
    /// </summary>
    public bool StoryOn()
    {
        // 2016/06/07 それぞれのエピソードは前エピソードがクリアしていないと購入できないように!
        return ( storyId != 0 && storyNum == 1 ) || ( storyId != 0 && Player.Instance.Avatar.IsEnableStory(charaLib.CharactorId,storyNum - 1) );
    }

    public void OpenStory()
    {
		Debugger.LogYellow("click");
        Sound.PlaySe(Sound.SE.Button1, -1);
        GameObject open;
        // 2016/06/07 再度開けた時の陰影処理に不正がある。originSCaleを付けないと、再度購入すると小さくなる
		if ( alreadyOn )
		{
		    // Loading starts before the panel animates in; the reader shows the text in its
		    // OpenStory call after the animation.
		    this.StoryPanel.GetComponent<StoryPanel>().LoadStart( storyNum );
            open = this.StoryPanel;
        }
		else
		{
		    Debugger.LogBlue(price);
		    BuyPanel.GetComponent<BuyStoryPanel>().SetPrice( 0, price, storyNum );
            open = BuyPanel;
		}
        DontTouch.SetActive(true);
        Vector3 origScale = open.transform.localScale;

        open.transform.localScale = Vector3.zero;

        var seq = DOTween.Sequence();
        seq.AppendCallback
        (
            () =>
            {
                // Activation happens inside the sequence, after the scale was zeroed, so the panel
                // appears at zero size and grows.
                open.SetActive(true);
            }
        )
        .Append(open.transform.DOScale(origScale, 0.1f).SetEase(Ease.OutQuad))
        .AppendCallback(
            () =>
            {
                if (open == StoryPanel)
                {
                    // This runs only after the grow completes, and only for the reader; the buy
                    // panel needs no further call.
                    StoryPanel.GetComponent<StoryPanel>().OpenStory();
                }
            }
        );
        seq.Play();
    }
}
