/*
 * Drives the 3D display of one battle participant's hand of cards and of the piles those cards
 * move to: table and supply drop piles, a "got" stack, a next-back stack and a temporary selection
 * view for cards, dice or yes/no choices. Start polls once a second until the game model reports
 * it is going, then subscribes to drop success, drop failure and temporary-data events for the
 * entrant at ModelGame.Instance.MyIndex. Most public methods change the card lists right away and
 * return a DOTween sequence, or queue one on BattleController, that moves the objects later. Cards
 * come from CardPoolManager and are handed back to it when they reach the deck. SetMyIndex has to
 * run before any layout, because it records the deck pose and picks the hand anchor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Unlight;
using Unlight.Models;
using System.Linq;
using DG.Tweening;
using System;
using ModelGame = Unlight.Models.Game;
using EntrantModel = Unlight.Models.Entrant;

/// <summary>
/// 手札コントローラクラス
/// </summary>
public class Hand : MonoBehaviour
{

    /// <summary>
    /// World position of the deck, captured in SetMyIndex. Drawn cards start here and returned
    /// cards fly back to it.
    /// </summary>
    private Vector3 deckPosition;
    private Vector3 deckLocalPosition;
    /// <summary>
    /// Deck rotation captured in SetMyIndex. Cards put back on top of the deck are turned to it.
    /// </summary>
    private Quaternion deckRotation;
    /// <summary>
    /// Flips the sign of every fan angle, so the two sides lay out their hands mirrored.
    /// </summary>
    private bool isPlayer;

    [SerializeField]
    private Transform myHandPos;
    [SerializeField]
    private Transform otherHandPos;
    /// <summary>
    /// Set in SetMyIndex to one of the two anchors. Each layout rotates its parent once per card
    /// and leaves it at the last card's angle.
    /// </summary>
    private Transform handPos;       //手札の配置位置
    [SerializeField]
    private GameObject deck;           //山札オブジェクト
    [SerializeField]
    private Transform dropTarget;            //捨てる位置
    [SerializeField]
    private Transform gotTarget;             //使った時の位置
    [SerializeField]
    private Transform nextBackTarget;            //次のターンに戻す位置
    /// <summary>
    /// Number of cards the deck model shows. Its Y scale is deckNum * Card.Thickness.
    /// DeckScaleTween changes the value at call time, not when the tween plays.
    /// </summary>
    public int deckNum;

    [SerializeField]
    private Transform selectView;
    [SerializeField]
    private Transform selectCardBasePos;
    private EntrantUI _entrantUI;

    public DiceManager diceManager;

    [SerializeField]
    private HandTouchArea handTouchArea;

    /// <summary>カード選択用</summary>
    [SerializeField]
    private CardSelector cardSelector;
    private int tmpEntrantIndex;


    /// <summary>手札カード</summary>
    private List<Card> cardList = new List<Card>();
    /// <summary>自分のID</summary>
    private int myIndex { get { return ModelGame.Instance.MyIndex; } }


    public GameObject GetDeckObject()
    {
        return deck;
    }


    /// <summary>
    /// Hand deck of the entrant at MyIndex, looked up again on every access. Only GetDeckPrepTween
    /// reads it.
    /// </summary>
    private BaseDeck deckModel { get { return ModelGame.Instance.Entrant(myIndex).HandDeck; } }

    public Transform GetDropTarget()
    {
        return dropTarget;
    }
    public Transform GetGotTarget()
    {
        return gotTarget;
    }

    public Transform NextBackTarget()
    {
        return nextBackTarget;
    }

    public CardView cardView = new CardView();



    [Serializable]
    public class CardView
    {
        public string[] hand_names;
        public string[] got_names;
        public string[] select_names;
    }

    /// <summary>
    /// Same entrant as deckModel, also looked up again on every access.
    /// </summary>
    private EntrantModel myEntrantModel { get { return ModelGame.Instance.Entrant(myIndex); } }

    /// <summary>
    /// Snaps X scale to 1 at once, then grows Z over 0.2 s. EndSelectViewTween runs the reverse and
    /// leaves both axes at zero.
    /// </summary>
    public Tween StartSelectViewTween()
    {
        return DOTween.Sequence()
        .Append(selectView.DOScaleX(1, 0))
        .Append(selectView.DOScaleZ(1, 0.2f));
    }
    public Tween EndSelectViewTween()
    {
        return DOTween.Sequence()
        .Append(selectView.DOScaleZ(0, 0.2f))
        .Append(selectView.DOScaleX(0, 0));
    }
    public Vector3 SelectCardBasePos { get { return selectCardBasePos.position; } }
    [SerializeField]
    private float selectedCardHight = 0.5f;
    public float SelectedCardHight { get { return selectedCardHight; } }

    /// <summary>
    /// Looked up by object name on first use and cached. If no object named EntrantUI exists,
    /// GetComponent is called on null and throws.
    /// </summary>
    private EntrantUI entrantUI { get { return _entrantUI ?? (_entrantUI = GameObject.Find("EntrantUI").GetComponent<EntrantUI>()); } }


    // Use this for initialization
    void Start()
    {
        StartCoroutine(WaitGameGo());
    }
    IEnumerator WaitGameGo()
    {
        // Checks once per second instead of every frame. SetUp runs exactly once, after Going
        // turns true.
        while (!ModelGame.Instance.Going)
        {
            yield return new WaitForSeconds(1.0f);
        }
        SetUp();
        yield break;
    }
    void SetUp()
    {
        // All three handlers index cardList by the positions given in the event args, so cardList
        // has to stay in step with the model's hand order.
        ModelGame.Instance.EntrantSet[myIndex].DropCardSucsessEvent += DropCardSucsessHandler;
        ModelGame.Instance.EntrantSet[myIndex].DropCardFailureEvent += DropCardFailureHandler;
        ModelGame.Instance.EntrantSet[myIndex].HandCardsTmpDataUpdateEvent += HandCardsTmpDataUpdateHandler;

        // Replaces any diceManager assigned in the inspector with the one held by the object named
        // Table.
        diceManager = GameObject.Find("Table").GetComponent<Table>().DiceManager;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void StartGame()
    {
    }


    public void SetMyIndex(int index, bool b)
    {

        // The deck pose is recorded here, before any draw moves cards, and every later
        // deck-relative animation reuses it.
        deckPosition = this.deck.transform.position;
        deckLocalPosition = this.deck.transform.localPosition;
        deckRotation = this.deck.transform.rotation;
        isPlayer = b;
        handPos = b ? myHandPos : otherHandPos;
        // The returned tween is not kept, but deckNum grows at once by deck count plus hand count.
        // For example, 30 in the deck and 5 in hand takes deckNum from 0 to 35.
        GetDeckPrepTween();
    }

    /// <summary>
    /// デッキ枚数調整
    /// </summary>
    /// <param name="deltadeckCount"></param>
    public Tween DeckScaleTween(int deltadeckCount)
    {
        float interval = 0.1f;
        // Updated at build time. Several DeckScaleTween calls chained into one sequence therefore
        // each see the count left by the previous call, whether or not it has played.
        deckNum = deckNum + deltadeckCount;
        // Taken from the new count. Example: deckNum 1 with delta -1 becomes 0, the scale animates
        // to 0 over 0.1 s, and the callback then hides the deck.
        bool deckShow = deckNum > 0;

        var s = DOTween.Sequence()
            .Append(deck.transform.DOScaleY(deckNum * Card.Thickness, interval))
            .AppendCallback(() =>
            {
                deck.SetActive(deckShow);
            });

        // Runs at once, based on the scale before this tween plays. A deck already at zero height
        // stays hidden until the appended callback shows it.
        deck.SetActive(deck.transform.localScale.y == 0 ? false : true);

        return s;
    }


    public Tween GetDeckPrepTween()
    {
        return DeckScaleTween(deckModel.Num + myEntrantModel.HandList.Count);
    }


    /// <summary>
    /// ゲーム開始時の引くカードセット
    /// </summary>
    /// <returns></returns>
    public Tween GetDrawCardSetTween(bool fastMove = true)
    {
        // Cards in the model's hand list beyond the cards already shown get null placeholder
        // slots, which GetDrawCardTween fills by index. Example: 3 shown and 5 in the model adds
        // slots 3 and 4 and draws into them. If the model has fewer cards, nothing is drawn or
        // removed.
        int oldCount = cardList.Count;
        List<Unlight.Models.Card> list = ModelGame.Instance.EntrantSet[myIndex].HandList;


        if (list.Count > oldCount)
        {
            for (int i = 0; i < list.Count - oldCount; i++)
            {
                cardList.Add(null);
            }
        }

        var s = DOTween.Sequence();
        handPosList = AlignCenter.GetXSet(FrameWidthSpace, list.Count);
        for (int i = oldCount; i < list.Count; i++)
        {
            // Checked at build time. Each earlier draw has already lowered deckNum through
            // DeckScaleTween, so a deck refresh is appended in front of any draw that finds the
            // count at zero or below.
            if (deckNum <= 0)
            {
                var eManager = GameObject.Find("Entrants").GetComponent<EntrantManager>();
                s.Append(eManager.Entrant.RefreshPlayerDeck());
            }
            s.Append(GetDrawCardTween(list[i].Id, i, fastMove));
        }

        // Lays out the whole hand again, old cards included, after all draw flights.
        if (GetCardCount() != 0)
        {
            s.Append(RelocationDrawCardSetTween());
        }

        // Turns hand touches back on at the end. GetHidHandCardTween switches them off.
        s.AppendCallback(() =>
        {
            //マリガン：カード当たり判定戻し
            handTouchArea.gameObject.SetActive(true);
        });
        return s;
    }


    /// <summary>
    /// 次ターンに戻す系のカードセット
    /// </summary>
    /// <returns></returns>
    public Tween GetDrawNextBackCardSetTween(int[] idSet)
    {
        // Moves every card in the next-back stack back into the hand, oldest first. The cards get
        // their holder and touch mode right away, and the relocation animates them into the fan.
        var s = DOTween.Sequence()
            .AppendCallback(() =>
            {
                Sound.PlaySe(Sound.SE.CardDealShort1);
            });

        Card card = null;
        // The loop ends when the next-back list is empty and RemoveNexkBackAll returns null.
        while ((card = RemoveNexkBackAll()) != null)
        {
            card.Holder = Card.CardHolder.Hand;
            card.TouchMode = Card.CardTouchMode.Pickup;

            cardList.Add(card);

        }
        if (GetCardCount() != 0)
        {
            s.Append(RelocationDrawCardSetTween());
        }
        return s;
    }

    /*エピソードで、ダイレクトにAddする時の関数*/
    public Tween GetDirectAddCardTween(int[] idSet)
    {
        // Each id gets a fresh pooled card added to the end of the hand. Unlike a draw, no card is
        // taken from the deck and deckNum stays the same. The card starts wherever it is and only
        // the relocation moves it.
        var s = DOTween.Sequence()
            .AppendCallback(() =>
            {
                Sound.PlaySe(Sound.SE.CardDealShort1);
            });

        for (int i = 0; i < idSet.Length; i++)
        {

            Card card = CardPoolManager.Instance.GetFreeCard();
            card.TouchMode = Card.CardTouchMode.Pickup;
            int index = cardList.Count;
            cardList.Add(card);

            card.Holder = Card.CardHolder.Hand;
            card.HolderIndex = index;

            card.transform.SetParent(transform);
            // Same local rotation q that GetDrawCardTween and GoToDeckTween use.
            card.transform.localRotation = q;
            card.SetCard(idSet[i]);
            card.SetShowParamHand();

        }
        s.Append(RelocationDrawCardSetTween());
        return s;
    }



    public int GetCardCount()
    {
        return cardList.Count;
    }

    public Card GetCard(int index)
    {
        return cardList[index];
    }

    /// <summary>
    /// Cached per-card fan angles, rebuilt only when the hand count changes. The spread depends on
    /// the count alone.
    /// </summary>
    List<float> handRotList = new List<float>();
    /// <summary>
    /// 手札の角度
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public float GetHandAngle(int index)
    {
        // Total spread is 6 degrees per card, capped at 45. With 5 cards d is 30; with 10 cards d
        // is 60, clamped to 45.
        float limit = 45;

        float d = cardList.Count * 6;
        if (handRotList.Count != cardList.Count)
        {
            handRotList = AlignCenter.GetRotate(cardList.Count, Mathf.Min(d, limit));
        }
        // Folds the angle into [-180, 180). For example, 350 becomes Repeat(530, 360) - 180 = -10.
        return Mathf.Repeat(handRotList[index] + 180, 360) - 180;
    }


    /// <summary>
    /// Three phases: all gestures off, then all cards move and turn together over 0.2 s, then each
    /// card records its base position and gestures come back on. The joins follow zero-length
    /// callbacks, so the moves start once every gesture is off.
    /// </summary>
    public Tween RelocationDrawCardSetTween()
    {
        var s = DOTween.Sequence();
        for (int i = 0; i < cardList.Count; i++)
        {
            s.AppendCallback(cardList[i].OffGesture);
        }
        for (int i = 0; i < cardList.Count; i++)
        {
            Card c = cardList[i];
            // Keeps each card's HolderIndex equal to its position in cardList, which the hand's
            // index-based handlers rely on.
            c.HolderIndex = i;

            c.name = "Hand:" + i;
            Transform th = handPos;

            float angle = GetHandAngle(i);
            angle = angle * (isPlayer ? -1 : 1);

            c.name = c.name + ":angle:" + angle;

            // Turns the anchor's parent to this card's angle before reading the anchor's position
            // and rotation, so each target is taken from the rotated frame at build time.
            th.parent.localEulerAngles = Vector3.up * angle;

            // Later cards sit higher by one card thickness each. Outer cards are pushed forward by
            // (angle/45)^2 * 0.5: 45 degrees gives 0.5, 22.5 gives 0.125, 0 gives none.
            Vector3 pos = th.position + th.parent.up * (1 + i * Card.Thickness) + th.parent.forward * (Mathf.Pow(angle / 45, 2) * 0.5f);

            var q = th.rotation;

            s.Join(c.transform.DOMove(pos, 0.2f)).Join(c.transform.DORotateQuaternion(q, 0.2f));
        }

        for (int i = 0; i < cardList.Count; i++)
        {
            s.AppendCallback(cardList[i].SetBasePosition).AppendCallback(cardList[i].OnGesture);
        }

        return s;
    }

    public Vector3 GetDeckPosition()
    {
        return deckPosition;
    }


    /// <summary>
    /// カードセットツイン時に山札から取ってきてデッキ枚数を減らす
    /// </summary>
    /// <param name="cardIDs"></param>
    /// <param name="index"></param>
    /// <param name="fastMove"></param>
    /// <returns></returns>
    private Tween GetDrawCardTween(int cardIDs, int index, bool fastMove)
    {
        var s = DOTween.Sequence();
        Card card = CardPoolManager.Instance.GetFreeCard();
        card.TouchMode = Card.CardTouchMode.Pickup;

        cardList[index] = card;

        card.Holder = Card.CardHolder.Hand;
        card.HolderIndex = index;
        card.transform.SetParent(transform);
        card.transform.position = deckPosition;
        card.transform.localRotation = q;
        card.SetCard(cardIDs);
        card.SetShowParamHand();


        Transform t = handPos;

        float angle = GetHandAngle(index);
        angle = angle * (isPlayer ? -1 : 1);

        // Rotated before the path points are read, just as in RelocationDrawCardSetTween, so the
        // final path point matches the relocation target.
        t.parent.localEulerAngles = Vector3.up * angle;

        Vector3[] fixedPathPos = new Vector3[]{
            deckPosition + new Vector3(0, 1, 0),
                 t.position + t.parent.right ,
                 t.position + t.parent.up * (1 + index * Card.Thickness) + t.parent.forward * (Mathf.Pow(angle / 45, 2) * 0.5f)
             };

        // Flight takes 0.12 s with fastMove and 0.28 s without. Both quarter values come from it.
        float interval = fastMove ? 0.12f : 0.28f;
        float interval1 = interval / 4;
        float interval2 = interval / 4;

        card.gameObject.SetActive(false);
        s.AppendCallback(card.OffGesture);
        s.Append(DeckScaleTween(-1));
        s.AppendCallback(() =>
        {
            card.gameObject.SetActive(true);
        });
        s.AppendCallback(() =>
        {
            Sound.PlaySe(Sound.SE.CardDeal2);
        });

        s.Append(card.transform.DOPath(fixedPathPos, interval, PathType.CatmullRom, PathMode.Full3D));

        // Insert uses absolute time from the start of this sequence. With fastMove the turn runs
        // from 0.03 to 0.06 s, during the 0.1 s deck shrink and before the path begins at 0.1 s.
        s.Insert(interval1, card.transform.DORotateQuaternion(t.rotation, interval2));

        s.AppendCallback(card.OnGesture);
        s.AppendCallback(card.SetBasePosition);
        return s;
    }



    /// <summary>
    /// ドロップ時のコールバック
    /// </summary>
    /// <param name="card_id">Card_id.</param>
    /// <param name="card_index">Card_index.</param>
    /// <param name="dist_type">Dist_type.</param>
    /// <param name="dist_index">Dist_index.</param>
    private void DropCallback(int card_id, int card_index, int dist_type, int dist_index)
    {
    }




    /// <summary>
    /// Removes the card at HandIndex from the hand, drops it on a pile position and records it in
    /// the table or supply lists. It also informs the model and queues a re-layout while cards
    /// remain.
    /// </summary>
    private void DropCardSucsessHandler(System.Object sender, DropCardSucsessArgs args)
    {
        entrantUI.ResetHandoffTime();

        Sound.PlaySe(Sound.SE.CardSteal1);
        Card card = this.cardList[args.HandIndex];
        card.TouchMode = Card.CardTouchMode.Ignore;
        card.ResetEffect();
        card.transform.parent = dropTarget;
        cardList.RemoveAt(args.HandIndex);

        Vector3 towerWPos;

        EntrantManager em = GameObject.Find("Entrants").GetComponent<EntrantManager>();
        Entrant entrant = em.Entrant;
        // DistType 2 takes a supply pile position; every other value takes a table pile position.
        if (args.DistType == 2)
        {
            towerWPos = entrant.GetSupply().GetSupplyWPos(args.DistIndex);
        }
        else
        {
            towerWPos = entrant.GetTable().GetTableWPos(args.DistIndex);
        }

        card.DropPile(towerWPos);
        // Set after DropPile, so the card shows the ID the event reports.
        card.SetCard(args.CardID);
        card.SetShowParamNon();

        // DistType 1 is stored in the table lists and every other value in the supply lists. The
        // outer list grows with empty piles up to DistIndex: DistIndex 3 with one pile adds three
        // empty lists.
        if (args.DistType == 1)
        {
            while (dropTableCardList.Count <= args.DistIndex)
            {
                dropTableCardList.Add(new List<Card>());
            }
            dropTableCardList[args.DistIndex].Add(card);
        }
        else
        {
            while (dropSupplyCardList.Count <= args.DistIndex)
            {
                dropSupplyCardList.Add(new List<Card>());
            }
            dropSupplyCardList[args.DistIndex].Add(card);
        }
        // The table flag passed to the model follows the same DistType == 1 test as the list
        // choice above.
        myEntrantModel.AddPiledCard(args.DistIndex, args.DistType == 1, args.CardID);


        if (GetCardCount() > 0)
        {
            BattleController.Instance.AddTween(RelocationDrawCardSetTween());
        }
    }
    /// <summary>
    /// Cards dropped on each table pile, indexed by pile and then by order of arrival. The Vanish
    /// and Remove methods read them.
    /// </summary>
    private List<List<Card>> dropTableCardList = new List<List<Card>>();
    private List<List<Card>> dropSupplyCardList = new List<List<Card>>();
    /// <summary>
    /// Order of this list sets each got card's stacking offset and the index
    /// GoGotCardToTopDeckTween uses.
    /// </summary>
    private List<Card> gotCardList = new List<Card>();

    /// <summary>
    /// Parallel lists: the flag at a position says whether the selection card at that HolderIndex
    /// is currently selected.
    /// </summary>
    private List<Card> selectCardList = new List<Card>();
    private List<bool> selectedCardFlagList = new List<bool>();


    private List<Card> nextBackCardList = new List<Card>();



    private List<Card> piledCardList = new List<Card>();

    /// <summary>
    /// Parallel lists indexed by Dice.Index, which StartSelectDice sets to the list position.
    /// </summary>
    private List<Dice> selectDiceList = new List<Dice>();
    private List<bool> selectedDiceFlagList = new List<bool>();
    /// <summary>
    /// Spacing passed to AlignCenter.GetXSet when laying out selection dice.
    /// </summary>
    public float diceWidthSpace = 0.7f;



    public Tween GoToGotTween(Card card)
    {

        card.Holder = Card.CardHolder.Ignore;
        card.TouchMode = Card.CardTouchMode.Feature;
        card.transform.SetParent(gotTarget); //古い場所から取って来れるよう
        // Each earlier got card shifts the next one by -0.1 x, -0.15 y and -3 thicknesses z. The
        // third card (count 2) lands at (-0.2, -0.3, -9 * Card.Thickness) from gotTarget.
        Vector3 endPos = new Vector3(-0.1f * gotCardList.Count, -0.15f * gotCardList.Count, -Card.Thickness * (gotCardList.Count + 1) * 3) + gotTarget.position;
        Quaternion endQua = Quaternion.AngleAxis(180 + 30, Vector3.up);
        card.GestureUpDontMoveHandler();
        card.SetHomeLocation(endPos, endQua);


        // Added before the tween plays, so a second call made before this one plays already stacks
        // one slot further.
        gotCardList.Add(card);


        var s = DOTween.Sequence();
        Vector3 showPos = Camera.main.transform.position + Camera.main.transform.forward * 10;
        s.AppendCallback(() =>
        {
            card.ChangeLayerDice();
        });
        s.AppendCallback(() =>
        {
            Sound.PlaySe(Sound.SE.CardDeal1);
        });
        // Flies to 10 units in front of the camera while turning toward it. The rotation lasts
        // 0.22 s, so this joined step takes 0.22 s.
        s.Append(card.transform.DOMove(showPos, 0.17f));
        s.Join(card.transform.DORotateQuaternion(Camera.main.transform.rotation * Quaternion.AngleAxis(-180, Vector3.forward) * Quaternion.AngleAxis(-90, Vector3.right), 0.22f));

        s.Append(card.GetPlayGetCardEffectTween());
        s.Append(card.transform.DOMove(endPos, 0.07f));
        s.AppendCallback(() =>
        {
            card.ChangeLayerCard();
        });

        // Base position and gesture state are set only when the whole sequence completes.
        s.OnComplete(() =>
        {
            card.SetBasePosition();
            card.GestureUpHandler();
        });



        return s;
    }

    /// <summary>
    /// Puts the card on the deck and returns it to the pool. List bookkeeping is left to the
    /// caller, as in GoGotCardToTopDeckTween.
    /// </summary>
    public Tween GoToDeckTopTween(Card card)
    {
        card.Holder = Card.CardHolder.Ignore;
        card.TouchMode = Card.CardTouchMode.Ignore;

        Debugger.LogRed("decknum", deckNum);

        // Height comes from deckNum at build time, times 0.41 card thickness. deckNum 20 gives 8.2
        // * Card.Thickness above the deck position.
        Vector3 newCardPos = new Vector3(deckPosition.x, deckPosition.y + deckNum * Card.Thickness * 0.41f, this.deckPosition.z);
        Quaternion newCardQua = this.deckRotation;

        var s = DOTween.Sequence();


        s.Append(card.transform.DOMove(newCardPos, 0.2f));
        s.Join(card.transform.DORotateQuaternion(newCardQua, 0.2f));
        // Grows the deck by one, which raises deckNum at once, before the pooled card is returned.
        s.Append(DeckScaleTween(1));
        s.AppendCallback(() =>
        {
            CardPoolManager.Instance.RestitutionCard(card);
        });
        return s;
    }

    /// <summary>
    /// 得られたカードを山札の上に戻す用ツイン
    /// </summary>
    /// <param name="card"></param>
    public Tween GoToGotDeckTopTween(Card card)
    {
        card.Holder = Card.CardHolder.Ignore;
        card.TouchMode = Card.CardTouchMode.Ignore;

        card.transform.SetParent(gotTarget);
        Vector3 newPos = this.deckPosition;
        Quaternion newQua = this.deckRotation;
        var s = DOTween.Sequence();
        Vector3 showPos = Camera.main.transform.position + Camera.main.transform.forward * 10;

        s.AppendCallback(() =>
        {
            card.ChangeLayerDice();
        });
        s.AppendCallback(() =>
        {
            Sound.PlaySe(Sound.SE.CardDeal1);
        });
        s.Append(card.transform.DOMove(showPos, 0.3f));
        s.Join(card.transform.DORotateQuaternion(Camera.main.transform.rotation * Quaternion.AngleAxis(-180, Vector3.forward) * Quaternion.AngleAxis(-90, Vector3.right), 0.3f));
        s.Append(card.GetPlayGetCardEffectTween());
        s.Append(card.transform.DOMove(newPos, 0.12f));
        s.Join(card.transform.DORotateQuaternion(newQua, 0.12f));

        s.AppendCallback(() =>
        {
            card.ChangeLayerCard();
        });
        s.Append(DeckScaleTween(1));
        s.AppendCallback(() =>
        {
            CardPoolManager.Instance.RestitutionCard(card);
        });



        return s;
    }
    /// <summary>
    /// True only when index is below the got count and the card there has the given ID.
    /// GoGotCardToTopDeckTween does not check this itself.
    /// </summary>
    public bool CanTweenFromGotCard(int id, int index)
    {
        if (gotCardList.Count > index)
        {
            Card card = gotCardList[index];
            if (card.ID == id)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// ゲットカードを山札の上に戻すツイン生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="index"></param>
    public Tween GoGotCardToTopDeckTween(int id, int index)
    {
        Card card = gotCardList[index];
        // Removes the card object that sits at index, so later got cards move down one position.
        gotCardList.Remove(card);
        return GoToDeckTopTween(card);
    }

    /// <summary>
    /// ハンドから、次ターン引くようにとっておくためのカードセットツイン
    /// </summary>
    /// <param name="id">カードID</param>
    /// <param name="index">保持箇所</param>
    public Tween GoToNextBackFromHandTween(int id, int index)
    {
        // The card leaves cardList only when its ID matches id. The re-layout that follows uses
        // the count after that removal.
        Card card = cardList[index];
        if (card.ID == id)
        {
            cardList.Remove(card);
        }
        var s = DOTween.Sequence();

        s.Append(GoToNextBackTween(card));
        if (GetCardCount() != 0)
        {
            s.Append(RelocationDrawCardSetTween());
        }



        return s;
    }
    /// <summary>
    /// Same flow as GoToGotTween, with x offsets going +0.1 per card and shorter timings (0.15 s
    /// move, 0.13 s turn, 0.06 s settle).
    /// </summary>
    public Tween GoToNextBackTween(Card card)
    {
        card.Holder = Card.CardHolder.Ignore;
        card.TouchMode = Card.CardTouchMode.Feature;


        card.transform.SetParent(nextBackTarget);


        // Example: with two cards already held, the new one lands at (0.2, -0.3, -9 *
        // Card.Thickness) from nextBackTarget.
        Vector3 endPos = new Vector3(0.1f * nextBackCardList.Count, -0.15f * nextBackCardList.Count, -Card.Thickness * (nextBackCardList.Count + 1) * 3) + nextBackTarget.position;
        Quaternion endQua = Quaternion.AngleAxis(180 + 30, Vector3.up);


        card.GestureUpDontMoveHandler();
        card.SetHomeLocation(endPos, endQua);


        nextBackCardList.Add(card);
        var s = DOTween.Sequence();
        Vector3 showPos = Camera.main.transform.position + Camera.main.transform.forward * 10;
        s.AppendCallback(() =>
        {
            card.ChangeLayerDice();
        });
        s.AppendCallback(() =>
        {
            Sound.PlaySe(Sound.SE.CardDeal1);
        });
        s.Append(card.transform.DOMove(showPos, 0.15f));
        s.Join(card.transform.DORotateQuaternion(Camera.main.transform.rotation * Quaternion.AngleAxis(-180, Vector3.forward) * Quaternion.AngleAxis(-90, Vector3.right), 0.13f));
        s.Append(card.GetPlayGetCardEffectTween());
        s.Append(card.transform.DOMove(endPos, 0.06f));
        s.AppendCallback(() =>
        {
            card.ChangeLayerCard();
        });

        s.OnComplete(() =>
        {
            card.SetBasePosition();
            card.GestureUpHandler();
        });

        return s;
    }

    /// <summary>
    /// Arranges the hand as a row in front of the camera in three phases: gestures off, all cards
    /// move together, gestures and base positions restored.
    /// </summary>
    private void HandResetup()
    {
        var sFeature = DOTween.Sequence();
        var sDraw = DOTween.Sequence();
        var sGesture = DOTween.Sequence();

        var seq = DOTween.Sequence();
        handPosList = AlignCenter.GetXSet(FrameWidthSpace, cardList.Count);

        for (int i = 0; i < cardList.Count; i++)
        {

            Card c = cardList[i];

            c.HolderIndex = i;

            float rotZ = GetHandAngle(i);

            Vector3[] pathPositions = new Vector3[]{
                c.transform.position,
                     Camera.main.transform.position + Camera.main.transform.forward * (15 + i * 0.03f) + Camera.main.transform.right * ((handPosList[i]) * 0.5f + 2.5f) + Camera.main.transform.up * (Mathf.Sin(Mathf.PI * i / (handPosList.Count - 1)) * 0.2f - 2.2f),
            };
            // Tilts each card around the camera's forward axis by half its fan angle.
            Quaternion q = Quaternion.AngleAxis(rotZ / 2, Camera.main.transform.forward) * Camera.main.transform.rotation * Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(180, Vector3.up);

            sFeature.AppendCallback(c.OffGesture);
            sDraw.Join(cardList[i].transform
                .DOPath(pathPositions, 0.2f, PathType.Linear, PathMode.Full3D, 10));
            sDraw.Join(cardList[i].transform.DORotateQuaternion(q, 0.2f));
            sGesture.AppendCallback(c.OnGesture);
            sGesture.AppendCallback(c.SetBasePosition);
        }
        seq.Append(sFeature);
        seq.Append(sDraw);
        seq.Append(sGesture);
    }


    /// <summary>
    /// Index is bounds-checked. The card stays in the hand and only its drop judgement and effect
    /// are reset.
    /// </summary>
    private void DropCardFailureHandler(System.Object sender, CardEventArgs args)
    {
        if (cardList.Count > args.Index)
        {
            cardList[args.Index].BattleDropJudge(false, 0);
            cardList[args.Index].ResetEffect();
        }
    }


    public void StartAddChosenDice(int[] colors, int mayNum, int mustNum, int powerID)
    {
        // The end button will finish a choice-type selection. The hand is hidden before the dice
        // choice is handed to cardSelector.
        entrantUI.SelectEndButtonAction = BattleController.Instance.FinishTmpSelectChoice;

        selectedCardFlagList.Clear();
        var s = DOTween.Sequence();

        if (GetCardCount() != 0)
        {
            BattleController.Instance.AddTween(GetHidHandCardTween());
        }

        cardSelector.StartSelectDice(colors, mayNum, mustNum, powerID);
    }
    /// <summary>
    /// 任意の選択が可能なthrowFromDeck（Yes/Noの2つだからね
    /// </summary>
    public void StartThrowFromDeck(int[] card_id, int mayNum, int mustNum, int powerID)
    {
        // Offers two fixed choices, Yes and No, through cardSelector after queuing the hand hide.
        entrantUI.SelectEndButtonAction = BattleController.Instance.FinishTmpSelectChoice;

        selectedCardFlagList.Clear();

        var s = DOTween.Sequence();


        if (GetCardCount() != 0)
        {
            BattleController.Instance.AddTween(GetHidHandCardTween());
        }

        string[] arr = new string[] { ConstPhrase.ChoicesYes, ConstPhrase.ChoicesNo };

        cardSelector.StartSelectChoicese(arr, mayNum, mustNum, powerID);
        BattleController.Instance.AddTween(s);
    }

    public void SelectTmpChoiceSuccess(int index)
    {
        // Choices have no card, so -1 goes to the selector as the card id. The button re-enable is
        // queued on BattleController instead of called directly.
        cardSelector.SelectTmpCardSuccess(-1, index);
        BattleController.Instance.AddFunc(entrantUI.EnableButton);

    }
    public void SelectTmpChoiceFailure(int index)
    {
        cardSelector.SelectTmpCardFailure(-1, index);
        BattleController.Instance.AddFunc(entrantUI.EnableButton); ;
    }
    public void ClearTmpChoiceSuccess(int index)
    {
        cardSelector.ClearTmpCardSuccess(-1, index);
        BattleController.Instance.AddFunc(entrantUI.EnableButton); ;
    }
    public void ClearTmpChoiceFailure(int index)
    {
        cardSelector.ClearTmpCardFailure(-1, index);
        BattleController.Instance.AddFunc(entrantUI.EnableButton); ;
    }


    /// <summary>
    /// カードトレードのStart用
    /// </summary>
    /// <param name="card_id"></param>
    public void StartBuryFromHand(int[] card_id, int mayNum, int mustNum, int powerID)
    {
        entrantUI.SelectEndButtonAction = BattleController.Instance.FinishTmpSelectCard;

        selectedCardFlagList.Clear();

        var s = DOTween.Sequence();

        cardSelector.StartSelectCard(card_id, mayNum, mustNum, powerID);
    }

    /// <summary>
    /// 手札を隠すツイン
    /// </summary>
    public Tween GetHidHandCardTween()
    {
        var s = DOTween.Sequence();
        foreach (var c in cardList)
        {
            c.TouchMode = Card.CardTouchMode.Ignore;
            s.Join(c.transform.DOMove(handPos.parent.position, 0.5f));
        }
        s.AppendCallback(() =>
        {
            handTouchArea.gameObject.SetActive(false);
        });
        // Touches are switched off at build time as well as by the callback, so the area is
        // already off before the slide plays.
        handTouchArea.gameObject.SetActive(false);
        return s;
    }

    /// <summary>
    /// The selector is always told. The local flag changes only when index is within
    /// selectedCardFlagList.
    /// </summary>
    public void SelectTmpCardSuccess(int cardID, int index)
    {
        cardSelector.SelectTmpCardSuccess(cardID, index);
        if (index >= 0 && index < selectedCardFlagList.Count)
        {
            selectedCardFlagList[index] = true;
        }
    }
    public void SelectTmpCardFailure(int cardID, int index)
    {
        cardSelector.SelectTmpCardFailure(cardID, index);
    }
    public void ClearTmpCardSuccess(int cardID, int index)
    {
        cardSelector.ClearTmpCardSuccess(cardID, index);
        if (index >= 0 && index < selectedCardFlagList.Count)
        {
            selectedCardFlagList[index] = false;
        }
    }
    public void ClearTmpCardFailure(int cardID, int index)
    {
        cardSelector.ClearTmpCardFailure(cardID, index);
    }

    /// <summary>
    /// Hand cards accept touches again at build time. The re-layout is queued separately on
    /// BattleController rather than placed in this sequence, and hand touches come back on at its
    /// end.
    /// </summary>
    public Tween FinishTmpActionTween()
    {
        var s = DOTween.Sequence();

        s.Append(cardSelector.FinishTmpAction());

        s.Append(EndSelectViewTween());
        foreach (var c in cardList)
        {
            c.TouchMode = Card.CardTouchMode.Pickup;
        }
        if (GetCardCount() != 0)
        {
            BattleController.Instance.AddTween(RelocationDrawCardSetTween());
        }
        s.Append(entrantUI.EndSelectCardTween());

        s.Append(entrantUI.EndSelectChoiceTween());

        s.AppendCallback(() =>
        {
            //マリガン：カード当たり判定戻し
            handTouchArea.gameObject.SetActive(true);
        });
        return s;
    }
    /// <summary>
    /// Toggles: an already selected card asks the controller to clear it, any other card asks to
    /// select it. The flag itself changes only in the Success handlers.
    /// </summary>
    public void SelectCardCheck(Card card)
    {
        if (selectedCardFlagList[card.HolderIndex])
        {
            BattleController.Instance.ClearTmpCard(card.ID, card.HolderIndex);
        }
        else
        {
            BattleController.Instance.SelectTmpCard(card.ID, card.HolderIndex);
        }
    }

    /// <summary>
    /// Collects every card before removing any, so removing one does not shift the indices still to
    /// be read. Indices [1, 3] in a five-card hand take the second and fourth cards. Nothing is
    /// animated or re-laid out here.
    /// </summary>
    public Card[] BuryFromHand(int[] ids, int[] index_set)
    {
        List<Card> deleteCards = new List<Card>();
        for (int i = 0; i < index_set.Length; i++)
        {
            deleteCards.Add(cardList[index_set[i]]);
        }
        for (int i = 0; i < deleteCards.Count; i++)
        {
            cardList.Remove(deleteCards[i]);
        }
        return deleteCards.ToArray();
    }



    /// <summary>
    /// Each Remove...All call takes and returns the first card, or null when the source is empty.
    /// Callers loop until null to empty a holder.
    /// </summary>
    public Card RemoveHandAll()
    {
        Card card = null;
        if (cardList.Count != 0)
        {
            card = cardList[0];
            cardList.RemoveAt(0);
        }
        return card;
    }
    /// <summary>
    /// Takes one card per call: table piles first, in pile order, then supply piles.
    /// </summary>
    public Card RemoveDropAll()
    {
        Card card = null;
        for (int i = 0; i < dropTableCardList.Count && card == null; i++)
        {
            if (dropTableCardList[i].Count != 0)
            {
                card = dropTableCardList[i][0];
                dropTableCardList[i].RemoveAt(0);
            }
        }
        for (int i = 0; i < dropSupplyCardList.Count && card == null; i++)
        {
            if (dropSupplyCardList[i].Count != 0)
            {
                card = dropSupplyCardList[i][0];
                dropSupplyCardList[i].RemoveAt(0);
            }
        }
        return card;
    }
    public Card RemoveGotAll()
    {
        Card card = null;
        if (gotCardList.Count != 0)
        {
            card = gotCardList[0];
            gotCardList.RemoveAt(0);
        }
        return card;
    }
    public Card RemoveNexkBackAll()
    {
        Card card = null;
        if (nextBackCardList.Count != 0)
        {
            card = nextBackCardList[0];
            nextBackCardList.RemoveAt(0);
        }
        return card;
    }


    /// <summary>
    /// 指定されたカードを山札へ。
    /// </summary>
    /// <param name="cards"></param>
    public Tween GoToDeckTween(Card[] cards)
    {
        var s = DOTween.Sequence();
        // The array is walked from last to first, and cards start moving at 0.1 s steps.
        Card[] revCards = cards.Reverse().ToArray();

        float interval = 0.1f;
        for (int i = 0; i < cards.Count(); i++)
        {
            Card card = revCards[i];
            s.InsertCallback(interval * i, () =>
            {
                card.cardObject.SetActive(true);
            });
            // Two cards trace as follows. The first moves from 0 to 0.2 s, then the deck grows
            // from 0.2 to 0.3 s and the card returns to the pool at 0.3 s. The second, inserted at
            // 0.1 s, moves from 0.1 to 0.3 s, its deck growth is appended from 0.3 to 0.4 s, and
            // it returns at 0.4 s.
            s.Insert(interval * i, card.transform.DOMove(deckPosition, 0.2f));
            s.Join(card.transform.DOLocalRotateQuaternion(q, 0.1f));
            // Each card raises deckNum by one at build time.
            s.Append(DeckScaleTween(1));
            s.AppendCallback(() =>
            {
                        CardPoolManager.Instance.RestitutionCard(card);
            });
            s.AppendCallback(() =>
            {
                Sound.PlaySe(Sound.SE.CardCut1);
            });
        }



        return s;
    }

    public void StartSelectDice(int[] dice_ids, int mayNum, int mustNum, int powerID)
    {
        entrantUI.SelectEndButtonAction = BattleController.Instance.FinishTmpSelectDice;

        selectedDiceFlagList.Clear();

        var s = DOTween.Sequence();
        // Dice are spaced diceWidthSpace apart and centred on the selection base.
        List<float> handPosList = AlignCenter.GetXSet(diceWidthSpace, dice_ids.Length);
        for (int i = 0; i < dice_ids.Length; i++)
        {
            Dice dice = diceManager.GetFreeDice();
            dice.Tachable = true;

            dice.SetFrontFaceColor(dice_ids[i]);
            dice.transform.SetParent(selectCardBasePos, false);
            dice.transform.localPosition = selectCardBasePos.localPosition + Vector3.right * handPosList[i];
            dice.name = "select" + i;

            // Index must match the position in selectDiceList and selectedDiceFlagList.
            // selectDiceList is cleared only by FinishTmpDiceActionTween, so that has to run
            // before the next StartSelectDice.
            dice.Index = i;
            dice.SelectCallback = SelectDiceCheck;
            selectDiceList.Add(dice);
            selectedDiceFlagList.Add(false);
        }

        s.Append(StartSelectViewTween());

        if (GetCardCount() != 0)
        {
            s.Append(GetHidHandCardTween());
        }

        BattleController.Instance.AddTween(s);
    }


    public void SelectTmpDiceSuccess(int diceID, int index)
    {
        Sequence s = DOTween.Sequence();
        var d = selectDiceList[index];

        // Lifts the die one unit in local Z over 0.2 s. The flag turns true only when the lift
        // ends, so a tap during the move still sees it unselected.
        s.Append(d.transform.DOLocalMoveZ(d.transform.localPosition.z + 1, 0.2f));
        s.AppendCallback(() =>
        {
            selectedDiceFlagList[index] = true;
        });

        BattleController.Instance.AddTween(s);

    }
    public void SelectTmpDiceFailure(int diceID, int index)
    {
    }
    public void ClearTmpDiceSuccess(int diceID, int index)
    {
        Sequence s = DOTween.Sequence();

        var d = selectDiceList[index];
        // Lowers the die by the same unit and clears its flag once the move ends.
        s.Append(d.transform.DOLocalMoveZ(d.transform.localPosition.z - 1, 0.2f));
        s.AppendCallback(() =>
        {
            selectedDiceFlagList[index] = false;
        });

        BattleController.Instance.AddTween(s);
    }
    public void ClearTmpDiceFailure(int diceID, int index)
    {
    }


    public Tween FinishTmpDiceActionTween()
    {
        var s = DOTween.Sequence();

        s.Append(EndSelectViewTween());
        // Dice go back to the pool at build time, before the view-collapse tween plays.
        for (int i = 0; i < selectDiceList.Count; i++)
        {
            diceManager.RestitutionDice(selectDiceList[i]);
        }
        selectDiceList.Clear();


        foreach (var c in cardList)
        {
            c.TouchMode = Card.CardTouchMode.Pickup;
        }

        s.Append(entrantUI.EndSelectCardTween());

        return s;
    }

    /// <summary>
    /// Sends the die's Color as its id. Like cards, the flag changes only after the controller
    /// reports success.
    /// </summary>
    public void SelectDiceCheck(Dice dice)
    {
        if (selectedDiceFlagList[dice.Index])
        {
            BattleController.Instance.ClearTmpDice(dice.Color, dice.Index);
        }
        else
        {
            BattleController.Instance.SelectTmpDice(dice.Color, dice.Index);
        }
    }
    /// <summary>
    /// 取り除き開始
    /// </summary>
    /// <param name="card_id">Card identifier.</param>
    public void StartTmpSelectFromHand(int[] card_id, int mayNum, int mustNum, int powerID)
    {
        entrantUI.SelectEndButtonAction = BattleController.Instance.FinishTmpSelectCard;

        selectedCardFlagList.Clear();

        var s = DOTween.Sequence();

        List<float> handPosList = AlignCenter.GetXSet(FrameWidthSpace, card_id.Length);
        // Each id becomes a pooled card on the selection base. It ignores normal touches and
        // reports taps through SelectCardCheck, with HolderIndex equal to its position among the
        // selection flags.
        for (int i = 0; i < card_id.Length; i++)
        {
            Card card = CardPoolManager.Instance.GetFreeCard();

            card.SetCard(card_id[i]);

            card.HolderIndex = i;
            card.Holder = Card.CardHolder.Select;
            card.TouchMode = Card.CardTouchMode.Ignore;
            card.transform.SetParent(selectCardBasePos, false);
            card.transform.localPosition = selectCardBasePos.localPosition + Vector3.right * handPosList[i];
            card.transform.localRotation = Quaternion.Euler(0, 180, 0);
            card.name = "select" + i;

            card.SelectCallback = SelectCardCheck;
            selectCardList.Add(card);
            selectedCardFlagList.Add(false);
        }

        // Order: selection prompt, open the view, re-lay the hand, then hide it. Both count checks
        // use the count at build time.
        s.Append(entrantUI.StartSelectCardTween(powerID, mayNum, mustNum));

        s.Append(StartSelectViewTween());
        if (GetCardCount() != 0)
        {
            s.Append(RelocationDrawCardSetTween());
        }

        if (GetCardCount() != 0)
        {
            s.Append(GetHidHandCardTween());
        }

        BattleController.Instance.AddTween(s);
    }


    /// <summary>
    /// Returns false only when the card is null. The destroy tween is queued, so callers drop the
    /// card from their list now while it disappears later.
    /// </summary>
    public bool VanishCard(int cardId, int cardIndex, Card _c)
    {
        Card c = _c;
        if (c == null)
        {
            return false;
        }

        BattleController.Instance.AddFunc(
            () =>
            {
                c.GetDestroyTweem();
            });
        return true;
    }
    public void VanishCardhand(int cardId, int cardIndex)
    {
        Card c = cardList[cardIndex];
        if (this.VanishCard(cardId, cardIndex, c))
        {
            cardList.Remove(c);
        }
    }
    public void VanishCardDroppedSupply(int pileIndex, int cardId, int cardIndex)
    {
        // Missing pile or card index returns quietly without queuing anything.
        if (dropSupplyCardList.Count <= pileIndex)
        {
            return;
        }
        if (dropSupplyCardList[pileIndex].Count <= cardIndex)
        {
            return;
        }
        Card c = dropSupplyCardList[pileIndex][cardIndex];
        if (this.VanishCard(cardId, cardIndex, c))
        {
            dropSupplyCardList[pileIndex].RemoveAt(cardIndex);
        }
    }
    public void VanishCardDroppedTable(int pileIndex, int cardId, int cardIndex)
    {
        if (dropTableCardList.Count <= pileIndex)
        {
            return;
        }
        if (dropTableCardList[pileIndex].Count <= cardIndex)
        {
            return;
        }
        Card c = dropTableCardList[pileIndex][cardIndex];
        if (this.VanishCard(cardId, cardIndex, c))
        {
            dropTableCardList[pileIndex].Remove(c);
        }
    }
    public void VanishCardGot(int cardId, int cardIndex)
    {
        Card c = gotCardList[cardIndex];
        if (this.VanishCard(cardId, cardIndex, c))
        {
            gotCardList.Remove(c);
        }
    }
    public void VanishCardNextGot(int cardId, int cardIndex)
    {
        Card c = nextBackCardList[cardIndex];
        if (this.VanishCard(cardId, cardIndex, c))
        {
            nextBackCardList.Remove(c);
        }
    }
    /// <summary>
    /// Queues a point refresh for every card held in the hand, drop, got and next-back lists.
    /// Selection cards are not included.
    /// </summary>
    public void UpdateCardView()
    {
        foreach (Card c in cardList)
        {
            BattleController.Instance.AddFunc(c.UpdateAppPoint);
        }
        foreach (List<Card> list in dropTableCardList)
        {
            foreach (Card c in list)
            {
                BattleController.Instance.AddFunc(c.UpdateAppPoint);
            }
        }
        foreach (List<Card> list in dropSupplyCardList)
        {
            foreach (Card c in list)
            {
                BattleController.Instance.AddFunc(c.UpdateAppPoint);
            }
        }
        foreach (Card c in gotCardList)
        {
            BattleController.Instance.AddFunc(c.UpdateAppPoint);
        }
        foreach (Card c in nextBackCardList)
        {
            BattleController.Instance.AddFunc(c.UpdateAppPoint);
        }
    }

    public void HandCardsTmpDataUpdateHandler(System.Object sender, HandCardsTmpDataUpdateEventArgs args)
    {
        // The arrays are parallel and matched by hand position. Null placeholder slots and cards
        // whose ID differs from the reported one are skipped.
        for (int i = 0; i < args.cardsId.Length; i++)
        {
            if (cardList[i]!=null&&args.cardsId[i] == cardList[i].CardData.Id)
            {
                cardList[i].SetTmpDropType(args.cardsDropType[i]);
                Debugger.LogRed("xxxxx", cardList[i].IsAttackCard, args.cardsId[i]);
                Debugger.LogRed("xxxxx", cardList[i].IsPurchaseCard, args.cardsId[i]);
                cardList[i].SetTmpPoint(args.cardsBp[i], args.cardsGp[i]);
            }
        }
    }

    /// <summary>
    /// ハンドの均等配置x軸配列
    /// </summary>
    List<float> handPosList = new List<float>();
    /// <summary>
    /// 手札の広さ
    /// </summary>
    public float FrameWidthSpace = 1.2f;
    public float DrowTop = 2;


    /// <summary>
    /// Shared local rotation for cards drawn from, added to or returned toward the deck.
    /// </summary>
    readonly Quaternion q = Quaternion.Euler(new Vector3(0, 180, 180));//クォータニオンの宣言時 q.xとかできないので注意
}
