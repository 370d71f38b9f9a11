/*
 * Holds the one battle model that the rest of the client reads through Game.Instance. Setup fills
 * it with the entrants, the player's index, the table and the stage settings, and its methods
 * raise events for the start of the game, the start and end of the play phase and changes to the
 * touch lock. OnDestroy clears the flag and the event handlers on the current instance and then
 * puts a new empty instance in its place, so code that kept the old object keeps an emptied one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unlight.Models
{
    /// <summary>
    /// 対戦 (ゲーム) のモデル。対戦サーバ (またはチュートリアル) の知らせで組み立てられ、
    /// 参加者 (Entrant) と場 (Table) を持つ
    /// </summary>
    public class Game : BaseModel
    {
        /// <summary>
        /// Created when the class is first used, and replaced by ResetData.
        /// </summary>
        private static Game instance = new Game();

        private readonly List<Entrant> entrantSet = new List<Entrant>();
        /// <summary>
        /// Changed only through SetUntouchable, which also raises UpdateUntouchableEvent.
        /// </summary>
        private bool untouchable;

        public event EventHandler GameStartEvent;
        public event EventHandler<StartPlayPhaseArgs> StartPlayPhaseEvent;
        public event EventHandler EndPlayPhaseEvent;
        public event EventHandler<UntouchableEventArgs> UpdateUntouchableEvent;

        public static Game Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 対戦のデータを初期化する
        /// </summary>
        public static void ResetData()
        {
            instance = new Game();
        }

        /// <summary>
        /// 対戦の準備 (参加者、場、ステージ) ができたか
        /// </summary>
        public bool Going { get; private set; }

        public int MyIndex { get; private set; }
        public int StageId { get; private set; }

        /// <summary>
        /// 最大ターン数 (0は無制限)
        /// </summary>
        public int MaxTurn { get; private set; }

        /// <summary>
        /// プレイ時間 (秒)
        /// </summary>
        public int PlayWaitSec { get; private set; }

        public Table Table { get; private set; }

        public List<Entrant> EntrantSet
        {
            get { return entrantSet; }
        }

        public int EntrantNum
        {
            get { return entrantSet.Count; }
        }

        public Entrant Entrant(int i)
        {
            // Any index out of range gives null, so PlayerEntrant is null until Setup has filled
            // the list.
            return i >= 0 && i < entrantSet.Count ? entrantSet[i] : null;
        }

        /// <summary>
        /// このプレイヤーの参加者 (準備前はnull)
        /// </summary>
        public Entrant PlayerEntrant()
        {
            return Entrant(MyIndex);
        }

        /// <summary>
        /// 対戦を組み立てる (参加者、自分の番号、場、ステージ、最大ターン、プレイ時間)
        /// </summary>
        public void Setup(IEnumerable<Entrant> entrants, int myIndex, Table table, int stageId, int maxTurn, int playWaitSec)
        {
            // The same list object is cleared and filled again, so references taken from
            // EntrantSet stay valid across Setup calls.
            entrantSet.Clear();
            entrantSet.AddRange(entrants);
            MyIndex = myIndex;
            Table = table;
            StageId = stageId;
            MaxTurn = maxTurn;
            PlayWaitSec = playWaitSec;
            Going = true;
        }

        /// <summary>
        /// 全参加者のアバター情報が揃ったか (揃っていなければデータサーバに問い合わせる)
        /// </summary>
        public bool IsAllAvatarOK()
        {
            // In the tutorial the avatar info is not checked, so readiness depends only on Setup
            // having run.
            if (Player.Instance.IsTutorial)
            {
                return Going;
            }
            return Going && entrantSet.All(e => OtherAvatar.GetOtherAvatarInfo(e.ID).IsLoaded);
        }

        public bool IsUntouchable()
        {
            return untouchable;
        }

        public void GameStart()
        {
            DispatchEvent(GameStartEvent);
        }

        public void StartPlayPhase()
        {
            DispatchEvent(StartPlayPhaseEvent, new StartPlayPhaseArgs(PlayWaitSec));
        }

        public void EndPlayPhase()
        {
            DispatchEvent(EndPlayPhaseEvent);
        }

        public void SetUntouchable(bool u)
        {
            untouchable = u;
            // The event is raised even when the value does not change.
            DispatchEvent(UpdateUntouchableEvent, new UntouchableEventArgs(u));
        }

        /// <summary>
        /// 対戦の終わり: 次の対戦はまっさらから
        /// </summary>
        public void OnDestroy()
        {
            // These are cleared on the old instance before ResetData replaces it.
            Going = false;
            GameStartEvent = null;
            StartPlayPhaseEvent = null;
            EndPlayPhaseEvent = null;
            UpdateUntouchableEvent = null;
            ResetData();
        }
    }
}
