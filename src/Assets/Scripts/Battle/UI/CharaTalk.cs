/*
 * Shows a sliding character portrait with a speech balloon during battle, either on its own when
 * game events fire or step by step when a caller drives it. Outside the tutorial, Start records
 * the three current supply characters and subscribes to the play-phase start. That handler says
 * one opening line, unsubscribes itself, and then hooks the card-draw, card-gain, damage, HP and
 * monster-defeat events. Every event handler builds one candidate line per character, lets
 * SelectTalkChara pick a speaker at random, and hands it to DoTalk. ShowTalk, ChangeMessage and
 * HideTalk split the same animation so an outside flow can hold the balloon open between taps.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Unlight;
using System;
using Unlight.Models;

public class CharaTalk : MonoBehaviour
{
    [SerializeField]
    [TooltipAttribute("セリフ")]
    public TextMeshProUGUI Text;
    [SerializeField]
    [TooltipAttribute("吹き出し")]
    public Image BalloonImage;
    [SerializeField]
    [TooltipAttribute("キャラ")]
    public Image CharaImage;
    [SerializeField]
    [TooltipAttribute("ページ")]
    public GameObject Page;
    [SerializeField]
    [TooltipAttribute("タップ")]
    public GameObject TapBtn;
    [SerializeField]
    private GameObject CharaTalkObj;

    /// <summary>
    /// Character IDs by supply slot; the index passed to ChangeImage, DoTalk and ShowTalk is a slot
    /// into this array.
    /// </summary>
    private int[] charaIDSet;
    /// <summary>
    /// Talk tables in the same slot order as charaIDSet; in the tutorial this and rand stay null
    /// and no event handler is subscribed.
    /// </summary>
    private TalkKindSet[] charaTalkKindSet;
    private System.Random rand;
    /// <summary>
    /// Time.time of the most recent DoTalk or ShowTalk; handlers stay silent until forbidTime
    /// seconds have passed since then.
    /// </summary>
    private float beforeTime;
    private readonly string imageNamePrefix = "battle_emo_ch";
    private float forbidTime = 10.0f;
    /// <summary>
    /// Captured once in Start from this component's own local position and used by ShowTalk and
    /// HideTalk as the slide-off point of CharaTalkObj.
    /// </summary>
    Vector3 hidePosition;

    //イベント
    public int ShowCharaIdx = -1;

    /// <summary>
    /// Hold time of an automatic line is msgBaseWait plus msgCharWait per character; see DoTalk.
    /// </summary>
    private readonly float msgBaseWait = 0.9f;
    private readonly float msgCharWait = 0.048f;

    void Start()
    {
        // Must run before ShowTalk or HideTalk, which move to and from this position.
        hidePosition = transform.localPosition;

        //チュートリアル戦では固定
        if(Player.Instance.IsTutorial)
        {
            // Only two slots exist here, so only indices 0 and 1 are valid for ShowTalk.
            charaIDSet = new int[]{21,0};
        }
        else
        {
            rand = new System.Random();
            int topIDX1 = Player.Instance.CurrentSupplyCharaIDs[0];
            int topIDX2 = Player.Instance.CurrentSupplyCharaIDs[1];
            int topIDX3 = Player.Instance.CurrentSupplyCharaIDs[2];
            charaIDSet = new int[]{topIDX1, topIDX2, topIDX3};
            charaTalkKindSet = new TalkKindSet[]{
                Talk.GetKindSet(topIDX1),
                Talk.GetKindSet(topIDX2),
                Talk.GetKindSet(topIDX3)
            };
            // The remaining battle events are subscribed only once the play phase starts, inside
            // StartPlayPhaseHandler.
            Game.Instance.StartPlayPhaseEvent += StartPlayPhaseHandler;
        }
    }
    public void StartPlayPhaseHandler(object sender, StartPlayPhaseArgs args)
    {
        string[] msgSet = new string[]{
            charaTalkKindSet[0].GetStartTalk(),
            charaTalkKindSet[1].GetStartTalk(),
            charaTalkKindSet[2].GetStartTalk()
        };
        //レンダムで誰かしゃべる
        int cIDX = SelectTalkChara(msgSet);
        if(cIDX != -1)
            DoTalk(cIDX, msgSet[cIDX], 0.1f);

        // Unsubscribing makes the opening line fire once per battle.
        Game.Instance.StartPlayPhaseEvent -= StartPlayPhaseHandler;

        Game.Instance.Table.DrawCardSetEvent += DrawCardSetEventHandler;

        Unlight.Models.Game.Instance.PlayerEntrant().IncCardEvent += IncCardHandler;

        Unlight.Models.Game.Instance.PlayerEntrant().DamageEvent += DamageHandler;

        Unlight.Models.Game.Instance.PlayerEntrant().UpdateHpEvent += UpdateHPHandler;

        Unlight.Models.Game.Instance.PlayerEntrant().DefeatMonsterEvent += DefeatMonsterHandler;
    }
    public void DrawCardSetEventHandler(object sender, TableCardSetEventArgs args)
    {
        for(int i=0;i<args.IDSet.Length;i++)
        {
            // The check sits inside the loop and DoTalk resets beforeTime, so at most one card
            // from a draw gets a line: after slot i talks, the next pass sees the same Time.time
            // and returns.
            if(beforeTime + forbidTime > Time.time)
                return;
            string[] msgSet = new string[]{
                charaTalkKindSet[0].GetOpenCardTalk(args.IDSet[i]),
                charaTalkKindSet[1].GetOpenCardTalk(args.IDSet[i]),
                charaTalkKindSet[2].GetOpenCardTalk(args.IDSet[i])
            };
            int cIDX = SelectTalkChara(msgSet);
            // Card i waits 1 + i seconds, so a line about the third drawn card starts after 3 s.
            if(cIDX != -1)
                DoTalk(cIDX, msgSet[cIDX], 1f+i*1f);
        }
    }
    public void IncCardHandler(object sender, CardEventArgs args)
    {
        if(beforeTime + forbidTime > Time.time)
            return;
        int id = args.ID;
        string[] msgSet = new string[]{
            charaTalkKindSet[0].GetGotCardTalk(id),
            charaTalkKindSet[1].GetGotCardTalk(id),
            charaTalkKindSet[2].GetGotCardTalk(id)
        };
        int cIDX = SelectTalkChara(msgSet);
        if(cIDX != -1)
            DoTalk(cIDX, msgSet[cIDX]);
    }
    public void DamageHandler(object sender, EntrantDamageArgs args)
    {
        if(beforeTime + forbidTime > Time.time)
            return;
        string[] msgSet = new string[]{
            charaTalkKindSet[0].GetUpdateAvatarDamageTalk(args.DamageNum),
            charaTalkKindSet[1].GetUpdateAvatarDamageTalk(args.DamageNum),
            charaTalkKindSet[2].GetUpdateAvatarDamageTalk(args.DamageNum)
        };
        int cIDX = SelectTalkChara(msgSet);
        if(cIDX != -1)
            DoTalk(cIDX, msgSet[cIDX]);
    }
    public void UpdateHPHandler(object sender, EventArgs e)
    {
        if(beforeTime + forbidTime > Time.time)
            return;
        string[] msgSet = new string[]{
            charaTalkKindSet[0].GetUpdateAvatarHPTalk(Game.Instance.PlayerEntrant().HP),
            charaTalkKindSet[1].GetUpdateAvatarHPTalk(Game.Instance.PlayerEntrant().HP),
            charaTalkKindSet[2].GetUpdateAvatarHPTalk(Game.Instance.PlayerEntrant().HP)
        };
        int cIDX = SelectTalkChara(msgSet);
        if(cIDX != -1)
            DoTalk(cIDX, msgSet[cIDX]);
    }
    public void DefeatMonsterHandler(object sender, CardEventArgs args)
    {
        if(beforeTime + forbidTime > Time.time)
            return;

        string[] msgSet = new string[]{
            charaTalkKindSet[0].GetDefeatTalk(args.ID),
            charaTalkKindSet[1].GetDefeatTalk(args.ID),
            charaTalkKindSet[2].GetDefeatTalk(args.ID)
        };
        Debugger.LogYellow(msgSet,args.ID);
        int cIDX = SelectTalkChara(msgSet);
        if(cIDX != -1)
            DoTalk(cIDX, msgSet[cIDX]);
    }
    private int SelectTalkChara(string[] msgSet)
    {
        // randIdx lists all six orders of the three slots; a random row fixes the order, and the
        // first slot with a non-empty line wins. The result is -1 when all three lines are empty.
        int startIdx = rand.Next(6);
        int selectedIdx = -1;
        
        for(int i=0;i<3;i++)
        {
            if(msgSet[randIdx[startIdx,i]]!=string.Empty)
            {
                selectedIdx = randIdx[startIdx,i];
                break;
            }
        }

        return selectedIdx;
    }

    /// <summary>
    /// Rows are every permutation of {0,1,2}, so each slot is equally likely to be asked first.
    /// </summary>
    private static readonly int[,] randIdx = new[,]{
        {0,1,2},
        {0,2,1},
        {1,0,2},
        {1,2,0},
        {2,0,1},
        {2,1,0}
    };

	void ChangeImage(int supplyIndex)
	{
        Debugger.LogGreen(Library.CharaID(charaIDSet[supplyIndex]).Image+"_battle");
        Debugger.LogGreen(Library.CharaID(charaIDSet[supplyIndex]).Mat+"mat");
        Debugger.LogGreen(Library.CharaID(charaIDSet[supplyIndex]).Mat+"Alpha");

        CharaImage.sprite = SpriteManager.Instance.GetSprite(Library.CharaID(charaIDSet[supplyIndex]).Image+"_battle");
        CharaImage.material = ULMaterial.GetInstance().GetData(Library.CharaID(charaIDSet[supplyIndex]).Mat+"mat");
        // The mask texture is set on whatever material instance GetData returned, after the sprite
        // and material are swapped for the slot's character.
        CharaImage.material.SetTexture("_MaskTex",ULMaterial.GetInstance().GetMask(Library.CharaID(charaIDSet[supplyIndex]).Mat+"Alpha"));
	}

	public void DoTalk(int i, string msg, float wait=0f)
    {
        // Setting beforeTime before the animation starts silences the event handlers for the next
        // forbidTime seconds.
        beforeTime = Time.time;
        ChangeImage(i);

        Text.text = msg;
        RectTransform r = CharaTalkObj.GetComponent<RectTransform>();
        // Example: a 25-character line holds for 25 × 0.048 + 0.9 = 2.1 s.
        float showWait = msg.Length * msgCharWait + msgBaseWait;

        var seq = DOTween.Sequence();
        // Here on and off positions come from where the panel is now, 277 units to the right and
        // back, unlike ShowTalk, which uses hidePosition.
        Vector3 onpos = new Vector3(r.localPosition.x + 277, r.localPosition.y, r.localPosition.z);
        Vector3 offpos = new Vector3(r.localPosition.x, r.localPosition.y, r.localPosition.z);
        //開始
        seq = seq.AppendCallback(()=>{
            CharaTalkObj.SetActive(true);
        });

        //移動
        seq = seq.AppendInterval(wait).Append(r.DOLocalMove(onpos, 0.1f).SetEase(Ease.InQuad));
        //テキスト
        seq = seq
            .AppendInterval(0.07f)
            .Append(GetBalloonOn())
            .Append(Text.DOFade(1f, 0.12f));

        // After the hold, the steps run in reverse: text fade, balloon shrink, slide back, then
        // the panel is deactivated.
        seq
            .AppendInterval(showWait)
            .Append(Text.DOFade(0f, 0.12f))
            .Append(GetBalloonOff())
            .Append(r.DOLocalMove(offpos, 0.12f).SetEase(Ease.OutCirc))
            .AppendCallback(()=>{
                CharaTalkObj.SetActive(false);
            }).Play();
    }

    //シーケンスフローのみ外部化
    public Tween ShowTalk(int i, string msg)
    {
        // Stays set until HideTalk resets it to -1, so callers can tell which slot is on screen.
        ShowCharaIdx = i;
        beforeTime = Time.time;
        ChangeImage(i);

        Text.text = msg;
        RectTransform r = CharaTalkObj.GetComponent<RectTransform>();

        var seq = DOTween.Sequence();
        Vector3 onpos = hidePosition + Vector3.right*277;
        Vector3 offpos = hidePosition;
        
        //開始
        seq = seq.AppendCallback(()=>{
            CharaTalkObj.SetActive(true);
        });

        //移動
        seq = seq.Append(r.DOLocalMove(onpos, 0.1f).SetEase(Ease.InQuad));
        //テキスト
        seq = seq
            .AppendInterval(0.07f)
            .Append(GetBalloonOn())
            .Append(Text.DOFade(1f, 0.12f));

        // The sequence ends with the balloon still shown; Page and TapBtn turn on only after the
        // text is visible, and the caller must later call ChangeMessage or HideTalk.
        seq = seq.AppendCallback(()=>{
            Page.SetActive(true);
        });
        seq = seq.AppendCallback(()=>{
            TapBtn.SetActive(true);
        });
        
        seq.Play();

        return seq;
    }

    //シーケンスフローのみ外部化
    public Tween ChangeMessage(string msg)
    {
        //Page不必要　誤タッチ防止に
        Sequence seq = DOTween.Sequence();
        // Page and TapBtn are off for the whole swap and come back only after the new text has
        // faded in.
        seq.AppendCallback(()=>{
            Page.SetActive(false);
        });
        seq.AppendCallback(()=>{
            TapBtn.SetActive(false);
        });
        
        // The text is replaced in a callback between the two fades, so the change happens while it
        // is invisible.
        seq = seq.Append(Text.DOFade(0f, 0.12f));

        seq = seq.AppendCallback(()=>{
            Text.text = msg;
        });

        seq = seq.Append(Text.DOFade(1f, 0.12f)).AppendCallback(()=>{
            Page.SetActive(true);
        });
        seq = seq.AppendCallback(()=>{
            TapBtn.SetActive(true);
        });
        
        seq.Play();

        return seq;
    }

    //シーケンスフローのみ外部化
    public Tween HideTalk()
    {
        // The reset takes effect at once, even though the slide-out tween finishes later.
        ShowCharaIdx = -1;

        RectTransform r = CharaTalkObj.GetComponent<RectTransform>();
        Vector3 offpos = hidePosition;
        var seq = DOTween.Sequence();
        seq.AppendCallback(()=>{
            Page.SetActive(false);
        });
        seq.AppendCallback(()=>{
            TapBtn.SetActive(false);
        });
        
        seq = seq.Append(Text.DOFade(0f, 0.12f))
            .Append(GetBalloonOff())
            .Append(r.DOLocalMove(offpos, 0.12f).SetEase(Ease.OutCirc))
            .AppendCallback(()=>{
                CharaTalkObj.SetActive(false);
            }).Play();
        return seq;
    }

    private Tween GetBalloonOn()
    {
        Vector2 size = new Vector2(274, 165);
        Sequence seq = DOTween.Sequence();
        // The fade finishes in 0.05 s while the Join grows the balloon to 274 × 165 over 0.16 s
        // with an OutBack overshoot.
        seq.Append(BalloonImage.DOFade(1f, 0.05f))
            .Join(BalloonImage.rectTransform.DOSizeDelta(size, 0.16f).SetEase(Ease.OutBack));
        return seq;
    }

    private Tween GetBalloonOff()
    {
        Vector2 size = new Vector2(68, 80);
        Sequence seq = DOTween.Sequence();
        // Mirrors GetBalloonOn, shrinking to 68 × 80 in 0.1 s.
        seq.Append(BalloonImage.DOFade(0f, 0.05f))
            .Join(BalloonImage.rectTransform.DOSizeDelta(size, 0.1f).SetEase(Ease.OutCirc));
        return seq;
    }


    /// <summary>
    /// ひまじんサプライキャラの立ち絵を返す
    /// </summary>
    /// <param name="charactorID"></param>
    /// <returns></returns>
    private Sprite getSprite(int charactorID)
    {
        // The ID is zero-padded to three digits, so ID 5 gives "battle_emo_ch005".
        return SpriteManager.Instance.GetSprite(imageNamePrefix + string.Format("{0,3:D3}", charactorID));
    }

    /// <summary>
    /// ひまじんサプライキャラのマスクを返す
    /// </summary>
    /// <param name="charactorID"></param>
    /// <returns></returns>
    private Sprite getMaterial(int charactorID)
    {
        return SpriteManager.Instance.GetSprite(imageNamePrefix + string.Format("{0,3:D3}", charactorID));
    }
}
