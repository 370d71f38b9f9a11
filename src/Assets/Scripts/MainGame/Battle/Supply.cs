/*
 * Shows the player's supply as a row of cards dealt from a deck, each resting on a frame with a
 * character figure beside it. After the game reports it is going, the component subscribes to the
 * player's supply draw event, and every draw builds a DOTween sequence per card that is handed to
 * BattleController to play. SetMyIndex must run before any draw, because it creates the frames and
 * figures that GetDrawCardTween indexes by slot. Card state lives in cardList, keyed by slot
 * index, and view or price changes are queued through BattleController.AddFunc rather than applied
 * at once.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Unlight;
using Unlight.Models;
using UnityEngine;
using System;

public class Supply : MonoBehaviour
{
    /// <summary>
    /// Captured in SetMyIndex from the deck object.
    /// </summary>
    Vector3 deckPosition;
    Quaternion deckRotation;

    [SerializeField]
    GameObject deck;

    /// <summary>
    /// Count of cards the deck model is drawn with; DeckScaleTween changes it and sets the deck's Y
    /// scale to deckNum * Card.Thickness.
    /// </summary>
    public int deckNum;

    [SerializeField]
    Transform drawBasePoint;

    int myIndex;

    /// <summary>
    /// Local rotation given to each newly drawn card before its tween adds a further -80 degrees
    /// about X.
    /// </summary>
    readonly Quaternion q = Quaternion.Euler(0, 180, 180);
    public float FrameWidthSpace = 1.2f;
	public float DrowTop = 2f;

    //帖のObject
    List<GameObject> frameList = new List<GameObject>();
    /// <summary>
    /// Keyed by slot index; RemoveAt leaves the key with a null value, so loops over Values check
    /// for null.
    /// </summary>
    Dictionary<int, Card> cardList = new Dictionary<int, Card>();

    static TweenCallback yf;

    [SerializeField]
    List<int> CanGetIDs = new List<int>();
    [SerializeField]
    List<int> cardLists = new List<int>();

    List<Figure> figureList = new List<Figure>();

    List<int> supplyCharaIDs = new List<int>();

    public GameObject GetDeckObject()
    {
        return deck;
    }


    BaseDeck deckModel
    {
        get
        {
            return Game.Instance.PlayerEntrant().SupplyDeck;
        }
    }

    Unlight.Models.Entrant myEntrantModel
    {
        get
        {
            return Game.Instance.PlayerEntrant();
        }
    }

    //カードが置かれたフィギュアにドロップ可能エフェクトを再生する
    public void PlayPurchaseCardDroppableEffect()
    {
        foreach (Figure f in figureList)
        {
            if (f.AttachedCard != null)
            {
                f.GetPlayDroppableCardEffect();
            }
        }
    }

    public void StopCardDroppableEffect()
    {
        foreach (Figure f in figureList)
        {
            if (f.AttachedCard != null)
            {
                f.GetStopDroppableCardEffect();
            }
        }
    }

    void Start()
    {
        Debugger.LogYellow();
        StartCoroutine(WaitGameGo());

    }

    IEnumerator WaitGameGo()
    {
        // Polls once a second, so the subscription can start up to a second after Going turns
        // true.
        while (!Game.Instance.Going)
        {
            yield return new WaitForSeconds(1);
        }

        SetUp();
    }

	void SetUp(){
        Game.Instance.PlayerEntrant().DrawSupplyCardSetEvent += DrawCardsHandler;
    }

    void Update()
    {
        // Rebuilt every frame from the non-null cards so the serialized list mirrors the current
        // supply IDs.
        cardLists.Clear();
        foreach (var v in cardList.Values)
        {
            if (v != null)
            {
                cardLists.Add(v.ID);
            }
        }
    }

    public void UpdateCardView()
    {
        foreach(Card c in cardList.Values)
        {
            if (c != null)
            {
                // Queued on BattleController instead of run now, so the refresh follows queued
                // battle steps.
                BattleController.Instance.AddFunc(c.UpdateAppPoint);
            }
        }
    }

    

    void StartGame()
    {

    }

    public void DrawCardsHandler(object sender, CardSetEventArgs args)
    {
        var GS = DOTween.Sequence();

		// IDSet and IndexSet are parallel arrays and IndexSet must be at least as long; e.g. IDs
		// {5, 9} with indexes {0, 2} deal card 5 into slot 0, then card 9 into slot 2, one after
		// the other.
		for (int i = 0; i < args.IDSet.Length; i++) {
            GS.Append(GetDrawCardTween(args.IDSet [i], args.IndexSet [i]));
		}
        BattleController.Instance.AddTween(GS);
	}

    public Card RemoveAt(int i)
    {
        // Throws if the slot was never filled; the slot is nulled and the figure detached, but the
        // key is kept.
        Card r = cardList[i];
        cardList[i] = null;
        figureList[i].AttachedCard = null;
        return r;
    }

    public Card GetCard(int index)
    {
        return cardList[index];
    }

    public void SetMyIndex(int index)
    {
        myIndex = index;
        GameObject deck = this.deck;

        deckPosition = deck.transform.position;
        deckRotation = deck.transform.rotation;

        // Frame count comes from the entrant at this index, then the deck is scaled to its
        // starting size.
        UpdateMaxCardFrame(Game.Instance.EntrantSet[index].SupplyList.Count);
        GetDeckPrepTween();
    }

    Tween SetDeckScaleTween(int setCount)
    {
        // Turns an absolute count into a delta; e.g. deckNum 0 with a model Num of 20 and 5 supply
        // cards gives a delta of 25.
        return DeckScaleTween(setCount - deckNum);
    }

    Tween DeckScaleTween(int deltadeckCount)
    {
        float duration = 0.1f;

        // deckNum changes when the tween is built, not when it plays, so tweens built in a row
        // each see the running count.
        deckNum += deltadeckCount;
        bool deckShow = deckNum > 0;

        var seq = DOTween.Sequence();

        // Visibility is set now from the model, then reset after scaling from deckNum; e.g. going
        // from 1 to 0 shrinks the deck to zero height, then hides it.
        deck.SetActive(!(deckModel.Num == 0));

        seq.Append(deck.transform.DOScaleY(deckNum * Card.Thickness, duration));

        seq.AppendCallback(() =>
        {
            deck.SetActive(deckShow);
        });
        return seq;
    }

    public Tween GetDeckPrepTween()
    {
        // Includes the cards about to be dealt, since each GetDrawCardTween takes one off the
        // deck.
        return SetDeckScaleTween(deckModel.Num + myEntrantModel.SupplyList.Count);
    }

    

    //山札の1番上の列を取得する
    public Tween GetDrawCardSetTween()
    {
        List<Unlight.Models.Card> temp = Game.Instance.EntrantSet[myIndex].SupplyList;
        var GS = DOTween.Sequence();

        // Needs at least temp.Count frames and figures, as built by UpdateMaxCardFrame.
        for (int i = 0; i < temp.Count; i++)
        {
            GS.Append(GetDrawCardTween(temp[i].Id, i));
            figureList[i].SetData(cardList[i]);
            figureList[i].SetSupplyChara(Player.Instance.CurrentSupplyCharaIDs[i]);
        }

        return GS;
    }

    Tween GetDrawCardTween(int cardIDs, int index)
    {
		Debugger.LogRed (cardIDs);
		Debugger.LogBlue (deckPosition);

		int cardListCount = cardList.Count;
        // The card is prepared at once, at zero scale on the figure's pop position; only the
        // movement waits for the sequence.
        cardList[index] = CardPoolManager.Instance.GetFreeCard(false);
        cardList[index].TouchMode = Card.CardTouchMode.SpecialFeature;
        cardList[index].transform.position = figureList[index].CardPopPosition.position;
        cardList[index].cardObject.transform.localScale = Vector3.zero;
        cardList[index].transform.parent = transform;
        cardList[index].transform.localRotation = (q);
        Card c = cardList[index];
        c.Holder = Card.CardHolder.Supply;
        c.HolderIndex = (index);
        var GS = DOTween.Sequence();
        c.SetCard(cardIDs);
        c.SetShowParamSupply();

        // Gestures stay off while the card moves; SetBasePosition records where it finally lands.
        GS.AppendCallback(c.OffGesture);
        GS.Append(DeckScaleTween(-1));
        // The path runs from the figure up through a midpoint raised by DrowTop and pushed 1 on Z,
        // then down to the frame, over 0.8 seconds.
        GS.Append(cardList[index].transform.DOPath(new[]{
            figureList[index].transform.position + new Vector3(0, 0, 0),
            (figureList[index].transform.position + frameList[index].transform.position)/2 + new Vector3(0, DrowTop, 1),
            frameList[index].transform.position
        }, 0.8f, PathType.CatmullRom, PathMode.Full3D, 10));
        // Insert times are from the sequence start: the 0.1-second deck shrink comes first, so the
        // sound at 0.6 and the turn and grow from 0.2 to 0.5 overlap the path.
        GS.InsertCallback(0.6f, () =>
        {
            Sound.PlaySe(Sound.SE.CardDealShort2, -1);
        });

        GS.Insert(0.2f, cardList[index].transform.DORotate(
            new Vector3(-80, 0, 180), 0.3f, RotateMode.LocalAxisAdd));
        GS.Insert(0.2f, cardList[index].cardObject.transform.DOScale(1, 0.3f));
        GS.AppendCallback(c.OnGesture);
        GS.AppendCallback(c.SetBasePosition);
        GS.AppendCallback(CheckCanGet);

        // The figure is bound to the card and character when the tween is built, before it plays.
        figureList[index].SetData(c);
        figureList[index].SetSupplyChara(Player.Instance
                                             .CurrentSupplyCharaIDs[index]);
        return GS;
    }

    public void UpdateMaxCardFrame(int max)
    {
        Debugger.LogBlue(max);

        int frameCount = frameList.Count;

        // Frames only grow: when max is at or below the current count nothing changes.
        int deltaFrame = max - frameCount;

		if (deltaFrame > 0) {
            // X offsets are for all max frames, so existing frames are moved and scaled up from
            // zero again too.
            List<float> xset = AlignCenter.GetXSet(FrameWidthSpace, max);
            GameObject frame
                = (GameObject)Resources.Load("Prefabs/TableCardFrame");

            Figure f = Resources.Load<Figure>("Prefabs/CharaFigure");
            for (int i = 0; i < deltaFrame; i++)
            {
                frameList.Add(Instantiate(frame));
                frameList[frameCount + i].SetActive(false);
                frameList[frameCount + i].transform.parent = transform;
                figureList.Add(Instantiate(f));
                figureList[frameCount + i].transform.SetParent(transform, false);
            }

            for (int i = 0; i < max; i++)
            {
                Vector3 s = frameList[i].transform.localScale;
                frameList[i].transform.localScale = new Vector3();
                frameList[i].transform.position = deckPosition;
                // Final place is drawBasePoint's local position, raised by half a card height and
                // shifted by this frame's X offset.
                frameList[i].transform.localPosition =
                    drawBasePoint.localPosition + Vector3.up * Card.HalfHight;
                frameList[i].transform.localPosition += new Vector3(xset[i], 0, 0);
                // Tilts the frame -80 degrees about X on top of its current world rotation.
                frameList[i].transform.localRotation = Quaternion.AngleAxis(-80, Vector3.right)* frameList[i].transform.rotation;
                frameList[i].transform.DOScale(s, 0.2f).SetEase(Ease.OutQuad);
                // Each figure sits at a fixed world offset from its frame.
                Vector3 behindTransform = frameList[i].transform.position + new Vector3(-1f, -1f, 0.2f);
                figureList[i].transform.position = behindTransform;
                figureList[i].transform.DOScale(1f, 0.2f).SetEase(Ease.OutQuad);
            }
        }
        else if (deltaFrame < 0)
        {
        }
    }
    void DropCallback(Card card)
    {
		Debugger.LogRed (card.ID, card.HolderIndex);
		// Passes the card ID and its slot to BattleController to take that supply card.
		BattleController.Instance.GetSupply (card.ID, card.HolderIndex);
    }
    public void UpdateCanGet(int[] ids)
    {
        // Cleared first, so null input leaves the list empty.
        CanGetIDs.Clear();
        if (ids == null)
        {
            return;
        }
        foreach (int i in ids)
        {
            CanGetIDs.Add(i);
        }
        CheckCanGet();
    }

    public void CheckCanGet()
    {
    }

    public Vector3 GetSupplyWPos(int index)
    {
        // Throws if no frame exists for this index.
        return frameList[index].transform.position;
    }

    //サプライの値段情報をリセットする
    public void ResetSupplyCardPrice()
    {
        foreach (var card in cardList.Values)
        {
            if (card != null)
            {
                card.ResetCardPrice();
            }
        }
    }

    //サプライの値段情報を更新する
    //pileIndex　値段が変わったサプライの山札番号  changedPrice　変更後のカードの値段
    public void UpdateSupplyCardPrice(int pileIndex, int changedPrice)
    {
        Debugger.LogRed(pileIndex, changedPrice);
        // Throws if the pile was never drawn; the card is captured now and its price is set when
        // the queued function runs.
        Card card = cardList[pileIndex];
        if (card != null)
            BattleController.Instance.AddFunc(()=>
            {
                card.LeftPrice = changedPrice;
            });
    }
}
