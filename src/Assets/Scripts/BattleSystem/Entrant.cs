/*
 * Mirrors one battle participant's model events onto scene objects: the supply, hand, trash and
 * shared table. SetUp stores the participant index, passes it to supply and trash, finds the
 * Table, subscribes to that model entrant's events and snaps the hand and select transforms to
 * their anchors. Each handler turns one model event into calls on Supply, Hand, Trash, Table or
 * EntrantUI. Most of them queue tweens or callbacks on BattleController with AddTween or AddFunc
 * instead of animating directly. Card objects come from CardPoolManager and are handed back to it
 * when table figures are removed. SetUp must run before any event arrives, because table and
 * myIndex are only assigned there.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Object = UnityEngine.Object;
using Unlight.Models;
using System.Collections.Generic;

/// <summary>
/// Until SetUp(index) is called, table is null and no model events are received.
/// </summary>
public class Entrant : MonoBehaviour
{

    [SerializeField]
    private Supply supply;

    [SerializeField]
    private Hand hand;

    [SerializeField]
    private Trash trash;

    [SerializeField]
    private Transform cameraTransform;

    /// <summary>
    /// SetUp copies the position and rotation of each *Pos anchor onto its paired transform
    /// (MyHand, OtherHand, Select). The anchors themselves are never moved.
    /// </summary>
    [SerializeField]
    private Transform MyHand;

    [SerializeField]
    private Transform MyHandPos;

    [SerializeField]
    private Transform OtherHand;

    [SerializeField]
    private Transform OtherHandPos;

    [SerializeField]
    private Transform Select;

    [SerializeField]
    private Transform SelectPos;
    
    /// <summary>
    /// Looked up by the object name "Table" in SetUp. The droppable-effect methods and every table
    /// handler dereference it.
    /// </summary>
    Table table;
    /// <summary>
    /// Selects which entry of Game.Instance.EntrantSet this component listens to. The same value is
    /// passed to supply and trash.
    /// </summary>
    int myIndex = 0;

    Dictionary<int, Card> cardList = new Dictionary<int, Card>();

    readonly Quaternion q = Quaternion.Euler(0, 180, 180);
    
    public Supply GetSupply()
    {
        return supply;
    }

    public Table GetTable()
    {
        return table;
    }

    public Hand GetHand()
    {
        return hand;
    }

    public Trash GetTrash()
    {
        return trash;
    }

    public Transform GetCameraTransform()
    {
        return cameraTransform;
    }

    EntrantUI _entrantUI;
    /// <summary>
    /// Looks up the scene object named EntrantUI on first use and caches the component. Casting to
    /// object makes the test a plain reference comparison rather than Unity's overloaded null
    /// check.
    /// </summary>
    EntrantUI entrantUI
    {
        get
        {
            return _entrantUI = (object)_entrantUI != null ?
                _entrantUI : GameObject.Find("EntrantUI").GetComponent<EntrantUI>();
        }
    }

    public void PlayAtackCardDroppableEffect()
    {
        this.table.PlayAtackCardDroppableEffect();
    }

    /// <summary>
    /// Highlights purchase targets on both the table and the supply. PlayAtackCardDroppableEffect
    /// highlights only the table.
    /// </summary>
    public void PlayPurchaseCardDroppableEffect()
    {
        this.table.PlayPurchaseCardDroppableEffect();
        supply. PlayPurchaseCardDroppableEffect();
    }

    /// <summary>
    /// Combines the attack and purchase highlights. StopCardDroppableEffect clears the table and
    /// supply highlights in one call.
    /// </summary>
    public void PlayAllCardDroppableEffect()
    {
        this.table.PlayAtackCardDroppableEffect();
        this.table.PlayPurchaseCardDroppableEffect();
        supply.PlayPurchaseCardDroppableEffect();
    }

    public void StopCardDroppableEffect()
    {
        this.table.StopCardDroppableEffect();
        supply.StopCardDroppableEffect();
    }
    /// <summary>
    /// Optional camera set in the inspector. Start destroys its whole GameObject when it is
    /// assigned.
    /// </summary>
    [SerializeField]
    Camera debCam;
    void Start()
    {
        if (debCam != null)
        {
            Destroy(debCam.gameObject);
        }
    }

    /// <summary>
    /// myIndex must be set before SetEventHandler, which reads it to choose the model entrant. The
    /// table must be found before any event handler that uses it can fire.
    /// </summary>
    public void SetUp(int index)
    {
        myIndex = index;
        supply.SetMyIndex(myIndex);
        trash.SetMyIndex(myIndex);
        table = GameObject.Find("Table").GetComponent<Table>();

        SetEventHandler();

        MyHand.position = MyHandPos.position;
        MyHand.rotation = MyHandPos.rotation;
        OtherHand.position = OtherHandPos.position;
        OtherHand.rotation = OtherHandPos.rotation;

        Select.position = SelectPos.position;
        Select.rotation = SelectPos.rotation;
    }

    void Update()
    {

    }

    void StartGame()
    {
      
    }

    /// <summary>
    /// Each call adds another subscription with +=, so calling SetUp more than once makes every
    /// handler run once per call.
    /// </summary>
    void SetEventHandler()
    {
        var entrant = Unlight.Models.Game.Instance.EntrantSet[myIndex];
        entrant.GotActionEvent += GotActionHandler;
        entrant.FailedGotActionEvent += FailedGotActionHandler;
        entrant.GotArtifactEvent += GotArtifactHandler;
        entrant.GotArtifactFromOtherEvent += GotArtifactFromOtherHandler;
        entrant.FailedGotArtifactEvent += FailedGotArtifactHandler;
        entrant.DefeatMonsterEvent += DefeatMonsterHandler;
        entrant.DefeatMonsterFromOtherEvent += DefeatMonsterFromOtherHandler;
        entrant.FailedDefeatMonsterEvent += FailedDefeatMonsterHandler;
        entrant.TurnEndEvent += TurnEndHandler;
        entrant.DrawCardSetEvent += DrawCardSetHandler;
        entrant.UpdateCanGetSupplyEvent += UpdateCanGetSupplyHandler;
        entrant.UpdateCanGetTableEvent += UpdateCanGetTableHandler;
        entrant.StartAddChosenDiceEvent += StartAddChosenDiceHandler;
        entrant.StartThrowFromDeckEvent += StartThrowFromDeckHandler;
        entrant.StartBuryFromHandEvent += StartBuryFromHandHandler;
        entrant.SelectTmpCardSuccessEvent += SelectTmpCardSuccessHandler;
        entrant.SelectTmpCardFailureEvent += SelectTmpCardFailureHandler;
        entrant.ClearTmpCardSuccessEvent += ClearTmpCardSuccessHandler;
        entrant.ClearTmpCardFailureEvent += ClearTmpCardFailureHandler;
        entrant.FinishTmpActionEvent += FinishTmpActionHandler;
        entrant.BuryFromDeckCardsEvent += BuryFromDeckCardsHandler;
        entrant.BuryFromHandCardsEvent += BuryFromHandCardsHandler;
        entrant.StartTmpSelectFromHandEvent += StartTmpSelectFromHandHandler;
        entrant.ThrowCardsFromHandEvent += ThrowCardsFromHandHandler;
        entrant.StartSelectDiceEvent += StartSelectDiceHandler;
        entrant.SelectTmpDiceSuccessEvent += SelectTmpDiceSuccessHandler;
        entrant.SelectTmpDiceFailureEvent += SelectTmpDiceFailureHandler;
        entrant.ClearTmpDiceSuccessEvent += ClearTmpDiceSuccessHandler;
        entrant.ClearTmpDiceFailureEvent += ClearTmpDiceFailureHandler;
        entrant.FinishTmpDiceActionEvent += FinishTmpDiceActionHandler;
        entrant.AddNextBackCardEvent += AddNextBackCardHandler;
        entrant.AddNextBackCardFromHandEvent += AddNextBackCardFromHandHandler;
        entrant.GotCardEvent += GotCardHandler;
        entrant.GotCardToDeckEvent += GotCardToDeckHandler;
        entrant.DrawNextBackCardEvent += DrawNextBackCardHandler;
        entrant.ThrowCardsFromDeckEvent += ThrowCardsFromDeckHandler;
        entrant.SelectTmpChoiceSuccessEvent += SelectTmpChoiceSuccessHandler;
        entrant.SelectTmpChoiceFailureEvent += SelectTmpChoiceFailureHandler;
        entrant.ClearTmpChoiceSuccessEvent += ClearTmpChoiceSuccessHandler;
        entrant.ClearTmpChoiceFailureEvent += ClearTmpChoiceFailureHandler;
        entrant.UpdateSupplyCardPriceEvent += UpdateSupplyCardPriceHandler;
        entrant.AddDirectHandCardEvent += AddDirectHandCardHandler;
        entrant.ClearHandEvent += ClearHandHandler;
        entrant.UpdateCardViewEvent += UpdateCardViewHandler;
        entrant.VanishCardEvent += VanishCardHandler;
        entrant.FinalizeTmpSelectEvent += FinalizeTmpSelectHandler;
        entrant.DeadEvent += DeadHandler;


    }

    /// <summary>
    /// The supply card at args.Index is flagged first and then removed at that same index. The
    /// removed Card is the one tweened into the hand's got area through BattleController's tween
    /// queue.
    /// </summary>
    void GotActionHandler( object sender, CardEventArgs args )
    {
        Game.Instance.PlayerEntrant().ClearPiledCard(args.Index, false);

        supply.GetCard(args.Index).BattleGotAction(true);

        var card = supply.RemoveAt(args.Index);
        BattleController.Instance.AddTween(hand.GoToGotTween(card));
    }

    void FailedGotActionHandler( object sender, CardEventArgs args )
    {
        supply.GetCard(args.Index).BattleGotAction(false);
        Debugger.LogYellow("FailedGotActionHandler" + sender + ":" + args);
    }

    /// <summary>
    /// An Index of 0xff or above does not name a table slot. For those, a pooled card is built from
    /// args.ID, placed 10 units along the main camera's up vector and tweened into the hand. Lower
    /// indices take the figure from that table slot instead.
    /// </summary>
    void GotArtifactHandler( object sender, CardEventArgs args )
    {
        if (args.Index >= 0xff)
        {
            var card = CardPoolManager.Instance.GetFreeCard();
            card.SetCard(args.ID);

            card.BattleGotArtifact(true);
            card.transform.position = Camera.main.transform.position + Camera.main.transform.up * 10;
            card.SetShowParamGet();
            BattleController.Instance.AddTween(hand.GoToGotTween(card));


        }
        else
        {
            table.GetCard(args.Index).BattleGotArtifact(true);

            Debugger.LogYellow("GotArtifactHandler" + sender + ":" + args);
            Figure figure = table.RemoveAt(args.Index);
            Card card = figure.AttachedCard;
            // Returning the figure to the pool is queued as a callback, not done immediately.
            BattleController.Instance.AddFunc(()=>
            {
                CardPoolManager.Instance.RestitutionFigure(figure);
            });
            // This parses as (card == null) == false, so the branch runs only when the figure
            // carried a card. That card is re-activated by a queued callback before its got tween
            // is queued.
            if (card == null == false)
            {
                BattleController.Instance.AddFunc(() => { card.cardObject.SetActive(true); });
                BattleController.Instance.AddTween(hand.GoToGotTween(card));
            }
        }
    }

    /// <summary>
    /// Another entrant took the artifact. The figure is removed and plays its defeat, and its card
    /// goes back to the pool, all immediately rather than queued. The artifact ID is then shown on
    /// that entrant's avatar, chosen by args.EntrantIdx.
    /// </summary>
    void GotArtifactFromOtherHandler( object sender, OtherCardEventArgs args )
    {
        Debugger.LogYellow("GotArtifactFromOtherHandler" + sender + ":" + args);
        Figure figure = table.RemoveAt(args.Index);
        Card card = figure.AttachedCard;
        figure.DefeatMonster();
        CardPoolManager.Instance.RestitutionCard(card);

        entrantUI.GetEntrantAvatar(args.EntrantIdx).GotArtifact(args.ID);
    }

    void FailedGotArtifactHandler( object sender, CardEventArgs args )
    {
        table.GetCard(args.Index).BattleGotArtifact(false);
        Debugger.LogYellow("FailedGotArtifactHandler" + sender + ":" + args);
    }

    /// <summary>
    /// Unlike DefeatMonsterFromOtherHandler, this path does not check whether RemoveAt returned
    /// null.
    /// </summary>
    void DefeatMonsterHandler( object sender, CardEventArgs args )
    {
        Debugger.LogYellow("DefeatMonsterHandler" + sender + ":" + args);
        Figure figure = table.RemoveAt(args.Index);
        Card card = figure.AttachedCard;
        figure.DefeatMonster();
        CardPoolManager.Instance.RestitutionCard(card);
    }

    void DefeatMonsterFromOtherHandler( object sender, CardEventArgs args )
    {
        // The table listing is captured before RemoveAt, so the log shows the figures as they were
        // when the index failed to resolve.
        var tableFigoht = table.FigureListToString();
        Figure figure = table.RemoveAt(args.Index);
        if (figure == null)
        {
            Debugger.LogFatal("FATAL ERROR figure is null." + args.ToString());
            Debugger.LogFatal("FATAL NULL Table Figure is" + tableFigoht);
            return;
        }
        Card card = figure.AttachedCard;
        figure.DefeatMonster();
        CardPoolManager.Instance.RestitutionCard(card);
    }

    /// <summary>
    /// Uses GetFigure rather than RemoveAt, so on failure the figure stays on the table and only
    /// plays its failed-defeat response.
    /// </summary>
    void FailedDefeatMonsterHandler( object sender, CardEventArgs args )
    {
        var tableFigoht = table.FigureListToString();
        Figure figure = table.GetFigure(args.Index);
        if (figure == null )
        {
            Debugger.LogFatal("FATAL ERROR figure is null." + args.ToString());
            Debugger.LogFatal("FATAL NULL Table Figure is" + table.FigureListToString());
            return;
        }
        figure.FailedDefeatMonster();
    }

    /// <summary>
    /// Passes the ID set to the supply, which uses it to update which of its cards can be obtained.
    /// The table version below does the same for table figures.
    /// </summary>
    public void UpdateCanGetSupplyHandler( object sender, CardSetEventArgs args )
    {
        Debugger.LogAlert(args.IDSet);
        supply.UpdateCanGet(args.IDSet);
    }

    public void UpdateCanGetTableHandler( object sender, CardSetEventArgs args )
    {
        Debugger.LogAlert(args.IDSet);
        table.UpdateCanGet(args.IDSet);
    }

    /// <summary>
    /// This and the other Start* selection handlers forward the candidate ID set, the optional and
    /// required counts and the power ID to Hand unchanged.
    /// </summary>
    public void StartAddChosenDiceHandler( object sender, SelectCardEventArgs args )
    {
        hand.StartAddChosenDice(args.IDSet, args.MayNum, args.MustNum, args.PowerID);
    }

    public void StartThrowFromDeckHandler( object sender, SelectCardEventArgs args )
    {
        hand.StartThrowFromDeck(args.IDSet, args.MayNum, args.MustNum, args.PowerID);
    }

    /// <summary>
    /// The choice handlers pass only the index. The card and dice handlers below pass both the ID
    /// and the index.
    /// </summary>
    public void SelectTmpChoiceSuccessHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpChoiceSuccess(args.Index);
    }

    public void SelectTmpChoiceFailureHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpChoiceFailure(args.Index);
    }

    public void ClearTmpChoiceSuccessHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpChoiceSuccess(args.Index);
    }

    public void ClearTmpChoiceFailureHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpChoiceFailure(args.Index);
    }

    /// <summary>
    /// Applies a new price to a single supply pile, identified by PileIndex. ClearHandHandler
    /// resets all supply prices at the end of a turn clean-up.
    /// </summary>
    public void UpdateSupplyCardPriceHandler( object sender, SupplyUpdateCardPriceArgs args )
    {
        supply.UpdateSupplyCardPrice(args.PileIndex, args.ChangedPrice);
    }

    public void StartBuryFromHandHandler( object sender, SelectCardEventArgs args )
    {
        hand.StartBuryFromHand(args.IDSet, args.MayNum, args.MustNum, args.PowerID);
    }

    public void SelectTmpCardSuccessHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpCardSuccess(args.ID, args.Index);
    }

    public void SelectTmpCardFailureHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpCardFailure(args.ID, args.Index);
    }

    public void ClearTmpCardSuccessHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpCardSuccess(args.ID, args.Index);
    }

    public void ClearTmpCardFailureHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpCardFailure(args.ID, args.Index);
    }

    public void FinishTmpActionHandler( object sender, EventArgs args )
    {
        Debugger.LogAlert();
        BattleController.Instance.AddTween(hand.FinishTmpActionTween());

    }

    /// <summary>
    /// An empty set queues nothing. Each card starts at the deck position and is inserted at i *
    /// 0.12 s, so the animations overlap. For example, three IDs start at 0, 0.12 and 0.24 s, and
    /// each start is paired with a one-step deck shrink.
    /// </summary>
    public void ThrowCardsFromDeckHandler( object sender, CardSetEventArgs args )
    {
        if (args.IDSet.Length == 0)
        {
            return;
        }
        var sequence = DOTween.Sequence();
        var cards = new Card[args.IDSet.Length];


        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = CardPoolManager.Instance.GetFreeCard();
            cards[i].SetCard(args.IDSet[i]);
            cards[i].transform.position = hand.GetDeckPosition();
            cards[i].SetShowParamNon();
        }
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].SetCard(args.IDSet[i]);
            cards[i].SetShowParamNon();
            sequence.Insert(i * 0.12f, hand.DeckScaleTween(-1));
            sequence.Insert(i * 0.12f, trash.GoToTween(cards[i]));
        }
        BattleController.Instance.AddTween(sequence);
    }

    /// <summary>
    /// Uses Append, so each card waits for the previous one. Before a card is added, a deckNum of
    /// zero or less appends RefreshPlayerDeck, which moves the trash back into the deck first.
    /// deckNum is read while the sequence is being built, not while it plays.
    /// </summary>
    public void BuryFromDeckCardsHandler( object sender, CardSetEventArgs args )
    {
        if (args.IDSet.Length == 0)
        {
            return;
        }
        var sequence = DOTween.Sequence();
        var cards = new Card[args.IDSet.Length];


        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = CardPoolManager.Instance.GetFreeCard();
            cards[i].SetCard(args.IDSet[i]);
            cards[i].transform.position = hand.GetDeckPosition();
            cards[i].SetShowParamNon();
        }
        for (int i = 0; i < cards.Length; i++)
        {
            if (hand.deckNum <= 0)
            {
                sequence.Append(RefreshPlayerDeck());
            }
            cards[i].SetCard(args.IDSet[i]);
            cards[i].SetShowParamNon();
            sequence.Append(hand.DeckScaleTween(-1));
            sequence.Append(table.GoToBuryTween(cards[i]));
        }
        BattleController.Instance.AddTween(sequence);
    }

    public void BuryFromHandCardsHandler( object sender, CardSetEventArgs args )
    {
        if (args.IDSet.Length == 0)
        {
            return;
        }

        var sequence = DOTween.Sequence();

        // Hand removes and returns the Card objects for these IDs and indices. Each returned card
        // is relabelled from args.IDSet at the same position, so the array must not be longer than
        // IDSet.
        var cards = hand.BuryFromHand(args.IDSet, args.IndexSet);


        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].SetCard(args.IDSet[i]);
            cards[i].SetShowParamNon();
            sequence.Append(table.GoToBuryTween(cards[i]));
        }

        // Remaining hand cards are re-laid out only after all the bury tweens, and only if any
        // cards are left.
        if (hand.GetCardCount() > 0)
        {

            sequence.Append(hand.RelocationDrawCardSetTween());
        }
        BattleController.Instance.AddTween(sequence);
    }

    /// <summary>
    /// The player's timer is paused while the selection is open. ThrowCardsFromHandHandler resumes
    /// it.
    /// </summary>
    public void StartTmpSelectFromHandHandler( object sender, SelectCardEventArgs args )
    {
        entrantUI.PausePlayerTimer();
        hand.StartTmpSelectFromHand(args.IDSet, args.MayNum, args.MustNum, args.PowerID);
    }

    public void ThrowCardsFromHandHandler( object sender, CardSetEventArgs args )
    {
        // The timer is resumed before the empty check, so an empty throw still un-pauses it.
        entrantUI.ResumePlayerTimer();
        if (args.IDSet.Length == 0)
        {
            return;
        }

        var sequence = DOTween.Sequence();

        var cards = hand.BuryFromHand(args.IDSet, args.IndexSet);
        Debugger.LogFatal(Time.frameCount);
        Debugger.LogAlert(cards);
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].SetCard(args.IDSet[i]);
            cards[i].SetShowParamNon();
            // Same flow as BuryFromHandCardsHandler, except the cards go to the trash instead of
            // the table's bury area.
            sequence.Append(trash.GoToTween(cards[i]));
        }

        if (hand.GetCardCount() > 0)
        {

            sequence.Append(hand.RelocationDrawCardSetTween());
        }
        BattleController.Instance.AddTween(sequence);
    }

    public void StartSelectDiceHandler( object sender, SelectCardEventArgs args )
    {
        hand.StartSelectDice(args.IDSet, args.MayNum, args.MustNum, args.PowerID);
    }

    public void SelectTmpDiceSuccessHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpDiceSuccess(args.ID, args.Index);
    }

    public void SelectTmpDiceFailureHandler( object sender, CardEventArgs args )
    {
        hand.SelectTmpDiceFailure(args.ID, args.Index);
    }

    public void ClearTmpDiceSuccessHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpDiceSuccess(args.ID, args.Index);
    }

    public void ClearTmpDiceFailureHandler( object sender, CardEventArgs args )
    {
        hand.ClearTmpDiceFailure(args.ID, args.Index);
    }

    /// <summary>
    /// Mirrors FinishTmpActionHandler for dice selection and queues the hand's dice finishing
    /// tween.
    /// </summary>
    public void FinishTmpDiceActionHandler( object sender, EventArgs args )
    {
        Debugger.LogAlert();
        BattleController.Instance.AddTween(hand.FinishTmpDiceActionTween());

    }

    /// <summary>
    /// Spawns a face-hidden pooled card 10 units up from the main camera and tweens it into the
    /// hand's next-back area.
    /// </summary>
    public void AddNextBackCardHandler( object sender, CardEventArgs args )
    {
        var card = CardPoolManager.Instance.GetFreeCard();
        card.SetCard(args.ID);

        card.transform.position = Camera.main.transform.position + Camera.main.transform.up * 10;
        card.SetShowParamNon();
        BattleController.Instance.AddTween(hand.GoToNextBackTween(card));
    }

    public void AddNextBackCardFromHandHandler( object sender, CardEventArgs args )
    {
        // No new card is created here; Hand moves its existing card, found by ID and index, into
        // the next-back area.
        BattleController.Instance.AddTween(hand.GoToNextBackFromHandTween(args.ID, args.Index));
    }

    /// <summary>
    /// The card goes to the top of the deck when To equals CardExtendedMovement.Deck. Any other
    /// destination sends it to the got area. The else-if condition is therefore always true when
    /// reached.
    /// </summary>
    public void GotCardHandler( object sender, GotCardEventArgs args )
    {
        var card = CardPoolManager.Instance.GetFreeCard();
        card.SetCard(args.CardId);
        card.BattleGotArtifact(true);
        card.transform.position = Camera.main.transform.position + Camera.main.transform.up * 10;
        card.SetShowParamGet();
        if (args.To != (int)CardExtendedMovement.Deck)
        {
            BattleController.Instance.AddTween(hand.GoToGotTween(card));
        }
        else if (args.To == (int)CardExtendedMovement.Deck)
        {
            BattleController.Instance.AddTween(hand.GoToGotDeckTopTween(card));
        }
    }

    /// <summary>
    /// Queues the move only if Hand confirms it can find that got card. Otherwise it logs the ID
    /// and index, and nothing moves.
    /// </summary>
    public void GotCardToDeckHandler( object sender, CardEventArgs args )
    {
        if (hand.CanTweenFromGotCard(args.ID, args.Index))
        {
            BattleController.Instance.AddTween(hand.GoGotCardToTopDeckTween(args.ID, args.Index));
        }
        else
        {
            Debugger.LogFatal("ERROR, Invalid Command", args.ID, args.Index);
        }
    }

    /// <summary>
    /// An empty ID set queues no tween. AddDirectHandCardHandler below applies the same rule.
    /// </summary>
    public void DrawNextBackCardHandler( object sender, CardSetEventArgs args )
    {
        if (args.IDSet.Length != 0)
        {
            BattleController.Instance.AddTween(hand.GetDrawNextBackCardSetTween(args.IDSet));
        }
    }

    public void AddDirectHandCardHandler( object sender, CardSetEventArgs args )
    {
        if (args.IDSet.Length != 0)
        {
            BattleController.Instance.AddTween(hand.GetDirectAddCardTween(args.IDSet));
        }
    }

    /// <summary>
    /// Uses JoinTween, unlike the other handlers, for both the player UI move-down and the
    /// hand-hiding tween.
    /// </summary>
    void TurnEndHandler( object sender, EventArgs args )
    {
        BattleController.Instance.JoinTween(BattleController.Instance.MoveDownPlayerUI());
        BattleController.Instance.JoinTween(hand.GetHidHandCardTween());
    }

    /// <summary>
    /// Empties the drop, got and hand areas, in that order, into the trash. i restarts at 0 for
    /// each area to index that area's ID array, while sortOrder keeps counting across all three.
    /// With 2 dropped, 1 got and 3 hand cards, the start times are 0, 0.1, 0.2, 0.3, 0.4 and 0.5 s.
    /// </summary>
    void ClearHandHandler( object sender, ClearHandArgs args )
    {
        Debugger.LogRed("ClearHandHandler" + sender + ":", myIndex, args.DroppedIds, args.GotIds, args.HandIds);
        int i = 0;
        Sequence trashSequence = null;
        Card card = null;

        int sortOrder = 0;
        float dulation = 0.1f;
        i = 0;
        while ((card = hand.RemoveDropAll()) != null)
        {
            // The sequence is created only when a card is found, so nothing is queued if every
            // area was already empty.
            if (trashSequence == null) trashSequence = DOTween.Sequence();
            if (i < args.DroppedIds.Length)
            {
                card.SetCard(args.DroppedIds[i]);
                card.SetShowParamNon();
                trashSequence.Insert(sortOrder++ * dulation, trash.GoToTween(card));
            }
            else
            {

                Debugger.LogFatal("本来は無いはず remove drop all",i);
            }
            i++;

        }

        i = 0;
        while ((card = hand.RemoveGotAll()) != null)
        {
            if (trashSequence == null) trashSequence = DOTween.Sequence();
            if (i < args.GotIds.Length)
            {
                card.SetCard(args.GotIds[i]);
                card.SetShowParamNon();
                trashSequence.Insert(sortOrder++ * dulation, trash.GoToTween(card));
            }
            else
            {
                Debugger.LogFatal("本来は無いはず remove got all",i);
            }
            i++;
        }

        i = 0;
        while ((card = hand.RemoveHandAll()) != null)
        {
            if (trashSequence == null) trashSequence = DOTween.Sequence();
            if (i < args.HandIds.Length)
            {
                card.SetCard(args.HandIds[i]);
                card.SetShowParamNon();
                trashSequence.Insert(sortOrder++ * dulation, trash.GoToTween(card));
            }
            else
            {
                Debugger.LogFatal("本来は無いはず remove hand all",i);
            }
            i++;
        }

        // Supply prices are reset whether or not any cards were moved.
        supply.ResetSupplyCardPrice();
        if (trashSequence != null)
        {
            BattleController.Instance.AddTween(trashSequence);
        }
    }

    /// <summary>
    /// The IDs themselves are not passed on. The set is only checked for being non-empty before
    /// Hand builds its own draw tween.
    /// </summary>
    public void DrawCardSetHandler( object sender, CardSetEventArgs args )
    {

        if (args.IDSet.Length != 0)
        {
            BattleController.Instance.AddTween(hand.GetDrawCardSetTween(true));
        }
    }

    /// <summary>
    /// Clears both the model trash of the player entrant and the on-screen trash. The cleared cards
    /// are fed into the deck tween, which is returned unqueued so the caller can place it, as
    /// BuryFromDeckCardsHandler does.
    /// </summary>
    public Tween RefreshPlayerDeck()
    {
        Game.Instance.PlayerEntrant().ClearTrashCard();
        return hand.GoToDeckTween(trash.ClearTrash());
    }

    /// <summary>
    /// The three view refreshes are queued as callbacks in supply, hand, trash order rather than
    /// called directly.
    /// </summary>
    void UpdateCardViewHandler( object sender, EventArgs e )
    {
        BattleController.Instance.AddFunc(supply.UpdateCardView);
        BattleController.Instance.AddFunc(hand.UpdateCardView);
        BattleController.Instance.AddFunc(trash.UpdateCardView);
    }

    /// <summary>
    /// Vanishing toward NowPlay, Bury, Deck or Trash needs no view change here. Any value not
    /// listed is also ignored.
    /// </summary>
    void VanishCardHandler( object sender, VanishCardEventArgs args )
    {
        switch (args.Dist)
        {
            case (int)CardExtendedMovement.NowPlay:
            case (int)CardExtendedMovement.Bury:
            case (int)CardExtendedMovement.Deck:
            case (int)CardExtendedMovement.Trash:
                break;
            case (int)CardExtendedMovement.Table:
                hand.VanishCardDroppedTable(args.DistIndex, args.CardId, args.CardIndex);
                break;
            case (int)CardExtendedMovement.Supply:
                hand.VanishCardDroppedSupply(args.DistIndex, args.CardId, args.CardIndex);
                break;
            case (int)CardExtendedMovement.Hand:
                hand.VanishCardhand(args.CardId, args.CardIndex);
                break;
            case (int)CardExtendedMovement.Got:
                hand.VanishCardGot(args.CardId, args.CardIndex);
                break;
            case (int)CardExtendedMovement.NextGot:
                hand.VanishCardNextGot(args.CardId, args.CardIndex);
                break;
        }
    }

    void FinalizeTmpSelectHandler( object sender, EventArgs e )
    {
  
    }

    /// <summary>
    /// Hides the hand only when it still holds cards.
    /// </summary>
    void DeadHandler( object sender, EventArgs e )
    {
        if (hand.GetCardCount() != 0)
        {
            BattleController.Instance.AddTween(hand.GetHidHandCardTween());
        }
    }

    /// <summary>
    /// Forwards to EntrantUI. Nothing is added to BattleController's queue here, and the same is
    /// true of ShowEntrantUI.
    /// </summary>
    public void HideEntrantUI( int idx, float time )
    {
        entrantUI.GetHideTween(idx, time);
    }

    public void ShowEntrantUI( int idx, float time )
    {
        entrantUI.GetShowTween(idx, time);
    }

    public Vector3 GetTurnEndButtonPos()
    {
        return entrantUI.GetTurnEndButtonPos();
    }
}
