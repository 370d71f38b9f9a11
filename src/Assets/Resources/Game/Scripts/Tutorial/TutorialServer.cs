/*
 * Runs an offline tutorial match as a BattleServer, driving the game model from a fixed script
 * instead of network messages. The constructor builds the model (two entrants with the same deck
 * and a three-slot table) and calls Script, which binds one command to each tutorial phase in
 * TutorialState. Every command queues its model changes through BattleController.AddFunc so they
 * run after the client's animations, and it ends by queuing state.NextPhase. Talk phases advance
 * on taps, Drop phases wait for CsEntrantDropCardAction to get a matching card, and PushEndTurn
 * phases wait for CsEntrantOnCancelAction. The per-turn lists (drops, otherDrops, got, paid) feed
 * Resolve, the price and damage math and EndTurn, which clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;
using Phase = TutorialState.Phase;
using Timing = ConstPhrase.TutorialPhraseManager.Timing;

/// <summary>
/// チュートリアルの対戦サーバ (通信しない)。台本 (TutorialState) に沿って対戦のモデルを動かす。
/// 対戦サーバの知らせ (Sc*) と同じモデルの呼び出しを、クライアントの演出の後に並べて (BattleController.AddFunc) 行う。
/// 会話 (CharaTalk) はタップで進み、ドロップは今の段階が待つもの、ターン終了はターン終了の段階だけを受け付ける
/// </summary>
public class TutorialServer : BattleServer
{
    /// <summary>
    /// Created on first access to Instance; CsLogOut sets it back to null, so the next access
    /// builds a new server and runs Setup and Script again.
    /// </summary>
    private static TutorialServer instance;

    public static new TutorialServer Instance
    {
        get { return instance ?? (instance = new TutorialServer()); }
    }

    const int Crystal = 901, Knife = 902, Bash = 903, SuicidalT = 904, Poison = 905, Gem = 906;
    /// <summary>
    /// The cards in this row are the ones placed in table slots, through the table field and
    /// Refill; LongSword is also drawn into the hand in turns 2, 4 and 5.
    /// </summary>
    const int Dwarf = 10004, Bat = 10005, WillOWisp = 10006, GhostKnight = 10007, LongSword = 20004;
    /// <summary>ドロップ先 (CsEntrantDropCardActionのdistType)</summary>
    const int DistTable = 1, DistSupply = 2;
    /// <summary>参加者の番号 (プレイヤーが0)</summary>
    const int Mine = 0, Other = 1;
    /// <summary>
    /// Passed to Game.Setup; PlayWaitSec comes back in StartPlayPhaseArgs each time
    /// Game.StartPlayPhase is called.
    /// </summary>
    const int StageId = 4, MaxTurn = 5, PlayWaitSec = 999;

    private readonly TutorialState state = new TutorialState();
    private readonly ConstPhrase.TutorialPhraseManager phrases = new ConstPhrase.TutorialPhraseManager();

    /// <summary>場の枠のカード (0は空き)、その残りHP。サプライの山 (0:バッシュ 1:スーサイダル・T) のカードと支払った額</summary>
    private readonly int[] table = { Dwarf, LongSword, GhostKnight };
    /// <summary>
    /// Filled from each card's HP in the constructor and in Refill, and lowered by Resolve's close
    /// step, never below zero.
    /// </summary>
    private readonly int[] tableHp = new int[3];
    private readonly int[] supply = { Bash, SuicidalT };
    /// <summary>
    /// Points paid into each supply pile this turn; they lower the shown price and are reset for
    /// one pile by GotAction and for both piles by EndTurn.
    /// </summary>
    private readonly int[] paid = new int[2];
    /// <summary>このターンにプレイヤーが置いたカード [カード, 置き先, 置き先の番号, 点]、相手が場に置いたカード [カード, 枠, 点]、得たカード</summary>
    private readonly List<int[]> drops = new List<int[]>();
    /// <summary>
    /// Entries are [card, slot, point], a different layout from drops, so Resolve reads the slot
    /// from d[1] here and from d[2] in drops.
    /// </summary>
    private readonly List<int[]> otherDrops = new List<int[]>();
    /// <summary>
    /// Cards gained this turn, passed to ClearHand in EndTurn.
    /// </summary>
    private readonly List<int> got = new List<int>();
    /// <summary>今の段階が待つドロップと、受けた後の効果</summary>
    private List<int[]> expect;
    private Action onDrop;
    /// <summary>
    /// Number of Gem cards added to the hand at the start of turn 4, set in the
    /// Turn3LongSwordPurchase phase.
    /// </summary>
    private int gemNext;

    /// <summary>
    /// These are found only in CsBattleOk, so every command that uses them depends on CsBattleOk
    /// having run first.
    /// </summary>
    private Entrant view;
    private CharaTalk talk;
    private GameObject info;

    /// <summary>
    /// Both getters read Game.Instance on each call, so they follow the new instance after
    /// Game.ResetData.
    /// </summary>
    private static Unlight.Models.Entrant Me { get { return Game.Instance.PlayerEntrant(); } }
    private static Unlight.Models.Table Tbl { get { return Game.Instance.Table; } }

    private TutorialServer()
    {
        serverName = "Tutorial";
        Player.Instance.CurrentSupplyCharaIDs = new[] { 0, 0 };
        // Both entrants get the same deck and the same supply field array.
        var deck = new[] { Crystal, Crystal, Crystal, Knife, Knife };
        var entrants = new[]
        {
            new Unlight.Models.Entrant(0, ConstPhrase.TutorialCharaNames[0], 20, 20, 0, true, supply, 2, new int[0], deck.Length, deck),
            new Unlight.Models.Entrant(1, ConstPhrase.TutorialCharaNames[1], 20, 20, 1, false, supply, 2, new int[0], deck.Length, deck),
        };
        // The Table gets a clone, so later writes to the table field (emptying a slot in Defeat or
        // GotArtifact, filling it in Refill) do not touch the array it was given.
        var t = new Unlight.Models.Table((int[])table.Clone(), 5, table.Length);
        t.AddCard(table);
        for (int i = 0; i < table.Length; i++) tableHp[i] = Unlight.Models.Card.ID(table[i]).HP;
        // Mine is 0, so PlayerEntrant() returns entrants[0].
        Game.Instance.Setup(entrants, Mine, t, StageId, MaxTurn, PlayWaitSec);
        // Only registers commands; nothing runs until CsBattleStart sets the phase and CsBattleOk
        // calls state.DoCommand.
        Script();
    }

    #region 台本

    /// <summary>
    /// Each helper decides what ends its phase: Do ends when its step chain finishes, Talk when the
    /// lines run out, Drop on an accepted drop, PushEndTurn on the end-turn button, and WaitTap on
    /// a tap.
    /// </summary>
    private void Script()
    {
        Do(Phase.Ready, () => { view.HideEntrantUI(Other, 0f); Game.Instance.SetUntouchable(true); });
        ShowInfo(Phase.ShowInfo1, 1);
        // The tap button is shown here, and OnTap advances the phase while the phase is WaitTap,
        // instead of asking for another line.
        state.AddCommand(Phase.WaitTap, () => AfterAnimations(() => talk.TapBtn.SetActive(true)));
        HideInfo(Phase.HideInfo1);
        Talk(Phase.Turn1Talk1, Timing.Timing1_1);
        Do(Phase.Turn1PopTable, () => Mark(view.GetTable().GetTableWPos(0)));
        Talk(Phase.Turn1Talk2, Timing.Timing1_2);
        ShowInfo(Phase.ShowInfo2, 2);
        Talk(Phase.Turn1Talk2_, Timing.Timing1_2_);
        HideInfo(Phase.HideInfo2);
        ShowInfo(Phase.ShowInfo3, 3);
        Talk(Phase.Turn1Talk2__, Timing.Timing1_2__);
        HideInfo(Phase.HideInfo3);
        // The shared dice are opened with fixed values, so every turn of the tutorial plays out
        // the same.
        Do(Phase.Turn1Dice, () => { BattleController.Instance.StopTutorialMarkEffect(); Dice(4, 3, 2, 3); });
        Talk(Phase.Turn1Talk3, Timing.Timing1_3);
        Do(Phase.Turn1DrawHand, () =>
        {
            Mark(view.GetHand().GetDeckPosition());
            Me.DrawCardSet(new[] { Crystal, Crystal, Crystal, Knife, Knife });
            Game.Instance.StartPlayPhase();
            BattleController.Instance.AddFunc(BattleController.Instance.StopTutorialMarkEffect);
        });
        Talk(Phase.Turn1Talk4, Timing.Timing1_4);
        // Three phases in a row, each accepting one Crystal dropped on table slot 1.
        Drop(Phase.Turn1DropCrystal1, OnTable(Crystal, 1));
        Drop(Phase.Turn1DropCrystal2, OnTable(Crystal, 1));
        Drop(Phase.Turn1DropCrystal3, OnTable(Crystal, 1));
        Talk(Phase.Turn1Talk5, Timing.Timing1_5);
        Drop(Phase.Turn1DropKnife1, OnTable(Knife, 0));
        Drop(Phase.Turn1DropKnife2, OnTable(Knife, 0));
        Talk(Phase.Turn1Talk6, Timing.Timing1_6);
        PushEndTurn(Phase.Turn1PushEndTurn);
        Talk(Phase.Turn1Talk7, Timing.Timing1_7);
        // Resolve(1, …) opens and closes slot 1's pile and then gives its card to the player.
        Do(Phase.Turn1LongSwordPurchase, Resolve(1, () => GotArtifact(1, Mine)));
        Talk(Phase.Turn1Talk8, Timing.Timing1_8);
        Do(Phase.Turn1MonsterBattle, Resolve(0, () => Defeat(0, Mine)));
        Talk(Phase.Turn1Talk9, Timing.Timing1_9);
        // EndTurn runs first; Refill then takes card and slot pairs, here Bat into slot 0 and
        // WillOWisp into slot 1.
        Do(Phase.Turn1Finish, EndTurn, () => Refill(Bat, 0, WillOWisp, 1));

        Talk(Phase.Turn2Talk1, Timing.Timing2_1);
        // The Poison card set here is drawn as a back card by DrawNextBackCard at the start of
        // turn 3.
        Do(Phase.Turn2Dice, () => { Dice(5, 2, 3, 4); Me.AddNextBackCard(Poison); });
        Talk(Phase.Turn2Talk2, Timing.Timing2_2);
        Do(Phase.Turn2Draw, () => { Me.DrawCardSet(new[] { Crystal, Crystal, LongSword, Knife, Knife }); Game.Instance.StartPlayPhase(); });
        Talk(Phase.Turn2Talk3, Timing.Timing2_3);
        // Two Crystals are paid into supply pile 0, and GotAction(0) then gives the player the
        // Bash on that pile.
        Drop(Phase.Turn2DropCrystal1, OnSupply(Crystal, 0));
        Drop(Phase.Turn2DropCrystal2, OnSupply(Crystal, 0));
        Do(Phase.Turn2ItemGet, () => GotAction(0));
        Talk(Phase.Turn2Talk4, Timing.Timing2_4);
        Drop(Phase.Turn2DropLongSword, OnTable(LongSword, 0));
        Drop(Phase.Turn2DropKnife1, OnTable(Knife, 0));
        Talk(Phase.Turn2Talk5, Timing.Timing2_5);
        Drop(Phase.Turn2DropKnife2, OnTable(Knife, 1));
        Talk(Phase.Turn2Talk6, Timing.Timing2_6);
        PushEndTurn(Phase.Turn2PushEndTurn);
        // Two resolve chains are joined into one step list: slot 0 is defeated by the player, then
        // the attack on slot 1 fails and the player takes the WillOWisp's BP as damage.
        Do(Phase.Turn2MonsterBattle, Resolve(0, () => Defeat(0, Mine)).Concat(Resolve(1, () => { Me.FailedDefeatMonster(WillOWisp, 1); Hurt(Strength(1)); })).ToArray());
        Talk(Phase.Turn2Talk7, Timing.Timing2_7);
        ShowInfo(Phase.ShowInfo4, 4);
        Talk(Phase.Turn2Talk7_, Timing.Timing2_7_);
        HideInfo(Phase.HideInfo4);
        Do(Phase.Turn2Finish, EndTurn, () =>
        {
            Refill(LongSword, 0);
            Dice(2, 3, 4, 2);
            Me.DrawNextBackCard(new[] { Poison });
            Me.DrawCardSet(new[] { Crystal, Crystal, Bash, Crystal });
            Game.Instance.StartPlayPhase();
        });

        Talk(Phase.Turn3Talk1, Timing.Timing3_1);
        // The opponent's cards go straight onto the table through OtherDrops; they are opened
        // later when Resolve runs on those slots.
        Do(Phase.Turn3PoPAI, () => { view.ShowEntrantUI(Other, 0.5f); OtherDrops(0, Crystal, Crystal, Crystal); OtherDrops(1, Knife, Knife); });
        Talk(Phase.Turn3Talk2, Timing.Timing3_2);
        ShowInfo(Phase.ShowInfo5, 5);
        Talk(Phase.Turn3Talk2_, Timing.Timing3_2_);
        HideInfo(Phase.HideInfo5);
        Talk(Phase.Turn3Talk3, Timing.Timing3_3);
        // The extra Knife is added to the hand after Bash is accepted.
        Drop(Phase.Turn3DropBash, OnTable(Bash, 1), () => Me.AddDirectHandCard(new[] { Knife }));
        Talk(Phase.Turn3Talk4, Timing.Timing3_4);
        // -1 means any supply pile is accepted; the Poison drop costs the player 1 HP.
        Drop(Phase.Turn3DropPoison, OnSupply(Poison, -1), () => Hurt(1));
        Talk(Phase.Turn3Talk5, Timing.Timing3_5);
        // One list is shared by four phases: each accepted drop is removed from it, so the four
        // remaining cards can be dropped in any order.
        var rest = new List<int[]> { new[] { Crystal, DistTable, 0 }, new[] { Crystal, DistTable, 0 }, new[] { Crystal, DistTable, 0 }, new[] { Knife, DistTable, 1 } };
        Drop(Phase.Turn3DropRump1, rest);
        Drop(Phase.Turn3DropRump2, rest);
        Drop(Phase.Turn3DropRump3, rest);
        Drop(Phase.Turn3DropRump4, rest);
        Talk(Phase.Turn3Talk6, Timing.Timing3_6);
        PushEndTurn(Phase.Turn3PushEndTurn);
        Talk(Phase.Turn3Talk7, Timing.Timing3_7);
        // No result step is given here; the purchase is settled by the next Do phase.
        Do(Phase.Turn3PurchaseBoth, Resolve(0));
        Talk(Phase.Turn3Talk8, Timing.Timing3_8);
        Do(Phase.Turn3LongSwordPurchase, () =>
        {
            // 同額ならシェードポイントの少ない相手が得る。支払った額の半分はGEMカードとして次のターンに
            Me.FailedGotArtifact(LongSword, 0);
            GotArtifact(0, Other);
            // Half of the points the player put on slot 0 this turn, rounded down; for example,
            // drops worth 2, 2 and 3 give 7 / 2 = 3 Gem cards.
            gemNext = drops.Where(d => d[1] == DistTable && d[2] == 0).Sum(d => d[3]) / 2;
        });
        Talk(Phase.Turn3Talk9, Timing.Timing3_9);
        // The player is hurt by slot 1's BP directly, since Defeat by Other skips its own Hurt,
        // and the monster's sherd points go to the opponent.
        Do(Phase.Turn3MonsterBattle, Resolve(1, () => { Hurt(Strength(1)); Defeat(1, Other); }));
        Talk(Phase.Turn3Talk10, Timing.Timing3_10);
        Do(Phase.Turn3Finish, EndTurn, () =>
        {
            Refill(Dwarf, 0, LongSword, 1);
            Dice(3, 3, 3, 2);
            Me.DrawCardSet(new[] { Crystal, Crystal, Crystal, Knife, LongSword });
            // When gemNext is 0, Repeat gives an empty array and no Gem is added.
            Me.AddDirectHandCard(Enumerable.Repeat(Gem, gemNext).ToArray());
            Game.Instance.StartPlayPhase();
        });

        Talk(Phase.Turn4Talk1, Timing.Timing4_1);
        // As with rest, the four buy drops into supply pile 1 can come in any order; GotAction(1)
        // then gives the SuicidalT on that pile.
        var buy = new List<int[]> { new[] { Crystal, DistSupply, 1 }, new[] { Crystal, DistSupply, 1 }, new[] { Crystal, DistSupply, 1 }, new[] { Gem, DistSupply, 1 } };
        Drop(Phase.Turn4DropCrystal1, buy);
        Drop(Phase.Turn4DropCrystal2, buy);
        Drop(Phase.Turn4DropCrystal3, buy);
        Drop(Phase.Turn4DropCrystal4, buy);
        Do(Phase.Turn4ItemGet, () => GotAction(1));
        PushEndTurn(Phase.Turn4PushEndTurn);
        Talk(Phase.Turn4Talk2, Timing.Timing4_2);
        Do(Phase.Turn4Finish, EndTurn, () =>
        {
            Dice(1, 1, 0, 4);
            Me.DrawCardSet(new[] { SuicidalT, Bash, LongSword, Knife, Crystal });
            Game.Instance.StartPlayPhase();
        });

        Talk(Phase.Turn5Talk1, Timing.Timing5_1);
        Drop(Phase.Turn5DropT, OnSupply(SuicidalT, -1), () => { Hurt(2); Me.AddDirectHandCard(new[] { Knife }); });
        Talk(Phase.Turn5Talk2, Timing.Timing5_2);
        // The opponent's two Knives join slot 2, so Resolve(2) later counts them together with the
        // player's cards.
        Drop(Phase.Turn5DropBash, OnTable(Bash, 2), () => OtherDrops(2, Knife, Knife));
        Talk(Phase.Turn5Talk3, Timing.Timing5_3);
        Drop(Phase.Turn5DropLongSword, OnTable(LongSword, 2));
        Drop(Phase.Turn5DropKnife1, OnTable(Knife, 2));
        Drop(Phase.Turn5DropKnife2, OnTable(Knife, 2));
        Talk(Phase.Turn5Talk4, Timing.Timing5_4);
        PushEndTurn(Phase.Turn5PushEndTurn);
        Do(Phase.Turn5MonsterBattle, Resolve(2, () => Defeat(2, Mine)));
        Talk(Phase.Turn5Talk5, Timing.Timing5_5);
        // Result() is built after EndTurn, from the sherd points as they stand at that moment.
        Do(Phase.Turn5Finish, EndTurn, () => BattleController.Instance.BeginResult(Result()));
        Talk(Phase.Turn5Talk6, Timing.Timing5_6);
        ShowInfo(Phase.ShowInfo6, 6);
        Talk(Phase.Turn5Talk6_, Timing.Timing5_6_);
        // AskStarterDeck keeps asking until the player answers yes, and only the yes answer
        // advances the phase.
        state.AddCommand(Phase.WaitDeckSelect, () => AfterAnimations(() => AskStarterDeck(0)));
        Talk(Phase.Turn5Talk6__, Timing.Timing5_6__);
        state.AddCommand(Phase.End, () =>
        {
            MainController.Instance.SwitchState(MainController.SceneState.Register);
            state.NextPhase();
        });
        state.AddCommand(Phase.HideInfo6, () => info.SetActive(false));
    }

    /// <summary>
    /// クライアントの演出の後に行う (対戦サーバの知らせが届く順と同じ)
    /// </summary>
    private static void AfterAnimations(Action a)
    {
        BattleController.Instance.AddFunc(() => a());
    }

    private void Next()
    {
        // Because it is queued, the phase advances only after any work queued before it, such as a
        // drop's effect, has run.
        AfterAnimations(() => state.NextPhase());
    }

    /// <summary>
    /// モデルを一歩ずつ動かして (各歩は前の歩の演出の後に) 次の段階へ
    /// </summary>
    private void Do(Phase p, params Action[] steps)
    {
        state.AddCommand(p, () => Then(steps, 0));
    }

    /// <summary>
    /// Each step is queued, and the next one is queued from inside it, so step i+1 waits for the
    /// animations caused by step i. With three steps, four functions are queued and the last one
    /// calls NextPhase; with no steps it calls NextPhase at once.
    /// </summary>
    private void Then(Action[] steps, int i)
    {
        AfterAnimations(() =>
        {
            if (i == steps.Length)
            {
                state.NextPhase();
                return;
            }
            steps[i]();
            Then(steps, i + 1);
        });
    }

    private void ShowInfo(Phase p, int n)
    {
        Do(p, () =>
        {
            // n is written with two digits, for example 1 gives "tutorial_info01".
            info.GetComponent<Image>().sprite = SpriteManager.Instance.GetSprite(string.Format("tutorial_info{0:D2}", n));
            info.SetActive(true);
        });
    }

    private void HideInfo(Phase p)
    {
        Do(p, () => info.SetActive(false));
    }

    private static void Mark(Vector3 pos)
    {
        BattleController.Instance.PlayTutorialMarkEffect(pos);
    }

    private static void Dice(params int[] colors)
    {
        Tbl.OpenCommonDice(colors);
    }

    #endregion

    #region 会話

    /// <summary>
    /// その時の台詞を一つずつ、タップで次へ。言い終えたら会話を閉じて次の段階へ
    /// </summary>
    private void Talk(Phase p, Timing t)
    {
        state.AddCommand(p, () => AfterAnimations(() =>
        {
            // Input stays locked while a conversation is open; the only input taken then is the
            // tap button, handled in OnTap.
            Game.Instance.SetUntouchable(true);
            phrases.SetTiming(t);
            NextLine();
        }));
    }

    /// <summary>
    /// Picks one of four cases: no line left closes the conversation and advances the phase, the
    /// same speaker only changes the text, no speaker shown (-1) opens the talk, and any other
    /// speaker first closes the current talk.
    /// </summary>
    private void NextLine()
    {
        var line = phrases.GetNextTutorialPhrase();
        if (line == null)
        {
            talk.HideTalk().OnComplete(() => state.NextPhase());
        }
        else if (talk.ShowCharaIdx == line.Idx)
        {
            talk.ChangeMessage(line.Msg);
        }
        else if (talk.ShowCharaIdx == -1)
        {
            talk.ShowTalk(line.Idx, line.Msg);
        }
        else
        {
            talk.HideTalk().OnComplete(() => talk.ShowTalk(line.Idx, line.Msg));
        }
    }

    /// <summary>
    /// 会話のタップ (台詞を言い終えるとタップできる)
    /// </summary>
    private void OnTap()
    {
        // A tap while the button is inactive is ignored, and the button is hidden at once, so one
        // tap advances only once.
        if (!talk.TapBtn.activeSelf)
        {
            return;
        }
        talk.TapBtn.SetActive(false);
        if (state.phase == Phase.WaitTap)
        {
            state.NextPhase();
        }
        else
        {
            NextLine();
        }
    }

    #endregion

    #region ドロップとターン

    /// <summary>
    /// 受け付けるドロップ [カード, 置き先, 置き先の番号 (-1はどの山でも)]
    /// </summary>
    private static List<int[]> OnTable(int card, int slot)
    {
        return new List<int[]> { new[] { card, DistTable, slot } };
    }

    private static List<int[]> OnSupply(int card, int pile)
    {
        return new List<int[]> { new[] { card, DistSupply, pile } };
    }

    /// <summary>
    /// ドロップを待ち (受け付けるもののどれか。受けたものは外す)、カードの行き先を指し示す
    /// </summary>
    private void Drop(Phase p, List<int[]> wanted, Action effect = null)
    {
        state.AddCommand(p, () => AfterAnimations(() =>
        {
            // expect is the same list object as wanted, so removing the accepted entry also
            // removes it for later phases that share the list.
            expect = wanted;
            onDrop = effect;
            Game.Instance.SetUntouchable(false);
            // The guide arrow runs from the deck to the first entry still wanted; a supply entry
            // of -1 points at pile 0.
            var w = wanted[0];
            Vector3 to = w[1] == DistTable ? view.GetTable().GetTableWPos(w[2]) : view.GetSupply().GetSupplyWPos(Math.Max(0, w[2]));
            BattleController.Instance.PlayTutorialCardEffect(view.GetHand().GetDeckPosition(), Quaternion.identity, to, Quaternion.identity);
        }));
    }

    private void PushEndTurn(Phase p)
    {
        // Input is unlocked and the button is marked; CsEntrantOnCancelAction accepts a press only
        // while IsEndTurnEnable is true.
        state.AddCommand(p, () => AfterAnimations(() =>
        {
            Game.Instance.SetUntouchable(false);
            Mark(view.GetTurnEndButtonPos());
        }));
    }

    public override void CsEntrantDropCardAction(int cardId, int cardIndex, int distType, int distIndex)
    {
        Logging("CsEntrantDropCardAction", cardId, cardIndex, distType, distIndex);
        // A drop matches when the card and drop target are the same and the slot is the same or
        // the entry has -1. With no Drop phase waiting (expect is null), every drop is rejected.
        var match = expect == null ? null : expect.FirstOrDefault(w => w[0] == cardId && w[1] == distType && (w[2] < 0 || w[2] == distIndex));
        if (match == null)
        {
            // 違うカードか置き先: カードは手札に戻る
            AfterAnimations(() =>
            {
                Me.DropCardFailure(cardId, cardIndex);
                // Input is unlocked again, and the phase stays the same, so the player can retry.
                Game.Instance.SetUntouchable(false);
            });
            return;
        }
        expect.Remove(match);
        // Clearing expect rejects any further drop until the next Drop phase sets it.
        expect = null;
        var effect = onDrop;
        var data = Unlight.Models.Card.ID(cardId);
        // A drop counts as an attack only when it goes on a table slot holding a MONSTER card.
        bool attack = distType == DistTable && Unlight.Models.Card.ID(table[distIndex]).Kind == (int)Kind.MONSTER;
        // Non-attacks score the card's GP; an attack with Bash scores Tbl.CountColor(1), and any
        // other attack scores the card's BP.
        int point = !attack ? data.GP : cardId == Bash ? Tbl.CountColor(1) : data.BP;
        var drop = new[] { cardId, distType, distIndex, point };
        drops.Add(drop);
        if (distType == DistSupply)
        {
            // For example, two drops worth 2 each into pile 0 give paid[0] = 4, and the price
            // shown is the card's Price minus 4, not below zero.
            paid[distIndex] += point;
        }
        AfterAnimations(() =>
        {
            BattleController.Instance.StopTutorialCardEffect();
            Me.DropCardSucsess(cardId, cardIndex, distType, distIndex, point);
            if (distType == DistTable)
            {
                Tbl.AddPileCard(distIndex, Mine);
            }
            else
            {
                Me.UpdateSupplyCardPrice(distIndex, Math.Max(0, Unlight.Models.Card.ID(supply[distIndex]).Price - paid[distIndex]));
            }
            // This runs after drops.Add, so the count includes this card, and minus one gives its
            // index in the pile. The record is then removed so it is not counted by Resolve or
            // EndTurn.
            if (data.Tmp)
            {
                // 一時カードはその場で消える
                int pileIndex = drops.Count(d => d[1] == distType && d[2] == distIndex) - 1;
                Me.VanishCard(distType == DistTable ? (int)CardExtendedMovement.Table : (int)CardExtendedMovement.Supply, distIndex, cardId, pileIndex);
                drops.Remove(drop);
            }
            if (effect != null)
            {
                effect();
            }
        });
        // Queued after the work above, so the phase advances only after the drop and its effect
        // have been shown.
        Next();
    }

    public override void CsEntrantOnCancelAction()
    {
        Logging("CsEntrantOnCancelAction");
        // A press outside the five PushEndTurn phases does nothing.
        if (!IsEndTurnEnable())
        {
            return;
        }
        AfterAnimations(() =>
        {
            BattleController.Instance.StopTutorialMarkEffect();
            Game.Instance.EndPlayPhase();
        });
        Next();
    }

    /// <summary>
    /// ターン終了ボタンを押してよい段階か
    /// </summary>
    public bool IsEndTurnEnable()
    {
        switch (state.phase)
        {
            case Phase.Turn1PushEndTurn:
            case Phase.Turn2PushEndTurn:
            case Phase.Turn3PushEndTurn:
            case Phase.Turn4PushEndTurn:
            case Phase.Turn5PushEndTurn:
                return true;
        }
        return false;
    }

    /// <summary>
    /// 相手が場に置くカード (攻撃カードはbp、ほかはgp)
    /// </summary>
    private void OtherDrops(int slot, params int[] cards)
    {
        foreach (int c in cards)
        {
            var data = Unlight.Models.Card.ID(c);
            // The point depends on the kind of card in the slot at the time of the call: BP on a
            // monster, GP otherwise.
            otherDrops.Add(new[] { c, slot, Unlight.Models.Card.ID(table[slot]).Kind == (int)Kind.MONSTER ? data.BP : data.GP });
            Tbl.AddPileCard(slot, Other);
        }
    }

    /// <summary>
    /// 場の山の解決 (各歩は前の演出の後に): 山を開き、置かれたカードを見せ、モンスターなら合計の攻撃を与えて閉じる。その後の結果
    /// </summary>
    private Action[] Resolve(int slot, params Action[] then)
    {
        // cards is filled by the start step when it runs, not when Resolve is called, because
        // Script builds these chains before any drop has been made.
        var cards = new List<int[]>();
        Action start = () =>
        {
            // Both sources are mapped to [entrant, card, point] so open and close can treat them
            // the same way.
            cards.AddRange(drops.Where(d => d[1] == DistTable && d[2] == slot).Select(d => new[] { Mine, d[0], d[3] }));
            cards.AddRange(otherDrops.Where(d => d[1] == slot).Select(d => new[] { Other, d[0], d[2] }));
            Tbl.StartPileCard(slot);
        };
        Action open = () =>
        {
            foreach (var c in cards)
            {
                Tbl.OpenPileCard(slot, c[1], c[0], c[2]);
            }
        };
        Action close = () =>
        {
            if (Unlight.Models.Card.ID(table[slot]).Kind == (int)Kind.MONSTER)
            {
                // For example, a monster with 5 HP hit by cards worth 2, 2 and 3 takes 7 damage
                // and is left with 0 HP.
                int damage = cards.Sum(c => c[2]);
                tableHp[slot] = Math.Max(0, tableHp[slot] - damage);
                Tbl.DamageCard(slot, damage, 0, Mine, slot);
                Tbl.UpdateCardHp(slot, tableHp[slot]);
            }
            Tbl.EndPileCard(slot);
        };
        // Each of start, open and close is its own step, so each waits for the animations of the
        // one before.
        return new[] { start, open, close }.Concat(then).ToArray();
    }

    /// <summary>
    /// モンスターの反撃: 攻撃したプレイヤーはその攻撃力分のダメージを受ける
    /// </summary>
    private int Strength(int slot)
    {
        // It reads the slot's current card, so it must be called before Defeat or GotArtifact sets
        // the slot to 0.
        return Unlight.Models.Card.ID(table[slot]).BP;
    }

    private static void Hurt(int damage)
    {
        Me.Damage(damage, 0, 0, 0);
        Me.HP = Math.Max(0, Me.HP - damage);
    }

    /// <summary>
    /// When the player wins, they first take the monster's BP as damage; the winner gets the card's
    /// Point as sherd points, and the slot stays empty (0) until a Refill.
    /// </summary>
    private void Defeat(int slot, int by)
    {
        int card = table[slot];
        if (by == Mine)
        {
            Hurt(Strength(slot));
        }
        Me.DefeatMonster(card, slot, by == Mine);
        var e = Game.Instance.Entrant(by);
        e.SherdPoint += Unlight.Models.Card.ID(card).Point;
        table[slot] = 0;
    }

    private void GotArtifact(int slot, int by)
    {
        int card = table[slot];
        // The slot is emptied whoever gets the card, but only the player's gain is added to the
        // deck and to got.
        Me.GotArtifact(card, slot, by, by == Mine);
        if (by == Mine)
        {
            Me.IncCard(card);
            got.Add(card);
        }
        table[slot] = 0;
    }

    /// <summary>
    /// サプライのカードを得て、山に次のカードを出す
    /// </summary>
    private void GotAction(int pile)
    {
        int card = supply[pile];
        Me.GotAction(card, pile);
        Me.IncCard(card);
        got.Add(card);
        paid[pile] = 0;
        // The same card is shown again on the pile at its full Price, since paid for that pile was
        // just reset.
        Me.DrawSupplyCardSet(new[] { card }, new[] { pile }, new[] { Unlight.Models.Card.ID(card).Price });
    }

    /// <summary>
    /// ターンの終わり: 手札、置いたカード (場の山、サプライの山の順)、得たカードを捨て札に
    /// </summary>
    private void EndTurn()
    {
        // Sorted by drop target and then by index, so table drops (1) come before supply drops
        // (2), and slot 0 comes before slot 1.
        var dropped = drops.OrderBy(d => d[1]).ThenBy(d => d[2]).Select(d => d[0]).ToArray();
        Me.ClearHand(Me.HandList.Select(c => c.Id).ToArray(), dropped, got.ToArray());
        Me.TurnEnd();
        drops.Clear();
        otherDrops.Clear();
        got.Clear();
        Array.Clear(paid, 0, paid.Length);
    }

    /// <summary>
    /// 空いた枠に場のカードを出す (カードと枠の組)
    /// </summary>
    private void Refill(params int[] cardSlots)
    {
        var ids = new List<int>();
        var slots = new List<int>();
        // The arguments must be card and slot pairs; an odd count makes cardSlots[i + 1] go out of
        // range.
        for (int i = 0; i < cardSlots.Length; i += 2)
        {
            table[cardSlots[i + 1]] = cardSlots[i];
            tableHp[cardSlots[i + 1]] = Unlight.Models.Card.ID(cardSlots[i]).HP;
            Tbl.ChangeCard(cardSlots[i], cardSlots[i + 1]);
            ids.Add(cardSlots[i]);
            slots.Add(cardSlots[i + 1]);
        }
        Tbl.DrawCardSet(ids.ToArray(), slots.ToArray(), new int[ids.Count]);
    }

    #endregion

    #region 終わり

    /// <summary>
    /// 結果 (ScGameFinishと同じ並び): 勝敗 (0:勝ち 1:引き分け 2:負け)、参加者ごとに [番号, シェードポイント, 経験値, キャラ3人, キャラの経験値3つ]
    /// </summary>
    private static int[] Result()
    {
        int mine = Me.SherdPoint, other = Game.Instance.Entrant(Other).SherdPoint;
        // 0 when the player has more sherd points, 1 when both are equal, 2 when the player has
        // fewer; for example, 3 against 3 gives 1.
        var result = new List<int> { mine > other ? 0 : mine == other ? 1 : 2 };
        foreach (var e in Game.Instance.EntrantSet)
        {
            result.Add(e.ServerIndex);
            result.Add(e.SherdPoint);
            // Seven zeros for the experience, the three characters and their three experience
            // values, so each entrant adds 9 numbers and two entrants give 19 in all.
            result.AddRange(new int[7]);
        }
        return result.ToArray();
    }

    /// <summary>
    /// 初期デッキを順に勧める: はいで決まり、いいえで次のデッキへ
    /// </summary>
    private void AskStarterDeck(int i)
    {
        Alerter.Instance.Show(ConstPhrase.TutorialPhraseManager.DeckSelectTitle[i], ConstPhrase.TutorialPhraseManager.DeckSelectInfo[i], Alerter.Buttons.YesNo,
            () =>
            {
                Player.Instance.StarterDeck = i;
                state.NextPhase();
            },
            () => AskStarterDeck((i + 1) % ConstPhrase.TutorialPhraseManager.DeckSelectTitle.Length));
    }

    #endregion

    /// <summary>
    /// 対戦相手の見た目: 登録の候補のどれか (パーツID)
    /// </summary>
    public int[] GetTutorialRandomAvatarPartsSet()
    {
        var candidates = Player.Instance.ResistrationInfo;
        if (candidates == null || candidates.Length == 0)
        {
            return new int[0];
        }
        // Each candidate is a comma-separated list of integers; int.Parse throws on any part that
        // is not a number. Random.Range with ints excludes the upper bound.
        return candidates[UnityEngine.Random.Range(0, candidates.Length)].Split(',').Select(int.Parse).ToArray();
    }

    #region Client To Server (通信しない)

    public override void CsBattleStart(int roomId)
    {
        Logging("CsBattleStart", roomId);
        // Only sets the phase; its command runs when CsBattleOk calls state.DoCommand.
        state.GotoPhase(Phase.Ready, false);
    }

    /// <summary>
    /// 場の登場の演出の後: ゲーム開始、会話の用意、台本の始まり
    /// </summary>
    public override void CsBattleOk()
    {
        Logging("CsBattleOk");
        view = GameObject.Find("Entrants").GetComponent<EntrantManager>().Entrant;
        talk = GameObject.Find("CharaTalk").GetComponent<CharaTalk>();
        talk.TapBtn.GetComponent<Button>().onClick.AddListener(OnTap);
        info = talk.transform.Find("TutorialInfo").gameObject;
        Game.Instance.GameStart();
        state.DoCommand();
    }

    /// <summary>
    /// The tutorial ignores these client messages and only logs them.
    /// </summary>
    public override void CsEntrantGetSupplyAction(int cardId, int index) { Logging("CsEntrantGetSupplyAction", cardId, index); }
    public override void CsEntrantGetTableAction(int cardId, int index) { Logging("CsEntrantGetTableAction", cardId, index); }
    public override void CsEntrantBattleTableAction(int cardId, int index) { Logging("CsEntrantBattleTableAction", cardId, index); }
    public override void CsEntrantSelectTmpCard(int cardId, int index) { Logging("CsEntrantSelectTmpCard", cardId, index); }
    public override void CsEntrantClearTmpCard(int cardId, int index) { Logging("CsEntrantClearTmpCard", cardId, index); }
    public override void CsEntrantFinishTmpSelectCard() { Logging("CsEntrantFinishTmpSelectCard"); }
    public override void CsEntrantSelectTmpDice(int diceId, int index) { Logging("CsEntrantSelectTmpDice", diceId, index); }
    public override void CsEntrantClearTmpDice(int diceId, int index) { Logging("CsEntrantClearTmpDice", diceId, index); }
    public override void CsEntrantFinishTmpSelectDice() { Logging("CsEntrantFinishTmpSelectDice"); }
    public override void CsEntrantSelectTmpChoice(int index) { Logging("CsEntrantSelectTmpChoice", index); }
    public override void CsEntrantClearTmpChoice(int index) { Logging("CsEntrantClearTmpChoice", index); }
    public override void CsEntrantFinishTmpSelectChoice() { Logging("CsEntrantFinishTmpSelectChoice"); }
    public override void CsSetReady() { Logging("CsSetReady"); }

    /// <summary>
    /// 対戦の場を離れる: 次のチュートリアルはまっさらから、プレイヤーはアバター登録待ちに戻る
    /// </summary>
    public override void CsLogOut()
    {
        Logging("CsLogOut");
        // Clearing the singleton makes the next Instance build a new server, which runs Setup and
        // Script again.
        instance = null;
        Player.Instance.SetState(PlayerState.AvatarRegister);
    }

    #endregion
}
