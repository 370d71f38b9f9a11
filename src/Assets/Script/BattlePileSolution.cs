/*
 * Runs the window that resolves one pile. It shows the target card, adds one piece per entrant as
 * cards arrive, tracks the leading bidder and, in battle piles, subtracts damage from the target's
 * HP. The expected order is SetSolution, OpenWindow, then AddPice for each played card, then
 * CloseWindow; each step returns a tween for the caller to play. Pieces come from a free pool or a
 * fresh prefab instance and sit in an active list while shown. On close, AllClear returns them to
 * the pool, hides the winner panel and gives back borrowed effects. PileType 4 marks a battle pile
 * and 2 a purchase pile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;
using Unlight.Models;
using System.Linq;
using System.Collections.Generic;
using TMPro;

public class BattlePileSolution : MonoBehaviour {

    /// <summary>
    /// Pieces visible before the board scrolls, and the horizontal step in local units that each
    /// extra piece shifts it.
    /// </summary>
    private static readonly int         MAX_PIECE = 5;
    private static readonly float       PIECE_WIDTH = 90;
    
    /// <summary>
    /// Index of the pile being shown. It is not reset on close, which is why IsOpenedPile also
    /// checks bOpen.
    /// </summary>
    public int      OpenIdx = -1;

    private EntrantUI       _entrantUI;
    private EntrantUI       entrantUI {
        // Looks up the scene object named "EntrantUI" on first use and caches its component.
        get { return _entrantUI ?? (_entrantUI = GameObject.Find("EntrantUI").GetComponent<EntrantUI>()); }
    }
    [SerializeField]
    private BattlePilePiece     battlePilePiecePref;

    [SerializeField]
    private BattlePileWiner     battlePileWinerPref;

    [SerializeField]
    private Transform           battlePiecePool;
    private BattlePileWiner     BattlePieceWiner;

    [SerializeField]
    private GameObject          battielIcon;

    [SerializeField]
    private GameObject          purchaseIcon;

    [SerializeField]
    private LayoutGroup         battlePieceBoard;

    [SerializeField]
    private CanvasGroup         canvasGroup;
    [SerializeField]
    private Transform           cursor;
    [SerializeField]
    private Transform           AvatarFace;
    [SerializeField]
    private TextMeshProUGUI     GPText;
    [SerializeField]
    private Transform           faceOutPos;
    [SerializeField]
    private Transform           faceInPos;

    [SerializeField] private BattleEffectPlayer effPlayer;

    [SerializeField]
    private RectTransform       targetImagePos;
    [SerializeField]
    private Image               targetMonsImage;
    [SerializeField]
    private AspectRatioFitter   targetMonsImageFitter;

    [SerializeField] private float artifactImageHight = 96;

    [SerializeField]
    private TextMeshProUGUI     DamageNum;
    [SerializeField]
    private CanvasGroup         Damage;
    [SerializeField]
    private TextMeshProUGUI     HPText;
    /// <summary>
    /// OddmentHP is the target's remaining HP in a battle pile; Price is the total a purchase bid
    /// must reach.
    /// </summary>
    private int                 OddmentHP;
    private int                 Price;

    //パイル解決中フラグ(単純なOpenフラグでは不完全)
    private bool                bOpen = false;

    /// <summary>
    /// The current leader's avatar, piece order and total; -1 means no bid yet.
    /// </summary>
    [SerializeField]
    private int                 maxBidderIdx = -1;
    private int                 maxBidderPieceIdx = -1;
    private int                 maxBidderPoint = -1;

    /// <summary>
    /// Running totals per avatar; with four slots, avatarIdx must be 0 to 3.
    /// </summary>
    private int[]               GPset = new int[4];
    /// <summary>
    /// Maps each avatar to its single piece in the current pile.
    /// </summary>
    private Dictionary<int,BattlePilePiece>     drawPices = new Dictionary<int,BattlePilePiece>();

    private int PileType;
    public bool IsOpen { get { return bOpen; } }
    public bool IsOpenedPile(int idx) { return IsOpen && OpenIdx == idx; }
    public bool IsBattle { get { return PileType == 4; } }
    public bool IsPurchase { get { return PileType == 2; } }


    private List<BattlePilePiece>       freeBattlePiece = new List<BattlePilePiece>();
    private List<BattlePilePiece>       activeBattlePiece = new List<BattlePilePiece>();

    private void Start() {
        // The window stays hidden until OpenWindow fades it in.
        canvasGroup.alpha = 0;
        DamageNum.color = Color.black;
        DamageNum.outlineColor = Color.red;
    }

    private void Update() {
    }

    public void SetSolution(Card target, int idx, float xPos, int type, int HProPrice) {
        OpenIdx = idx;
        PileType = type;


        Vector3     pos = cursor.localPosition;
        pos.x = xPos;
        cursor.localPosition = pos;

        battielIcon.SetActive(IsBattle);
        purchaseIcon.SetActive(IsPurchase);


        GPText.text = "0";
        GPText.DOFade(0, 0.001f);//ドット絵が透明度によってギザギザが強調されるので
        GPText.gameObject.SetActive(IsPurchase);

        for (int i = 0; i < GPset.Length; ++i) {
            GPset[i] = 0;
        }

        // maxBidderPieceIdx is left as is; the first AddPice still overwrites it, because any
        // total above -1 becomes the leader.
        maxBidderIdx = -1;
        maxBidderPoint = -1;

        Price = HProPrice;
        OddmentHP = HProPrice;
        HPText.text = "HP" + OddmentHP;
        HPText.gameObject.SetActive(IsBattle);

        targetMonsImage.sprite = SpriteManager.Instance.GetSprite(target.CardData.CardImage + "_b");
        Rect r = targetMonsImage.sprite.rect;
        targetMonsImageFitter.aspectRatio = r.width / r.height;
        targetMonsImage.SetNativeSize();
        // An artifact image is raised by artifactImageHight; a monster stays at 0.
        targetImagePos.localPosition = Vector2.up * (target.IsMonster ? 0 : artifactImageHight);
    }

    public Tween OpenWindow() {
        // The pile counts as open only once the fade has finished.
        return canvasGroup.DOFade(1, 0.05f).OnComplete(() => bOpen = true);
    }

    public Tween CloseWindow(int bonusPoint) {
        Sequence closeWindowTween = DOTween.Sequence();

        if (maxBidderIdx != -1) {
            // The winner is shown only when battle HP has reached 0 or the leading purchase bid
            // has reached the price; otherwise there is a 0.05 s pause. With no bids, neither
            // runs.
            if ((IsBattle && OddmentHP <= 0) || (IsPurchase && Price <= maxBidderPoint)) closeWindowTween.Append(GetWinerPopTween(bonusPoint));
            else closeWindowTween.AppendInterval(0.05f);
        }

        closeWindowTween.Append(
            canvasGroup.DOFade(0, 0.1f)
            .OnComplete(()=> {
                // Pieces are pooled only after the fade, so they stay visible while the window
                // disappears.
                StartCoroutine(AllClear());
                bOpen = false;
            }));

        return closeWindowTween;
    }

    private Tween GetWinerPopTween(int bonusPoint)
    {
        if (BattlePieceWiner == null) {
            // The winner panel is created once, then reused for later piles.
            BattlePieceWiner = Instantiate(battlePileWinerPref);
            BattlePieceWiner.SetAvatarImages(entrantUI);
        }

        Sequence tween = DOTween.Sequence();
        // SetData reads maxBidderIdx when the sequence reaches this callback. The resets come
        // after the pop, so the values last until the panel has shown.
        tween.AppendCallback(() => {
            BattlePieceWiner.SetData(maxBidderIdx, bonusPoint, IsPurchase);
            ShowWiner();
        });
        tween.Append( BattlePieceWiner.GetPopTween());
        tween.AppendCallback(() => maxBidderIdx = -1);
        tween.AppendCallback(() => maxBidderPoint = -1);
        return tween;
    }


    public Tween AddPice(int avatarIdx, int cardID, int Total) {
	    if (drawPices.ContainsKey(avatarIdx) == false) {
            // Count before Add gives pieces the order 0, 1, 2 as avatars first appear.
            int count = drawPices.Count;
            drawPices.Add(avatarIdx, GetFreeBattlePilePiece());
            drawPices[avatarIdx].Init(count);
        }

        BattlePilePiece pice = drawPices[avatarIdx];

        Unlight.Models.Card card = Unlight.Models.Card.ID(cardID);

        // In battle a hit cannot exceed the remaining HP: with HP 5 and Total 8, Total becomes 5.
        if(IsPurchase == false && OddmentHP < Total)
        {
            Total = OddmentHP;
        }

        int damage = Total;

        // In battle an avatar's points accumulate (earlier 3 plus 5 shows 8); in purchase the new
        // Total replaces the old one.
        if (!IsPurchase) Total += GPset[avatarIdx];

   
        pice.SetData(avatarIdx, card.CardImage, card.Speed, Total, IsPurchase);
        GPset[avatarIdx] = Total;

        pice.transform.SetParent(battlePieceBoard.transform, false);

        Sequence         tween = DOTween.Sequence();   

        tween.AppendCallback(() => {
            Damage.alpha = 0;
        });

        //枚数が最大より多かったら
        if (battlePieceBoard.transform.childCount > MAX_PIECE)
        {
            Vector3 move = Vector3.right * PIECE_WIDTH * (MAX_PIECE - battlePieceBoard.transform.childCount);
            tween.Append(battlePieceBoard.transform.DOLocalMove(move, 0.05f));
        }


        tween.Append(pice.GetPopTween());

        // A higher total takes the lead; on a tie, the piece that joined earlier wins. This is
        // decided when AddPice is called, not when its tween plays.
        if (maxBidderPoint < Total || (maxBidderPoint == Total && pice.PieceIndex < maxBidderPieceIdx) ) {
            maxBidderPieceIdx = pice.PieceIndex;
            maxBidderIdx = avatarIdx;
            maxBidderPoint = Total;
        }

        if (IsPurchase) {
            tween.Append(MainController.GetWaitTween(0.1f));
        }
        else { 
            // A zero hit plays no effect and only pauses 0.1 s.
            if (damage != 0)
            {
                tween.AppendCallback(() => DamageNum.transform.localPosition = Vector3.zero);
                tween.AppendCallback(() => DamageNum.text = damage.ToString());
                // HP drops only when the sequence reaches this callback, whereas the clamp above
                // reads OddmentHP at the moment AddPice is called.
                tween.AppendCallback(() => OddmentHP -= damage);

                // Random.Range with integers excludes the upper bound, so this picks 0 or 1: gun
                // or sword.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        tween.AppendCallback(() => Sound.PlaySe(Sound.SE.Shooting1));
                        tween.Append(GetPlayEffecDamageGunTween());
                        break;
                    case 1:
                        tween.AppendCallback(() => Sound.PlaySe(Sound.SE.Slash));
                        tween.Append(GetPlayEffecDamageSwordTween());
                        break;
                }

                // Join runs with the effect tween just appended, so the number fades in and rises
                // to y = 20 while the effect plays.
                tween.Join(Damage.DOFade(1, 0.05f));
                tween.Join(DamageNum.transform.DOLocalMoveY(20, 0.1f));
                tween.AppendCallback(() => HPText.text = "HP" + OddmentHP);
                tween.Append(Damage.DOFade(0, 0.05f));
               
            }
            else
            {
                tween.AppendInterval(0.1f);
            }
        }

        return tween;
    }

    public Tween GetPlayEffecDamageSwordTween()
    {
        return effPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageSword);
    }
    public Tween GetPlayEffecDamageGunTween()
    {
        return effPlayer.GetPlayTween(BattleEffectManager.EffectType.DamageGun);
    }

    /// <summary>
    /// Takes a pooled piece if there is one; otherwise it makes a new one and clones the entrant
    /// faces into it once.
    /// </summary>
    BattlePilePiece GetFreeBattlePilePiece() {
        BattlePilePiece     piece = PopPool();
        if (piece == null) {
            piece = Instantiate(battlePilePiecePref);
            piece.SetAvatarImages(entrantUI);
        }
        AddActive(piece);
        return piece;
    }

    void AddActive(BattlePilePiece piece) {
        // The piece stays under this window until AddPice moves it onto the board.
        piece.transform.SetParent(transform, false);
        activeBattlePiece.Add(piece);
    }

    /// <summary>
    /// Takes pieces from the front of the list, in the order they were activated.
    /// </summary>
    BattlePilePiece PopActive() {
        BattlePilePiece     ret = null;
        if (activeBattlePiece.Count != 0) {
            ret = activeBattlePiece[0];
            activeBattlePiece.RemoveAt(0);
        }
        return ret;
    }

    void ShowWiner() {
        if (BattlePieceWiner != null) {
            BattlePieceWiner.transform.SetParent(battlePieceBoard.transform, false);
        }
    }
    void HideWiner() {
        if (BattlePieceWiner != null) {
            BattlePieceWiner.transform.SetParent(battlePiecePool, false);
        }
        // Hiding the winner also hands every borrowed damage effect back to the manager.
        effPlayer.RestitutionEffect();
    }


    void AddPool(BattlePilePiece piece) {
        piece.transform.SetParent(battlePiecePool, false);
        freeBattlePiece.Add(piece);
    }
    BattlePilePiece PopPool() {
        BattlePilePiece     ret = null;
        if (freeBattlePiece.Count != 0) {
            ret = freeBattlePiece[0];
            freeBattlePiece.RemoveAt(0);
        }
        return ret;
    }

    /// <summary>
    /// All pieces go back to the pool and the board scroll resets before the single yield, so the
    /// work finishes in the frame it starts.
    /// </summary>
    System.Collections.IEnumerator AllClear() {
        drawPices.Clear();
        while (activeBattlePiece.Count > 0) {
            AddPool(PopActive());
        }
        HideWiner();

        battlePieceBoard.transform.localPosition = Vector3.zero;
        yield return 0;
    }

}
