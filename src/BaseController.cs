/*
 * Runs queued actions and DOTween animations in order for a Unity component. Callers queue actions
 * on one of two queues through UnlightCommand's + operator. Each frame, Update moves at most one
 * action from the queue matching the pause state onto the shared main sequence as a callback, so
 * actions run one at a time after earlier tweens. The AddTween, AddFunc, JoinTween, PrependTween
 * and AppendInterval methods add to that same main sequence. Named sequences in a dictionary are
 * rebuilt on each addition so that new steps start where the remaining time ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class BaseController : MonoBehaviour {
	private static BaseController instance;

	//エラーメッセージ表示前タイムアウトカウント値
	protected float timeoutCounter = 0;
	/// <summary>
	/// Compared against a per-call count, not seconds.
	/// </summary>
	private const float ServerTimeOut = 45.0f;

	protected Sequence mainSequence;
	public Transform trans;
	private bool isPause = false;
	private bool commandQueued = false;
	private bool pauseCommandQueued = false;

	/// <summary>
	/// Actions run while not paused.
	/// </summary>
	public UnlightCommand Commands = new UnlightCommand();
	/// <summary>
	/// Actions run only while paused.
	/// </summary>
	public UnlightCommand PauseCommands = new UnlightCommand();

	protected Dictionary<string, Sequence> specSequenceDic = new Dictionary<string, Sequence>();

	public static BaseController Instance {
		get { return instance; }
	}

	public bool IsPause {
		get { return isPause; }
	}

	/// <summary>
	/// Pausing is queued on Commands, so it takes effect after the actions queued before it.
	/// Unpausing is queued on PauseCommands, because only that queue is drained while paused.
	/// </summary>
	public void SetPause(bool p) {
		if (p) {
			Commands += delegate() {
				isPause = true;
			};
		} else {
			PauseCommands += delegate() {
				isPause = false;
			};
		}
	}

	public void Start() {
		mainSequence = DOTween.Sequence();
		trans = transform;
	}

	public void Update() {
		if (isPause) {
			// Skips while a queued DoPauseCommand callback is still pending on a live sequence, so
			// each pause action waits for the previous one.
			if (PauseCommands.Count != 0 && !(pauseCommandQueued && mainSequence != null && mainSequence.IsActive())) {
				if (mainSequence != null) {
					if (!mainSequence.IsActive()) {
						//無効だったら破棄して作り直す
						mainSequence = DOTween.Sequence();
					}

					// Set before the callback runs and cleared in DoPauseCommand.
					pauseCommandQueued = true;
					mainSequence.AppendCallback(DoPauseCommand);
				} else {
					//無かったら即実行
					DoPauseCommand();
				}
			}
		} else {
			// Same gating as the pause branch, applied to Commands.
			if (Commands.Count != 0 && !(commandQueued && mainSequence != null && mainSequence.IsActive())) {
				if (mainSequence != null) {
					if (!mainSequence.IsActive()) {
						//無効だったら破棄して作り直す
						mainSequence = DOTween.Sequence();
					}

					commandQueued = true;
					mainSequence.AppendCallback(DoCommand);
				} else {
					//無かったら即実行
					DoCommand();
				}
			}
		}
	}

	/// <summary>
	/// シーケンスに同じToweenが入っていると末尾に移るので注意
	/// </summary>
	/// <param name="act">Act.</param>
	public void AddFunc(TweenCallback act) {
		// A completed sequence cannot take further steps, so a new one is started.
		if (mainSequence == null || mainSequence.IsComplete()) {
			mainSequence = DOTween.Sequence();
		}
		mainSequence.AppendCallback(act);
	}

	/// <summary>
	/// シーケンスに同じToweenが入っていると末尾に移るので注意
	/// </summary>
	/// <param name="tween">Tween.</param>
	public void AddTween(Tween tween) {
		if (mainSequence == null || mainSequence.IsComplete()) {
			mainSequence = DOTween.Sequence();
		}
		mainSequence.Append(tween);
	}

	/// <summary>
	/// シーケンスに同じToweenが入っていると末尾に移るので注意
	/// </summary>
	/// <param name="tween">Tween.</param>
	public void JoinTween(Tween tween) {
		if (mainSequence == null || mainSequence.IsComplete()) {
			mainSequence = DOTween.Sequence();
		}
		// Join runs the tween in parallel with the last appended step rather than after it.
		mainSequence.Join(tween);
	}

	/// <summary>
	/// シーケンスに同じToweenが入っていると末尾に移るので注意
	/// </summary>
	/// <param name="tween">Tween.</param>
	public void PrependTween(Tween tween) {
		if (mainSequence == null || mainSequence.IsComplete()) {
			mainSequence = DOTween.Sequence();
		}
		mainSequence.Prepend(tween);
	}

	/// <summary>
	/// シーケンスに同じToweenが入っていると末尾に移るので注意
	/// </summary>
	/// <param name="interval">Interval.</param>
	public void AppendInterval(float interval) {
		if (mainSequence == null || mainSequence.IsComplete()) {
			mainSequence = DOTween.Sequence();
		}
		mainSequence.AppendInterval(interval);
	}

	/// <summary>
	/// Remaining time of a named sequence. For example, with a duration of 2.0 s and 0.5 s elapsed,
	/// this returns 1.5 s. Dictionary indexing throws KeyNotFoundException for an unknown name.
	/// </summary>
	public float GetSubsequenceWait(string name) {
		float wait = specSequenceDic [name].Duration() - specSequenceDic [name].Elapsed();

		return wait;
	}

	/// <summary>
	/// 指定アニメーションを、名前付きシーケンスに入れる
	/// シーケンスに入っているのを修正して入れ直すので、既に実行中のシーケンスをそのまま変更できる。ソートして入れ直される(DOTween仕様通り)
	/// </summary>
	/// <param name="tween">Tween.</param>
	public void AddTween(Tween tween, string name) {
		// Creates an empty sequence first so that GetSubsequenceWait has an entry to read.
		if (!specSequenceDic.ContainsKey (name)) {
			specSequenceDic[name] = DOTween.Sequence();
		}

		float wait = GetSubsequenceWait (name);

		//不要になったシーケンスは破棄して作り直す
		specSequenceDic[name] = DOTween.Sequence();
		specSequenceDic [name].AppendInterval (wait);
		specSequenceDic [name].Append (tween);
	}

	/// <summary>
	/// 指定アニメーションを、名前付きシーケンスに入れる
	/// シーケンスに入っているのを修正して入れ直すので、既に実行中のシーケンスをそのまま変更できる。ソートして入れ直される(DOTween仕様通り)
	/// </summary>
	/// <param name="act">Act.</param>
	public void AddFunc(TweenCallback act, string name) {
		if (!specSequenceDic.ContainsKey (name)) {
			specSequenceDic[name] = DOTween.Sequence();
		}

		float wait = GetSubsequenceWait (name);

		//不要になったシーケンスは破棄して作り直す
		specSequenceDic[name] = DOTween.Sequence();
		specSequenceDic [name].AppendInterval (wait);
		specSequenceDic [name].AppendCallback (act);
	}

	/// <summary>
	/// 指定アニメーションを、名前付きシーケンスに入れる
	/// シーケンスに入っているのを修正して入れ直すので、既に実行中のシーケンスをそのまま変更できる。ソートして入れ直される(DOTween仕様通り)
	/// </summary>
	/// <param name="interval">Interval.</param>
	public void AppendInterval(float interval, string name) {
		if (!specSequenceDic.ContainsKey (name)) {
			specSequenceDic[name] = DOTween.Sequence();
		}

		float wait = GetSubsequenceWait (name);

		//不要になったシーケンスは破棄して作り直す
		specSequenceDic[name] = DOTween.Sequence();
		specSequenceDic [name].AppendInterval (wait);
		specSequenceDic [name].AppendInterval (interval);
	}

	protected void DoPauseCommand() {
		pauseCommandQueued = false;
		// Takes the oldest action. Update only queues this call when the list is non-empty.
		var command = PauseCommands.Commands[0];
		PauseCommands.Commands.RemoveAt(0);
		if(command != null) {
			command();
		}
	}

	protected void DoCommand() {
		commandQueued = false;
		var command = Commands.Commands[0];
		Commands.Commands.RemoveAt(0);
		if(command != null) {
			command();
		}
	}

	public void Abort() {
		// Replaces both queues with empty ones, discarding their pending actions.
		Commands = new UnlightCommand();
		PauseCommands = new UnlightCommand();
	}

	//レス無しでタイムアウトしてるかどうかをチェック　タイトルに戻る場合はTrue
	protected bool TimeOutCheck() {
		return TimeOutCheck ("Server Timeout Error");
	}

	protected bool TimeOutCheck(string timeoutMessage) {
		Debugger.LogRed ("TIME OUT CHECK");
		// Incremented once per call. Nothing in this class resets it.
		timeoutCounter++;
		// Returns true from the 46th call onward when the counter starts at zero.
		if (timeoutCounter > ServerTimeOut) {
			Debug.Log ("NetWork:SEVER TIME OUT !!! GO TITLE ,CHECK MAINTAINANCE");
			DoTimeOut ();
			return true;
		} else {
			return false;
		}
	}

	protected void DoTimeOut() {
		Alerter.Instance.Show ("Server Timeout Error", null);
	}
}

public class UnlightCommand {
	public List<Action> Commands = new List<Action>();

	/// <summary>
	/// Adds to the list and returns the same instance, so += keeps the existing queue object.
	/// </summary>
	public static UnlightCommand operator +(UnlightCommand c, Action a) {
		c.Commands.Add(a);
		return c;
	}

	public int Count {
		get { return Commands.Count; }
	}
}
