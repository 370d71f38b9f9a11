/*
 * Runs the lobby screen. On start and on every enable it fills the avatar portrait, name, level,
 * gem counts, rule image, top-three character figures and notice badge from the Player singleton.
 * It forwards a promo code held by a UrlReceiver object to the lobby server once per distinct
 * code. Gem, notice, present and mission events add closures to the inherited Commands delegate of
 * the static instance rather than touching the UI directly. Button methods play a sound and then
 * either switch the MainController scene state or send a LobbyServer request. The FAQ and rule
 * buttons share one panel, text, image and scroll view.
 */
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;
using View.Lobby;
using System;

public class LobbyController : BaseController {

    const int AvatarNameMin = 3;

    /// <summary>
    /// Set in Start. The handlers below append to this field's Commands, not to this object's, so
    /// they rely on Start having run.
    /// </summary>
    static LobbyController instance;
    public static LobbyController Instance { get { return instance; } }

    [SerializeField]
    private AvatarImage currentAvatar;
    [SerializeField]
    private OptionManager optMan;

    [SerializeField]
    private View.Lobby.AvatarInfo avatarInfo;

    [SerializeField]
    private Figure[] figures;
    [SerializeField]
    private TMPro.TextMeshPro[] charaLevels;

    [SerializeField]
    private PresentManager presentManager;

    [SerializeField]
    private MissionManager missionManager;

    [SerializeField]
    public UnityEngine.UI.Image RuleImage;

    [SerializeField]
    public UnityEngine.Sprite[] RuleImageSprites;

    [SerializeField]
    private GameObject badge;
    [SerializeField]
    private UnityEngine.UI.Text badgeNum;

    /// <summary>
    /// Reset to zero each time the lobby is disabled.
    /// </summary>
    private int himituCounter = 0;

    private string beforeCode= string.Empty;

    /// <summary>
    /// Stays null when no active GameObject named "UrlReceiver" exists; SendPromoCode then does
    /// nothing.
    /// </summary>
    private UrlReceiver urlr = null;




    // Use this for initialization
    void Start () {
        instance = this;
        InputGestureManager.Instance.CurrentCamera = Camera.main;

        var avatar = Player.Instance.Avatar;
        currentAvatar.SetAvatar(avatar);
        avatarInfo.SetAvatarInfo(avatar.Name, avatar.Level);
        avatarInfo.SetGems(avatar.Gems);
        avatarInfo.SetRGems(avatar.RGems);
        InputGestureManager.Instance.AllOn();
        {
            Sound.SwitchBgm(Sound.BGM.Lobby);
        }

        // GameObject.Find only finds active objects, so an inactive receiver is treated as
        // missing.
        GameObject obj = GameObject.Find("UrlReceiver");
        if (obj != null)
        {
            urlr = obj.GetComponent<UrlReceiver>();
        }
            

        // Unity runs OnEnable before Start on first activation, so the OnEnable call sees urlr as
        // null; this call makes the first real send.
        SendPromoCode();
    }


    //プロモGET,IDを受信していたら、サーバーにIDを送信する。
    public void SendPromoCode()
    {
        // Skips null, empty and the literal text "null", and any code equal to the last one sent.
        // For example, after "ABC" is sent, re-enabling with "ABC" sends nothing, but a new code
        // "XYZ" is sent.
        if ((urlr != null) && (urlr.PromoCode != null) && (urlr.PromoCode != string.Empty) && (urlr.PromoCode != "null") && (urlr.PromoCode != urlr.BeforeCode))
        {
            // Recorded before the request goes out, so the same code is not resent even if the
            // server rejects it.
            urlr.BeforeCode = urlr.PromoCode;
            LobbyServer.Instance.CsSendPromoCode(urlr.PromoCode);
        }

    }

