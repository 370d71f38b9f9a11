/*
 * Shows one battle pile: small face icons of the entrants who added cards, a running point total,
 * and a fanned-out row of card backs that can then be turned one by one. OnPile counts cards and
 * slides in faces; GetPiledCardsLineup takes pooled cards and records where each lands;
 * GetOpenPiledCard walks those same lists in order to reveal them. AllClear returns the pooled
 * cards and resets every count.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;

[System.Serializable]
public class PiledEntrantInfo {
    public GameObject Face;
    public bool Loaded;
}

public class Pile : MonoBehaviour {
    /// <summary>
    /// Running total shown in the point label, added to by PointUpdate and zeroed only by AllClear.
    /// </summary>
    private int tmpPoint;//バグで次も表示が残る為
    [SerializeField]
    private PiledEntrantInfo[] infos;
    [SerializeField]
    private Transform piledTransform;
    [SerializeField]
    private TextMeshPro point;
    [SerializeField]
    private GameObject pointObject;
    [SerializeField]
    private Color BPColor;
    [SerializeField]
    private Color GPColor;
    private EntrantUI _entrantUI;//外だし

    /// <summary>
    /// Looked up by scene object name on first use and cached afterwards.
    /// </summary>
    private EntrantUI entrantUI
    {
        get
        {
            if(_entrantUI == null)
            {
                _entrantUI = GameObject.Find("EntrantUI").GetComponent<EntrantUI>();
            }

            return _entrantUI;
        }
    }

    private int index;
    private int cardCount;
    private List<Card> cardList = new List<Card>();
    private List<Vector3> cardShowPosList = new List<Vector3>();
    /// <summary>
    /// Next card for GetOpenPiledCard to reveal; GetPiledCardsLineup resets it to 0, so at most
    /// cardCount reveals follow one lineup.
    /// </summary>
    private int opendCount;

    private int pileType = 2;

    /// <summary>
    /// BP2,GP4
    /// </summary>
    public int PileType
    {
        get{return pileType;}
    }

	public int BonusPoint{ get; set;}

    public Vector3 PilePos
    {
        get{
            return piledTransform.position;
        }
    }

    public int CardCount
    {
        get{return cardCount;}
    }

    public void InitEntrant(string[] nameSet)
    {
        point.gameObject.SetActive(false);
        cardCount = 0;
        for (int i = 0; i < infos.Length; i++) {
            infos[i].Face.SetActive(false);
        }
    }

    public void AllClear()
    {
        // Each card goes back to the pool in a callback on a sequence handed to BattleController,
        // which plays it with its other tweens, while the lists below are emptied at once.
        Sequence seq = null;
        for (int i=0;i<cardList.Count;i++)
        {
            seq = seq ?? DOTween.Sequence();
            // A per-iteration local, so each callback returns its own card rather than the last
            // one.
            Card card = cardList[i];
            seq.AppendCallback(()=>{
                        CardPoolManager.Instance.RestitutionCard(card);
            });
        }
        if(seq != null)BattleController.Instance.AddTween(seq);

        cardList.Clear();
        cardShowPosList.Clear();
        cardCount = 0;
        for (int i = 0; i < infos.Length; i++) {
            infos[i].Face.SetActive(false);
        }
        tmpPoint = 0;
        point.text = tmpPoint.ToString();
        point.gameObject.SetActive(false);
    }

    private void getFace(int index)
    {
        if(infos == null || infos.Length < index)
            return;
        // Loaded caches the face sprite, so each entrant's icon is fetched once per Pile.
        if (!infos [index].Loaded) {
            AvatarImage avatarImage = entrantUI.GetEntrantAvatar (index).AvataInfoUI.AvatarFace;
            infos[index].Face.GetComponent<SpriteRenderer> ().sprite = avatarImage.GetFaceIcon(0.4f);
            // infosブレ防止のためにUnloadしない　003で複数枚処理できるsetactiveおいておくべき
            infos [index].Loaded = true;
        }
    }

    public void OnPile(int index, bool countOnly = false)
    {
        getFace (index);

        // An icon that is already visible is not animated again; the card is still counted.
        if(!countOnly && infos[index].Face.activeSelf == false)
            updateAvatarIcon(index);

        cardCount++;
    }
    /// <summary>
    /// ﾌｨﾒﾝﾄ等で一瞬で山が盛れるとバグる
    /// </summary>
    private void updateAvatarIcon(int idx)
    {
        // Starts at 1 to count the icon about to appear. Example: two faces visible gives 3
        // centered x positions.
        int _count = 1;
        for (int i = 0; i < infos.Length; i++) {
        	if (infos [i].Face.activeSelf == true) {
        		_count++;
        	}
        }

        var posset = AlignCenter.GetXSet(0.556f,_count);
        Sequence seq = DOTween.Sequence();
        int currentIndex = 0;
        for (int i = 0; i < infos.Length; i++) {
        	// Visible icons plus the new one take the centered slots in infos order, one move
        	// after another.
        	if (infos [i].Face.activeSelf == true || i == idx) {
                seq.Append(infos[i].Face.transform.DOLocalMoveX(posset[currentIndex], 0.1f).SetEase(Ease.InQuad));
                currentIndex += 1;
            }
        }
        // The new icon is switched on only after the moves finish, so the visible count stays
        // stable until then.
        seq.AppendCallback(()=>{
            infos [idx].Face.SetActive (true);

        });
        seq.Play();
    }

    //BattleController側で管理する為　ブレ防止
    public Tween GetPiledCardsLineup()
    {
        opendCount = 0;
        // An empty pile returns null, so the caller must allow for no tween.
        if(cardCount == 0)
            return null;
        int range = 8;   
        float ySpan = 0.07f;
        // Spacing is 8 divided by the card count, capped at 0.5: 10 cards use 0.5, 20 cards use
        // 0.4.
        float xspan = ((float)range)/((float)cardCount);
        if(xspan>0.5f)xspan=0.5f;
        Sequence seq = DOTween.Sequence();
        var xs = AlignCenter.GetXSet(xspan,cardCount);
        for (int i = 0; i < cardCount; i++) {
            var card = CardPoolManager.Instance.GetFreeCard(false);
            card.name = "pileCard";
            cardList.Add (card);
            Vector3 tmpPos = transform.position;
            
            tmpPos += Vector3.down * 0.6f;
            tmpPos += Vector3.right * xs[i];
            tmpPos += Vector3.back * 2f;
            // Each card starts at the pile, scaled to zero and flipped face-down, then grows into
            // its slot 0.6 down, 2 back and offset by xs[i].
            card.transform.SetParent(this.gameObject.transform.parent,false);
            card.transform.localScale = Vector3.zero;
            card.transform.position = transform.position;
            card.transform.eulerAngles = new Vector3(170f,0,-10f);
            cardShowPosList.Add(tmpPos);
            
            // Moves start 0.07 s apart, and the Join runs the scale-up together with that card's
            // move.
            seq.Insert (i * ySpan, card.transform.DOMove (tmpPos, 0.2f));
            seq.Join (card.transform.DOScale (1f, 0.2f));

        }
        return seq;
    }

    public Tween GetOpenPiledCard(int cardID)
    {
        // Reads the positions stored by GetPiledCardsLineup, so a lineup must come first.
        Card card = cardList[opendCount];

        Sequence seq = DOTween.Sequence();
        var tPos = cardShowPosList[opendCount];
        // Catmull-Rom path from the slot up and slightly left, ending 1 unit left, while the card
        // rotates 160° about its local Z.
        var paths = new Vector3[] {
            tPos,
            tPos - Vector3.right * 0.2f + Vector3.up * 0.5f,
            tPos - Vector3.right
        };
        card.SetCard(cardID);
        seq.AppendInterval(0.1f);
        seq.Append(card.transform.DOLocalRotate(-Vector3.forward*160f, 0.2f, RotateMode.LocalAxisAdd));
        seq.Join(card.transform.DOPath (paths,0.2f,PathType.CatmullRom,PathMode.Full3D));
        seq.AppendInterval(1f);

        opendCount += 1;

        return seq;
    }

    public void PointUpdate(int p)
    {
        if (!point.gameObject.activeSelf) {
            point.gameObject.SetActive (true);
        }

        // Points add up across calls: PointUpdate(3) then PointUpdate(2) shows 5.
        tmpPoint += p;
        point.text = tmpPoint.ToString ();
    }

    public void SetPileKind(int kind)
    {
        // Kind 2 sets pileType 2 with GPColor; any other value sets 4 with BPColor.
        if(kind == 2)
        {
            pileType = 2;
            point.color = GPColor;
        }
        else
        {
            pileType = 4;
            point.color = BPColor;
        }
    }
}
