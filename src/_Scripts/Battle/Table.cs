/*
 * Drives the visual battle table. It waits until the game model reports it is running, builds the
 * card frames and piles, deals the starting cards as figures, and then subscribes to the table
 * model's events. Each handler turns a model change into DOTween sequences or functions queued on
 * BattleController, so the animations play in queue order rather than at once. cardList,
 * figureList and pileList are all addressed by table slot index and must stay aligned, while
 * frameList gives each slot its position. The pile handlers drive battlePileSolution's window
 * through start, open and end steps, and share restCount, argList and eIds across those calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Unlight.Models;

using Unlight;

public class Table : MonoBehaviour
{
    /// <summary>
    /// World pose of the deck object, cached in Start; GetDrawCardTween places every newly drawn
    /// card here before reparenting it.
    /// </summary>
    private Vector3 deckPosition;
    private Quaternion deckRotation;
    [SerializeField]
    private DiceManager diceManager;
    [SerializeField]
    private GameObject deck;
    public int deckNum;
    /// <summary>
    /// One pile per frame, indexed by slot; it grows together with frameList in UpdateMaxCardFrame.
    /// </summary>
    private List<Pile> pileList = new List<Pile>();
    private List<GameObject> frameList = new List<GameObject>();
    /// <summary>
    /// Keyed by slot index. A vanished or removed card leaves a null value instead of being
    /// deleted, so loops from 0 to Count-1 still reach every slot.
    /// </summary>
    private Dictionary<int, Card> cardList = new Dictionary<int, Card>();
    /// <summary>
    /// 180 degrees about Y and Z; set as the local rotation of each freshly drawn card under the
    /// table.
    /// </summary>
    private readonly Quaternion q = Quaternion.Euler(0, 180, 180);

    [SerializeField]
    private Transform buryPlace;
    [SerializeField]
    private Transform drawBasePoint;
    /// <summary>
    /// Waypoints every drawn figure travels through; the first one is also where the figure is
    /// spawned.
    /// </summary>
    [SerializeField]
    private Transform[] figurePosRoutePath = null;
    public float FrameWidthSpace = 2f;
    public Vector3 FrameCenter = new Vector3(0, 0, -8);
    public float DrowTop = 2f;
    /// <summary>
    /// Added as the y offset of every frame's local position, on top of the draw base point and
    /// half the card height.
    /// </summary>
    public float FrameHeight = 1f;
    [SerializeField]
    private DiceCountInfo diceCountInfo;
    [SerializeField]
    private BattlePileSolution battlePileSolution;
    /// <summary>
    /// Buried cards in arrival order; its count times Card.Thickness sets how high the next bury
    /// arc is lifted, and VanishCardHandler removes entries by position.
    /// </summary>
    private List<Card> buryCardList = new List<Card>();
    private Dictionary<int, Figure> figureList = new Dictionary<int, Figure>();

    [SerializeField]
    private GameObject OpenCardPos;
    
    public DiceManager DiceManager {
        get { return diceManager; }
    }

    public GameObject GetDeckObject(){
        return deck;
    }

    private BaseDeck deckModel
    {
        get { return Unlight.Models.Game.Instance.Table.Deck; }
    }

    private Unlight.Models.Table tableModel
    {
        get { return Unlight.Models.Game.Instance.Table; }
    }

    public Transform BuryPlace
    {
        get { return buryPlace; }
    }

    /// <summary>
    /// Highlights only monster figures as drop targets; null slots are skipped. The purchase
    /// variant below highlights the non-monster figures, and StopCardDroppableEffect clears both
    /// kinds.
    /// </summary>
    public void PlayAtackCardDroppableEffect()
    {
        foreach (var itm in figureList.Values)
        {
            if (itm != null && itm.IsMonster)
            {
                itm.GetPlayDroppableCardEffect();
            }
        }
    }

    /// <summary>
    /// Builds "key:figure, " for every slot and writes Null for emptied ones, keeping the trailing
    /// separator. For example, a figure in slot 0 and an empty slot 1 give "0:&lt;figure&gt;,
    /// 1:Null, ".
    /// </summary>
    public string FigureListToString(){
        string str = string.Empty;
        foreach(int key in figureList.Keys){
            if(figureList[key] != null){
                str += key.ToString() + ":" + figureList[key].ToString();
            }else{
                str += key.ToString() + ":" + "Null";
            }
            str += ", ";
        }
        return str;
    }

    public void PlayPurchaseCardDroppableEffect()
    {
        foreach (var itm in figureList.Values)
        {
            if (itm != null && !itm.IsMonster)
            {
                itm.GetPlayDroppableCardEffect();
            }
        }
    }

    public void StopCardDroppableEffect()
    {
        foreach (var itm in figureList.Values)
        {
            if (itm != null){
                itm.GetStopDroppableCardEffect();
            }           
        }
    }

	/// <summary>
	/// Caches the deck pose that GetDrawCardTween uses as each new card's starting position.
	/// </summary>
	void Start()
    {
        StartCoroutine(WaitGameGo());
        var d = deck;
        deckPosition = d.transform.position;
        deckRotation = d.transform.rotation;
    }

    void Update()
    {
    }

    /// <summary>
    /// Polls once a second; SetUp runs a single time, once Going becomes true.
    /// </summary>
    private IEnumerator WaitGameGo()
    {
        while (!Game.Instance.Going)
        {
            yield return new WaitForSeconds(1f);
        }
        SetUp();
    }

    /// <summary>
    /// Frames are built first because the draw tweens read frame positions. Starting cards are
    /// dealt figurePopInterval (1.5s) apart after a 1s lead-in, and each one opens 0.4s after its
    /// draw. For example, card 2 draws at 4.0s and opens at 4.4s.
    /// </summary>
    private void SetUp()
    {
        this.UpdateMaxCardFrame(Game.Instance.Table.Max, Game.Instance.Table.StartingCards);
      
        Sequence startDrawing = DOTween.Sequence();
        for (int i = 0; i < Game.Instance.Table.StartingCards.Length; i++)
        {
            startDrawing.Insert(i * figurePopInterval + 1, this.GetDrawCardTween(Game.Instance.Table.StartingCards[i], i));
        }


        Sequence openTweeen = DOTween.Sequence();
        for (int i = 0; i < Game.Instance.Table.StartingCards.Length; i++)
        {
            openTweeen.Insert(i * figurePopInterval + 1.4f, GetOpenCardTween(i));
        }

        // The open sequence is started by a callback at the very start of the draw sequence, so
        // both timelines share the same zero point.
        startDrawing.PrependCallback(() =>
        {
            openTweeen.Play();
        });

        startDrawing.AppendInterval(0.5f);

        // PrependTween places the deal ahead of anything already queued, and StartOk is queued
        // after it.
        BattleController.Instance.PrependTween(startDrawing);
        BattleController.Instance.AddFunc(BattleController.Instance.StartOk);

        // The handlers are attached only after the starting deal is queued, so model events are
        // animated after it. Nothing in this class detaches them.
        Game.Instance.Table.DrawCardSetEvent += DrawCardSetHandler;
        Game.Instance.Table.OpenDiceEvent += OpenBaseDiceHandler;
        Game.Instance.Table.AddBaseDiceEvent += AddBaseDiceHandler;
        Game.Instance.Table.RemoveBaseDiceEvent += RemoveBaseDiceHandler;
        Game.Instance.Table.AddAdditionalDiceEvent += AddAdditionalDiceHandler;
        Game.Instance.Table.RemoveAdditionalDiceEvent += RemoveAdditionalDiceHandler;
        Game.Instance.Table.ChangeDiceEvent += ChangeDiceHandler;
        Game.Instance.Table.UpdateCardViewEvent += UpdateCardViewHandler;
        Game.Instance.Table.UpdateCardsIndexEvent += UpdateCardsIndexHandler;
        Game.Instance.Table.AddPileCardEvent += AddPileCardHandler;
        Game.Instance.Table.StartPileCardEvent += StartPileCardHandler;
        Game.Instance.Table.OpenPileCardEvent += OpenPileCardHandler;
        Game.Instance.Table.EndPileCardEvent += EndPileCardHandler;
        Game.Instance.Table.DamageCardEvent += DamageCardHandler;
        Game.Instance.Table.UpdateCardHpEvent += UpdateCardHpHandler;
        Game.Instance.Table.VanishCardEvent += VanishCardHandler;
        Game.Instance.Table.BuriedCardEvent += BuriedCardHandler;

        Game.Instance.PlayerEntrant().DropCardSucsessEvent += DropCardSucsessHandler;
    }
   
    /// <summary>
    /// First queues a 0.5s camera move back to the EntrantManager's camera pose. Each new card is
    /// then drawn into slot IndexSet[i], 1.5s apart with no lead-in, and opened 0.4s after its draw
    /// begins. A BossFlags value of 1 marks a boss card.
    /// </summary>
    private void DrawCardSetHandler(object sender, TableCardSetEventArgs args)
    {
        Sequence seq = null;
        Sequence cameraSeq = DOTween.Sequence();
        var entManager = GameObject.Find("Entrants").GetComponent<EntrantManager>();
        cameraSeq.Append(Camera.main.transform.DOMove(entManager.GetCameraPosition(), 0.5f));
        cameraSeq.Join(Camera.main.transform.DORotateQuaternion(entManager.GetCameraRotate(), 0.5f));
        BattleController.Instance.AddTween(cameraSeq);

        for (int i = 0; i < args.IDSet.Length; i++)
        {
            seq = seq ?? DOTween.Sequence();
            seq.Insert(i * figurePopInterval, this.GetDrawCardTween(args.IDSet[i], args.IndexSet[i], args.BossFlags[i] == 1));
        }

        Sequence openTweeen = DOTween.Sequence();
        for (int i = 0; i < args.IDSet.Length; i++)
        {
            openTweeen.Insert(i * figurePopInterval + 0.4f, GetOpenCardTween(args.IndexSet[i]));
        }

        seq.PrependCallback(() =>
        {
            openTweeen.Play();
        });

        if (seq != null)
        {
            BattleController.Instance.AddTween(seq);
        }
    }

    /// <summary>
    /// The dice handlers pass the model's dice data straight to diceManager, which owns the dice
    /// visuals.
    /// </summary>
    private void OpenBaseDiceHandler(object sender, DiceEventArgs args)
    {
        this.diceManager.DiceRoll(args.DiceSet);
    }

    private void AddBaseDiceHandler(object sender, DiceEventArgs args)
    {
    }

    private void RemoveBaseDiceHandler(object sender, DiceEventArgs args)
    {
    }

    private void AddAdditionalDiceHandler(object sender, DiceEventArgs args)
    {
        this.diceManager.RollAdditionalDice(args.DiceSet);
    }

    private void RemoveAdditionalDiceHandler(object sender, DiceEventArgs args)
    {
        this.diceManager.DeleteAdditionalDice(args.DiceSet);
    }

    private void ChangeDiceHandler(object sender, ChangeDiceEventArgs args)
    {
        this.diceManager.ChangeDice(args.DiceIndex, args.DiceNum);
    }

    /// <summary>
    /// Only queues UpdateFigure, which in turn queues a refresh per figure, so the refreshes run
    /// after whatever BattleController already holds.
    /// </summary>
    private void UpdateCardViewHandler(object sender, EventArgs e)
    {
        BattleController.Instance.AddFunc(this.UpdateFigure);
    }

    /// <summary>
    /// Each existing slot i moves to i + IndexSet[i], so IndexSet holds per-slot offsets. For
    /// example, IndexSet {0, 1} keeps slot 0 and moves slot 1 to 2. Cards, figures and piles move
    /// together, and so do those of emptied slots, because the loop covers every key. The new pile
    /// list starts as a copy, so target indices must already exist in pileList.
    /// </summary>
    private void UpdateCardsIndexHandler(object sender, TableUpdateCardsIndexArgs args)
    {
        this.UpdateFramePosition(args.IDSet);
        Dictionary<int, Card> newList = new Dictionary<int, Card>();
        Dictionary<int, Figure> newFigureList = new Dictionary<int, Figure>();
        List<Pile> newPileList = new List<Pile>(pileList.ToArray());

        foreach (int i in cardList.Keys)
        {            
            newList[args.IndexSet[i] + i] = cardList[i];
            newFigureList[args.IndexSet[i] + i] = figureList[i];
            newPileList[args.IndexSet[i] + i] = pileList[i];
        }
        cardList = newList;
        figureList = newFigureList;
        pileList = newPileList;

        // The keys have changed, so each figure is relinked to the card that now shares its slot.
        foreach(int key in figureList.Keys){
            if(figureList[key] != null){
                figureList[key].AttachedCard = cardList[key];
            }
        }

        // The tween that moves everything into the new places is queued last.
        BattleController.Instance.AddTween(this.GetUpdateCardsIndexTween());
    }

    private void UpdateFigure(){
        foreach(var f in figureList.Values){
            if(f != null){
                BattleController.Instance.AddFunc(f.UpdateParamAndColor);
            }
        }
    }

    /// <summary>
    /// Picks a width for each card from its BaseSize: 2 is large, 1 is medium, and 0 or any other
    /// value is small. AlignCenter.GetXSet turns these widths into one x position per frame. Frames
    /// are addressed from 0 to idSet.Length-1, so frameList must be at least that long.
    /// </summary>
    private void UpdateFramePosition(int[] idSet)
    {
        float[] sizes = new float[idSet.Length];
        for (int i = 0; i < idSet.Length; i++)
        {
            switch (Unlight.Models.Card.ID(idSet[i]).BaseSize)
            {
                case 2:
                    sizes[i] = FigureWidthL;
                    break;
                case 1:
                    sizes[i] = FigureWidthM;
                    break;
                case 0:
                default:
                    sizes[i] = FigureWidthS;
                    break;
            }
        }

        var xSet = AlignCenter.GetXSet(sizes);
        for (int i = 0; i < idSet.Length; i++)
        {
            var tmpScale = frameList[i].transform.localScale;
            // The scale is zeroed and then tweened back to its previous value over 0.2s, so each
            // frame grows in at its new place.
            frameList[i].transform.localScale = new Vector3();
            frameList[i].transform.localPosition = drawBasePoint.localPosition + Vector3.up * Card.HalfHight + new Vector3(xSet[i], FrameHeight);
            frameList[i].transform.localRotation = Quaternion.AngleAxis(-80, Vector3.right) * frameList[i].transform.rotation;
            frameList[i].transform.DOScale(tmpScale, 0.2f).SetEase(Ease.OutQuad);
        }
    }
  
    private void AddPileCardHandler(object sender, AddPileCardArgs args){
        Debugger.LogRed(args.EntrantIndex, Game.Instance.MyIndex);
        // The second argument tells the pile whether the card came from the local player.
        pileList[args.PileIndex].OnPile(args.EntrantIndex, args.EntrantIndex == Game.Instance.MyIndex);
    }

    /// <summary>
    /// Starts with a 0.01s move of the camera to where it already is, which gives the sequence a
    /// first step even when the pile is empty. The figure's screen position is read now, when the
    /// event arrives. Its viewport x minus 0.5, times 1280, gives the window offset; viewport x
    /// 0.75 gives 320. The window shows the monster's HP for a monster and the card's price
    /// otherwise.
    /// </summary>
    private void StartPileCardHandler(object sender, PileIndexArgs args){
        Sequence seq = DOTween.Sequence();
        seq.Append(Camera.main.transform.DOMove(Camera.main.transform.position, 0.01f));
        if (pileList[args.PileIndex].CardCount != 0)
        {
            var pType = pileList[args.PileIndex].PileType;
            var figurePos = figureList[args.PileIndex].transform.position;
            var sPos = Camera.main.WorldToViewportPoint(figurePos);

            seq.Append(figureList[args.PileIndex].GetPlayMonsterLightEffectTween());
            seq.AppendCallback(() => battlePileSolution.SetSolution(figureList[args.PileIndex].AttachedCard, args.PileIndex, (sPos.x - 0.5f) * 1280, pType, figureList[args.PileIndex].IsMonster ? figureList[args.PileIndex].MonsterHP : figureList[args.PileIndex].AttachedCard.CardData.Price));
            seq.Join(battlePileSolution.OpenWindow());
           
            // Resets the batching state that OpenPileCardHandler uses for this pile; restCount
            // becomes the number of cards expected.
            eIds.Clear();
            argList.Clear();
            restCount = pileList[args.PileIndex].CardCount;
        }

        BattleController.Instance.AddTween(seq);
    }

    private void OpenPileCardHandler(object sender, OpenPileCardArgs args){
        // Monster piles add each piece as soon as it arrives. Artifact piles buffer the pieces
        // until restCount reaches zero, then play them all in one sequence, in arrival order.
        if(figureList[args.PileIndex].IsMonster){   //モンスター
            Tween t = battlePileSolution.AddPice(args.EntrantIndex, args.CardID, args.Point);
            BattleController.Instance.AddTween(t);

        }else{  //アーティファクト
            restCount--;

            argList.Add(args);

            if(restCount <= 0){
                Sequence s = DOTween.Sequence();

                for(int i = 0; i < argList.Count; i++){
                    // The values are copied into locals because the for-loop variable i is shared
                    // by all iterations. A lambda reading argList[i] would see only its final
                    // value.
                    int EntrantIndex = argList[i].EntrantIndex;
                    int CardID = argList[i].CardID;
                    int Point = argList[i].Point;
             
                    // When an entrant repeats within the current group, a 0.5s pause starts a new
                    // group. For example, entrants 0, 1, 0 give two adds 0.01s apart, a 0.5s
                    // pause, then entrant 0 again.
                    if (eIds.Contains(EntrantIndex))
                    {
                        //エントラント重複時、waitを入れる
                        s.AppendInterval(0.5f);
                        eIds.Clear();
                    }
                    eIds.Add(EntrantIndex);
                                                 
                    s.AppendCallback(() =>{
                        battlePileSolution.AddPice(EntrantIndex, CardID, Point);
                    });
                    s.AppendInterval(0.01f);
                }

                s.AppendInterval(0.8f);

                BattleController.Instance.AddTween(s);
            }
        }
    }
    /// <summary>
    /// The entrants in the current group of revealed artifact pieces; cleared at the start of each
    /// pile.
    /// </summary>
    List<int> eIds = new List<int>();

    /// <summary>
    /// Closes the window with the pile's bonus point, then clears the pile, then stops the figure's
    /// light effect. The figure is checked when the queued function runs, because the slot may have
    /// been emptied by then.
    /// </summary>
    private void EndPileCardHandler(object sender, PileIndexArgs args){
        Tween t = battlePileSolution.CloseWindow(pileList[args.PileIndex].BonusPoint);
        BattleController.Instance.AddTween(t);

        BattleController.Instance.AddFunc(pileList[args.PileIndex].AllClear);

        BattleController.Instance.AddFunc(() => {
            if (figureList[args.PileIndex] != null)
            {
                figureList[args.PileIndex].GetStopMonsterLightEffectTween();
            }            
        });
    }

    private int restCount = 0;
    private List<OpenPileCardArgs> argList = new List<OpenPileCardArgs>();

    private string FuncName = "OpenPileCardHandler";

    /// <summary>
    /// Zero damage, or damage to a pile whose window is open, only waits 0.5s. Otherwise
    /// Random.Range(0, 2) yields 0 or 1, since the integer maximum is exclusive. 10 is added when
    /// DamageType is non-zero, so cases 0 and 1 are gun and sword and cases 10 and 11 are the two
    /// monster effects. The damage number is joined to run alongside the effect.
    /// </summary>
    private void DamageCardHandler(object sender, TableDamageCardArgs args){     
        var s = DOTween.Sequence();

        if(args.Damage == 0)
        {
            s.Append(MainController.GetWaitTween(0.5f));
        }
        else
        {
            if (battlePileSolution.IsOpenedPile(args.TargetPileIndex))
            {
                s.Append(MainController.GetWaitTween(0.5f));
            }
            else
            {
                var figure = figureList[args.TargetPileIndex];

                var num = 2;

                switch (UnityEngine.Random.Range(0, num) + (args.DamageType == 0 ? 0 : 10))
                {
                    case 0:
                        s.AppendCallback(() => { Sound.PlaySe(Sound.SE.Shooting1); });
                        s.Append(figure.GetPlayEffecDamageGunTween());
                        break;
                    case 1:
                        s.AppendCallback(() => { Sound.PlaySe(Sound.SE.Slash); });
                        s.Append(figure.GetPlayEffecDamageSwordTween());
                        break;
                    case 10:
                        s.AppendCallback(() => { Sound.PlaySe(Sound.SE.Slash); });
                        s.Append(figure.GetPlayEffecDamageMonster1Tween());
                        break;
                    case 11:
                        s.AppendCallback(() => { Sound.PlaySe(Sound.SE.Slash); });
                        s.Append(figure.GetPlayEffecDamageMonster2Tween());
                        break;
                }

                s.Join(CardPoolManager.Instance.GetFreeDamage().Damage(figure.transform.position, args.Damage));
            }
        }

        // The sequence is built now, but Play is called through BattleController's queue.
        BattleController.Instance.AddFunc(() => s.Play());
    }

    /// <summary>
    /// The new HP is applied when the queued function runs, and only to monster figures.
    /// </summary>
    private void UpdateCardHpHandler(object sender, TableUpdateCardHpArgs args){
        var f = figureList[args.PileIndex];
        if(f != null && f.IsMonster){
            BattleController.Instance.AddFunc(() => { f.MonsterHP = args.ChangedHp; });
        }
        
    }

    private void VanishCardHandler(object sender, VanishCardEventArgs args){
        // For Dist 11, the slot's card and figure are captured and both slots are nulled right
        // away, so events handled before the queue runs already see the slot as empty. The queued
        // lambda then uses the captured objects to play the defeat and return the card to the
        // pool.
        if(args.Dist == 11){
            var c = cardList[args.DistIndex];
            var f = figureList[args.DistIndex];

            BattleController.Instance.AddFunc(()=>
            {  
                    f.DefeatMonster();
                    CardPoolManager.Instance.RestitutionCard(c);
                
            });

            cardList[args.DistIndex] = null;
            figureList[args.DistIndex] = null;     
        }else if(args.Dist == 8){
            if(buryCardList.Count <= args.CardIndex){
                return;
            }
            var c = buryCardList[args.CardIndex];
            if(c.ID == args.CardId){
                buryCardList.Remove(c);
            }
        }
    }

    private void WasteDecCardHandler(object sender, CardEventArgs args){

    }

    /// <summary>
    /// Reacts only to cards buried by other entrants: it takes a pooled card, shows it without
    /// parameters, and queues the bury tween under the "table" key.
    /// </summary>
    private void BuriedCardHandler(object sender, CardEventArgs args){
        if(Game.Instance.MyIndex != args.Index){
            var card = CardPoolManager.Instance.GetFreeCard(false);
            card.SetCard(args.ID);
            card.SetShowParamNon();
            BattleController.Instance.AddTween(GoToBuryTween(card), "table");
        }
    }

    private void DropCardSucsessHandler(object sender, DropCardSucsessArgs args){
        // Only DistType 1 updates the target pile's point; other types are ignored.
        if(args.DistType == 1){
            pileList[args.DistIndex].PointUpdate(args.TmpPoint);
        }
    }
   
    /// <summary>
    /// Only grows the table: sa is the number of frames still missing, and when it is zero or less
    /// nothing happens, not even repositioning. For example, with 0 frames and max 5, five frames
    /// and five piles are created. Each pile gets the entrant names in EntrantSet order, and the
    /// piles then copy the pose of their frames.
    /// </summary>
    private void UpdateMaxCardFrame(int max, int[] idSet)
    {
        int currentMax = frameList.Count;

        int sa = max - currentMax;
        if (sa > 0)
        {
            GameObject go = (GameObject)Resources.Load("Prefabs/TableCardFrame");
            var gp = ((Pile)Resources.Load<Pile>("Prefabs/Pile"));
            for (int i = 0; i < sa; i++)
            {
                frameList.Add((GameObject)Instantiate(go));
                frameList[i].SetActive(false);
                frameList[i].transform.parent = transform;
                pileList.Add((Pile)Instantiate(gp));
                pileList[i].transform.parent = transform;

                var nameList = new List<string>();
                for(int j = 0; j < Game.Instance.EntrantNum; j++){
                    nameList.Add(Game.Instance.EntrantSet[j].Name);
                }
                pileList[i].InitEntrant(nameList.ToArray());
            }

            this.UpdateFramePosition(idSet);
            for (int i = 0; i < max; i++)
            {
                pileList[i].transform.localPosition = frameList[i].transform.localPosition;
                pileList[i].transform.localRotation = frameList[i].transform.localRotation;
            }
        }
    }

    /// <summary>
    /// Seconds between the start of successive figure draws, used by both dealing paths.
    /// </summary>
    private readonly float figurePopInterval = 1.5f;
    [SerializeField]
    private float FigureWidthS = 1.7f;
    [SerializeField]
    private float FigureWidthM = 2.1f;
    [SerializeField]
    private float FigureWidthL = 2.8f;

    /// <summary>
    /// Everything before the returned tween runs at call time: the pooled card is registered in the
    /// slot and placed at the deck pose, the pile takes the card's kind and bonus point, and the
    /// figure is spawned at the route start. Only the movement is deferred to the tween.
    /// </summary>
    private Tween GetDrawCardTween(int cardIDs, int index, bool bossFlag = false)
    {
        cardList[index] = CardPoolManager.Instance.GetFreeCard(false);
        cardList[index].TouchMode = Card.CardTouchMode.Figure;
        
        cardList[index].transform.position = deckPosition;
        cardList[index].transform.rotation = deckRotation;
        cardList[index].transform.parent = transform;
        cardList[index].transform.localRotation = q;
       
        Card card = cardList[index];
        card.Holder = Card.CardHolder.Table;
        card.HolderIndex = index;

        card.SetBasePosition();

        Sequence seq = DOTween.Sequence();
        card.SetCard(cardIDs);

        if(card.IsMonster){
            card.SetShowParamMonster();
        }else{
            card.SetShowParamArtifact();
        }

        pileList[index].SetPileKind(card.CardData.Kind);
        pileList[index].BonusPoint = card.CardData.Point;

        figureList[index] = CardPoolManager.Instance.GetFreeFigure();
        figureList[index].Holder = Card.CardHolder.Table;
        figureList[index].SetData(cardList[index]);
        figureList[index].transform.SetParent(transform, false);
        figureList[index].transform.position = figurePosRoutePath[0].position;
        figureList[index].IsBoss = bossFlag;
        if (bossFlag)
        {
            //一旦見えなくする
            figureList[index].HideFigure();
        }
        
        List<Vector3> path = new List<Vector3>();
        for (int i = 0; i < figurePosRoutePath.Length; i++)
        {
            path.Add(figurePosRoutePath[i].position);
        }
        // The final point flattens the frame position: scaling by (1, 0, 0.95) keeps x, drops y to
        // 0 and shrinks z, so a frame at (2, 1, -8) gives (2, 0, -7.6).
        path.Add(Vector3.Scale(frameList[index].transform.position, new Vector3(1, 0, 1) - Vector3.forward * 0.05f));

        // A 0.01s snap to the route start, then a 0.7s Catmull-Rom path with InOutCirc easing.
        seq.Append(figureList[index].transform.DOMove(figurePosRoutePath[0].position, 0.01f));
        seq.Append((figureList[index].transform.DOPath(path.ToArray(), 0.7f, PathType.CatmullRom, PathMode.Full3D))
            .SetEase(Ease.InOutCirc));

        //to frame
        seq.InsertCallback(0.92f, () => { 
            Sound.PlaySe(Sound.SE.CardDealShort3);
        });

        int SturaTathariyaID = 10020;
        // The BGM switches at call time, not when the tween plays. A boss whose ID equals
        // SturaTathariyaID gets the stage-change tween. Any other boss gets its pop effect, is
        // shown 1s later and has its effect reset after 3 more seconds, with a 1.5s camera shake
        // starting 0.4s in.
        if(bossFlag){
            Sound.SwitchBgm(Sound.BGM.Boss);
            if (cardIDs == SturaTathariyaID)
            {
                IStageChanger changer = GameObject.Find("StageChanger").GetComponent<Stage06Changer>();
                seq.Append(changer.GetChangeStageTween());
            }
            else
            {
                Sequence showBossSeq = DOTween.Sequence();
                showBossSeq.Append(figureList[index].GetPlayEffecBossPopTween());
                showBossSeq.AppendInterval(1f);
                showBossSeq.AppendCallback(() => { figureList[index].ShowFigure(); });
                showBossSeq.AppendInterval(3f);
                showBossSeq.AppendCallback(() => { figureList[index].ResetEffect(); });
                showBossSeq.Insert(0.4f, Camera.main.DOShakePosition(1.5f, 0.2f, 10, 90, true));
                seq.Append(showBossSeq);
            }
        }
   
        return seq;
    }

    /// <summary>
    /// Runs at call time: each card takes its new key as HolderIndex, snaps to its frame and
    /// refreshes its pile, and piles are moved for every key, empty slots included. Only the 0.2s
    /// figure moves are tweened, all joined so they run in parallel. The second loop reads keys 0
    /// to Count-1, so it relies on contiguous keys.
    /// </summary>
    private Tween GetUpdateCardsIndexTween()
    {
        Sequence seq = DOTween.Sequence();
        foreach(int i in cardList.Keys)
        {
            if (cardList[i] != null)
            {               
                cardList[i].HolderIndex = i;
                cardList[i].transform.position = frameList[i].transform.position;
                cardList[i].SetBasePosition();
                pileList[i].SetPileKind(cardList[i].CardData.Kind);
                pileList[i].BonusPoint = cardList[i].CardData.Point;
            }

            pileList[i].transform.localPosition = frameList[i].transform.localPosition;
        }

        for(int i = 0; i < figureList.Count; i++){
            if (figureList[i] != null)
            {
                seq.Join(figureList[i].transform.DOMove(Vector3.Scale(frameList[i].transform.position, new Vector3(1, 0, 1) - Vector3.forward * 0.05f), 0.2f));
            }
        }
        return seq;
    }

    /// <summary>
    /// The card is placed at call time 2 units left of OpenCardPos and turned to face the camera.
    /// The sequence disables gestures, slides the card in over 0.1s, holds for 1s, pops the
    /// figure's parameters, and slides the card 1.5 units left. It then hides the card object,
    /// moves it to the slot's frame and re-enables gestures.
    /// </summary>
    private Tween GetOpenCardTween(int index)
    {
        Sequence seq = DOTween.Sequence();
        var card = cardList[index];
        var OpenCardPos2 = OpenCardPos.transform.position;
        
        seq.AppendCallback(card.OffGesture);
        card.transform.position = new Vector3(OpenCardPos2.x - 2, OpenCardPos2.y, OpenCardPos2.z);
        card.transform.up = -Camera.main.transform.forward;
        card.transform.forward = -Camera.main.transform.up;
        seq.Join(card.transform.DOLocalMoveX(OpenCardPos2.x, 0.1f));
        seq.AppendInterval(1f);
    
        seq.Append(figureList[index].PopAllParamTween());

        seq.Append(card.transform.DOLocalMoveX(OpenCardPos2.x - 1.5f, 0.1f));
        seq.AppendCallback(() => { card.cardObject.SetActive(false); card.transform.localRotation = Quaternion.Euler(100, 0, 180); card.transform.position = frameList[index].transform.position; card.SetBasePosition(); });
        seq.AppendCallback(card.OnGesture);
        return seq;
    }

    /// <summary>
    /// These loops walk slots 0 to Count-1 and skip emptied ones.
    /// </summary>
    public void ResetCardPosition()
    {
        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i] == null) continue;
            cardList[i].SetBasePosition();
        }
    }

    public void OnCardsGesture()
    {
        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i] == null) continue;
            cardList[i].OnGesture();
        }
    }

    public void OffCardsGesture()
    {
        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i] == null) continue;
            cardList[i].OffGesture();
            cardList[i].GestureUpHandler();
        }
    }

    public Card GetCard(int index)
    {
        return cardList[index];
    }

    public Figure GetFigure(int index)
    {
        return figureList[index];
    }

    /// <summary>
    /// Cards of kind 2 go to BattleController.GetTable, and every other kind goes to BattleTable,
    /// each with the card ID and its slot.
    /// </summary>
    private void DropCallback(Card card)
    {
        if (card.CardData.Kind == 2)
        {
            BattleController.Instance.GetTable(card.ID, card.HolderIndex);
        }
        else
        {
            BattleController.Instance.BattleTable(card.ID, card.HolderIndex);
        }
    }

    /// <summary>
    /// Empties the slot without touching the pool or the pile and hands the figure to the caller.
    /// It returns null for a slot that is already empty.
    /// </summary>
    public Figure RemoveAt(int i)
    {
        Figure f = figureList[i];
        cardList[i] = null;
        figureList[i] = null;
        return f;
    }

    public void UpdateCanGet(int[] ids)
    {
    }

    /// <summary>
    /// The holder, touch mode, parent and bury list entry change at call time. h is the stack
    /// height before this card is added, and it only lifts the arc's midpoint. The middle waypoint
    /// sits h/2 + 3 above the average of the two ends, so with 4 cards already buried it is raised
    /// by 2 thicknesses plus 3.
    /// </summary>
    public Tween GoToBuryTween(Card c)
    {
        c.Holder = Card.CardHolder.Bury;
        c.TouchMode = Card.CardTouchMode.Ignore;
        c.transform.SetParent(buryPlace);
        float h = buryCardList.Count * Card.Thickness;

        buryCardList.Add(c);

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => { Sound.PlaySe(Sound.SE.CardDealShort1); });
        Vector3[] path = {
            c.transform.position,
            (c.transform.position + buryPlace.position + h * Vector3.up) / 2 + Vector3.up * 3f,
            buryPlace.position
        };
        seq.Append(c.transform.DOPath(path, 0.55f,
                      PathType.CatmullRom, PathMode.Full3D)
                  .SetEase(Ease.InOutCirc));
        
        // 表向き回転
        seq.Insert(0.08f, c.transform.DORotateQuaternion(
            Camera.main.transform.rotation
                * Quaternion.AngleAxis(-180, Vector3.forward)
                * Quaternion.AngleAxis(-90, Vector3.right),
                0.1f));
        seq.Insert(0.2f, c.transform.DORotate(new Vector3(0f, UnityEngine.Random.Range(0f, 360f) + 720, 0f), 0.3f, RotateMode.Fast));
  
        // Once the card lands, its base position is reset and it is handed back to
        // CardPoolManager.
        seq.AppendCallback(() => c.SetBasePosition());
        seq.AppendCallback(() => CardPoolManager.Instance.RestitutionCard(c));

        return seq;
    }

    /// <summary>
    /// World position of the slot's frame.
    /// </summary>
    public Vector3 GetTableWPos(int index)
    {
        return frameList[index].transform.position;
    }
}