    public void SuccessPromoCodeGet()
    {
        Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("プロモコードの受取に成功しました"));
    }

    public void FaildePromoCodeGet()
    {
        Alerter.Instance.Show(I2.Loc.ScriptLocalization.Get("プロモコードはすでに消費されたか、存在しません"));
    }




    void OnEnable()
    {
        // These subscriptions are removed in OnDisable, so re-enabling the lobby never leaves a
        // handler attached twice.
        Player.Instance.Avatar.UpdateGemEvent += UpdateGemHandler;
        Player.Instance.Avatar.UpdateNoticeEvent += UpdateNoticeHandler;
        avatarInfo.SetGems(Player.Instance.Avatar.Gems);
        // Lang indexes the sprite array. Only the upper bound is checked: with two sprites, Lang 2
        // keeps the previous sprite.
        if (Player.Instance.Lang < RuleImageSprites.Length)
        {
            RuleImage.sprite = RuleImageSprites[Player.Instance.Lang];
        }

        // Shows one figure per returned entry and hides the rest. With two characters, figures[2]
        // is set inactive.
        var topChara = Player.Instance.Avatar.GetTop3Characters();
        for (int i = 0; i < 3; ++i)
        {
            if (i >= topChara.Count)
            {
                figures[i].gameObject.SetActive(false);
                continue;
            }
            else
            {
                figures[i].gameObject.SetActive(true);
            }
        }
        // Fills figures in the order GetTop3Characters returns them. Each label reads like "name
        // Lv.N", and the name is looked up by character key.
        int index = 0;
        foreach (var p in Player.Instance.Avatar.GetTop3Characters())
        {
            figures[index].SetSupplyChara(p.Key);
            charaLevels[index].text = ULConstant.Instance.CharacterNameSet[p.Key] + "   Lv." + p.Value.CharaLv;
            index++;
        }
        SendPromoCode();
        updateNoticeBadge();
    }

    void OnDisable()
    {
        Player.Instance.Avatar.UpdateGemEvent -= UpdateGemHandler;
        Player.Instance.Avatar.UpdateNoticeEvent -= UpdateNoticeHandler;
        himituCounter = 0;
    }

    public void UpdateGemHandler(object sender, EventArgs e) {
		// Gems is read when the queued closure runs, not when the event fires.
		instance.Commands += () => {
            avatarInfo.SetGems(Player.Instance.Avatar.Gems);
		};
	}

    public void UpdateNoticeHandler(object sender, EventArgs e)
    {
        instance.Commands += () => {
            updateNoticeBadge();
        };
    }

    void updateNoticeBadge()
    {
        Debugger.LogFatal("==================================");
        int count = Unlight.Models.Player.Instance.PresentNoticeCount;
        // The badge is hidden at zero, but the number text is still written.
        badge.SetActive(count != 0);
        badgeNum.text = count.ToString();
    }

    public void PresentRecievedHandler(object sender, EventArgs e)
    {
        instance.Commands += () => {
            // The cast happens inside the closure, so e must be a PresentEventArgs or the queued
            // command throws when it runs.
            var args = (PresentParts.PresentEventArgs)e;
            presentManager.RemovePresent(args.NoticeInventory);
        };
    }

    public void AchievementRewardRecievedHandler(object sender, EventArgs e)
    {
        instance.Commands += () => {
            // Same pattern as presents: e must be a MissionEventArgs.
            var args = (MissionParts.MissionEventArgs)e;
            missionManager.RemoveMission(args.AchievementInventory);
        };
    }

    public void GoToBattle()
    {
        Sound.PlaySe(Sound.SE.Button2);
        MainController.Instance.SwitchState(MainController.SceneState.Match);
    }

    public void GoToDeckSelect()
    {
        Sound.PlaySe(Sound.SE.Button1);
        MainController.Instance.SwitchState(MainController.SceneState.DeckSelect, true);
    }

    public void GoToDarkRoom()
    {
        Sound.PlaySe(Sound.SE.Button2);
        // Notifies the player model before the scene switch to the dark room state.
        Player.Instance.OnRealMoneyShop();
        MainController.Instance.SwitchState(MainController.SceneState.Darkroom);
    }

    public void GoToAvatarCloset()
    {
        Sound.PlaySe(Sound.SE.Button2);
        MainController.Instance.SwitchState(MainController.SceneState.AvatarCloset, true);
    }

    public void GoToLibrary()
    {
        Sound.PlaySe(Sound.SE.Button2);
        MainController.Instance.SwitchState(MainController.SceneState.CharaLibrary, true);
    }

    public void GoToCharaLibrary()
    {
        Sound.PlaySe(Sound.SE.Button2);
        MainController.Instance.SwitchState(MainController.SceneState.CharaLibrary, true);
    }

    public void ReadNoice(int invID, int selectIndex)
    {

        Sound.PlaySe(Sound.SE.Select2);
        LobbyServer.Instance.CsReadNotice(invID, selectIndex);
    }

    public void RecieveAchievementReward(int achievementInvId) {
        Sound.PlaySe(Sound.SE.Select2);
        LobbyServer.Instance.CsRecieveAchievementReward(achievementInvId);
    }

    /// <summary>
    /// This and the server wrappers below play no sound; they only forward their argument to
    /// LobbyServer.
    /// </summary>
    public void BuyRealMoneyItem(int no) {
        LobbyServer.Instance.CsBuyRealMoneyItem(no);
    }

    public void CheckRealMoneyItem(string receipt)
    {
        LobbyServer.Instance.CsCheckRealMoneyItem(receipt);
    }

    public void CheckRealMoneyItemAny()
    {
        LobbyServer.Instance.CsCheckRealMoneyItemAny();
    }

    public void DecompositionCard(int cardInvId)
    {
        LobbyServer.Instance.CsDecompositionCard(cardInvId);
    }

    public void SurplusDecomposition(bool inclideGoldCard)
    {
        LobbyServer.Instance.CsDecompositionSurplusCards(inclideGoldCard);
    }

    public void SurplusDecompositionConfirmed()
    {
        LobbyServer.Instance.CsDecompositionSurplusCardsConfirmed();
    }

    public void CompositionCard(int cardId)
    {
        LobbyServer.Instance.CsCompositionCard(cardId);
    }

    /// <summary>
    /// Builds a comma-joined list with a trailing comma, so [5, 12] becomes "5,12," and an empty
    /// array sends an empty string.
    /// </summary>
    public void ChangeAvatarPart(int[] attachInvIds)
    {
        string str = string.Empty;
        for (int i = 0; i < attachInvIds.Length; ++i)
        {
            str += attachInvIds[i] + ",";
        }
        LobbyServer.Instance.CsChangeAvatarPart(str);
    }


    //FAQ
    [SerializeField]
    private TextAsset[] FAQText;

    [SerializeField]
    private TextAsset[] RuleText;
    [SerializeField]
    private TextAsset[] RuleText2;

    [SerializeField]
    private GameObject FAQandRule;

    //FAQボタンを押した。
    public void OnFAQButton()
    {
        Sound.PlaySe(Sound.SE.Select4);
       
        // FAQ mode hides the rule image and the second rule text that OnRuleButton shows. Lang
        // indexes FAQText directly.
        FAQandRuleText.text = FAQText[Player.Instance.Lang].text;
        FAQandRuleImage.gameObject.SetActive(false);
        FAQandRule2Text.gameObject.SetActive(false);
        // In a Unity ScrollRect, a normalized vertical position of 1 is the top, so each opening
        // starts scrolled up.
        scrollRect.verticalNormalizedPosition = 1f;
        FAQandRule.SetActive(true);
    }

    //ルール説明ボタンを押した。
    public void OnRuleButton()
    {
        Sound.PlaySe(Sound.SE.Select4);

        FAQandRuleText.text = RuleText[Player.Instance.Lang].text;
        // Rule mode shows the image and the second text block, each taken by Lang from RuleText
        // and RuleText2.
        FAQandRuleImage.gameObject.SetActive(true);
        FAQandRule2Text.text = RuleText2[Player.Instance.Lang].text;
        FAQandRule2Text.gameObject.SetActive(true);
        scrollRect.verticalNormalizedPosition = 1f;
        FAQandRule.SetActive(true);
    }


    //FAQ,ルール説明表示をやめた。
    public void OnFAQandRuleClose()
    {
        Sound.PlaySe(Sound.SE.Select3);
        FAQandRule.SetActive(false);
    }


    /// <summary>
    /// These views are shared by FAQ and rule mode. Each button overwrites what the other one set.
    /// </summary>
    [SerializeField]
    private TMPro. TextMeshProUGUI FAQandRuleText;
    [SerializeField]
    private UnityEngine.UI.Image FAQandRuleImage;

    [SerializeField]
    private TMPro.TextMeshProUGUI FAQandRule2Text;

    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollRect;
}
