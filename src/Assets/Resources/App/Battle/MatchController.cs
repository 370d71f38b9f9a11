/*
 * Runs the match lobby. Start connects MatchServer and chains coroutines: WaitConnect starts the
 * heartbeat and negotiation, then WaitLogin fills the deck slots and hides the waiting screen.
 * Picking a deck opens the battle type panel, where the Rank and Casual buttons are usable only if
 * SetStageInfo supplied a positive stage id. Starting a match sends CsMatchStart and runs
 * MatchWaitting, which shows the stage and rotating tips until ScMatchOk sets
 * Player.Instance.MatchRoomID. It then logs out of the match server and switches to Battle.
 * selectDeckInvId, duelType and MatchRoomID are the state shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unlight.Models;


public class MatchController : BaseController {

	private static readonly int ONE_PAGE_MAX = 9;
	private static MatchController instance;
	public static MatchController Instance { get { return instance; } }
	/// <summary>
	/// MatchRoomID -1 means no room yet; OnButtonStartMatching resets it to -1 and ScMatchOk sets
	/// it.
	/// </summary>
	public bool IsMatchOK { 
		get {
			return Player.Instance.MatchRoomID != -1;
		}
	}

	/// <summary>
	/// Stage ids from SetStageInfo; a value of 0 or less makes the matching button non-interactable
	/// in MoveSelector.
	/// </summary>
	private int rankMatchStageId;
	private int casualMatchStageId;
	private int eventMatchStageId;
	//シーンに配置したゲームオブジェクトの場合
	//プレハブではないのでインスタンスを生成する必要なし

	[SerializeField] private Text MyRank;
	[SerializeField] private GameObject WaittingScreen;
	[SerializeField] private Text WaittingText;
	[SerializeField] private Text WaittingTime;
	[SerializeField] private Image WaittingRose;
	[SerializeField] private Text WaitingStageName;
	[SerializeField] private Text WaitingMaxTurn;
	[SerializeField] private Text WaitingWinCond;
	[SerializeField] private Image WaittingStageImage;
	[SerializeField] private Text WaitingTipsTitle;
	[SerializeField] private Text WaitingTips;
	[SerializeField] private Button CloseWaitingButton;
	[SerializeField] private Button CasualButton;
	[SerializeField] private Button RankButton;
	[SerializeField] private Button MatchButton;



	[SerializeField] DuelSelectDeck[] DuelSelectDecks;
	[SerializeField] GameObject BattleTypeSelect;
	int iPageNum;
	[SerializeField] GameObject NextButton;
	[SerializeField] GameObject PrevButton;
	[SerializeField] private float tipsChangeTime = 10;
	float tipsChangeTimer = 0;
	[SerializeField] private Text RankDateText;
	[SerializeField] private Text RankMonthText;

	/// <summary>
	/// The backslash makes "/" a literal slash instead of the culture's date separator.
	/// </summary>
	const string DateFormat = @"MM\/dd HH: mm";
	const string MonthFormat = @"yyyy\/MM";

	string[] TipsTitleList;
	string[] TipsList;

	/// <summary>
	/// Cast to int and sent to the server; Ignore selects the event stage in MatchWaitting.
	/// </summary>
	enum DuelType {
		Ignore = -1,
		Casual = 0,
		Rank = 1,
	}
	private DuelType duelType = DuelType.Ignore;
	/// <summary>
	/// Stays -1 until SelectDeck runs.
	/// </summary>
	int selectDeckInvId = -1;

	// Use this for initialization
	void Start () {
		instance = this;
		MyRank.text = Player.Instance.Avatar.Level.ToString();
		MatchServer.Instance.Connect();
		StartCoroutine(WaitConnect());
		iPageNum = 0;
		TipsTitleList = ConstPhrase.TipsTitle;
		TipsList = ConstPhrase.Tips;
    RankDateText.text = MainController.Instance.RankMatchStart.ToString(DateFormat)+" - "+MainController.Instance.RankMatchEnd.ToString(DateFormat)+"(JST)";
    RankMonthText.text = MainController.Instance.RankMatchStart.ToString(MonthFormat)+"期";
		Sound.SwitchBgm(Sound.BGM.Match);
	}

	IEnumerator WaitConnect(){
		while(!MatchServer.Instance.Connected){
			Debug.Log("MatchController:wait connection ...");
			yield return new WaitForSeconds(1f);
			// Stops the chain when TimeOutCheck reports a timeout.
			if(TimeOutCheck()){
				yield break;
			}
		}
		Debug.Log("MatchController:wait Connect ok");
		StartCoroutine (MatchHeartBeatConnect ());
		MatchServer.Instance.Negotiation();
		StartCoroutine(WaitLogin());
		yield break;
	}

	IEnumerator WaitLogin(){
		while(!MatchServer.Instance.IsLogin){
			Debug.Log("BattleController:wait login ...");
			yield return new WaitForSeconds(1f);
			if(TimeOutCheck()){
				yield break;
			}
		}
		Debug.Log("BattleController:wait Login ok");
		yield return 0;
		// After login the first deck page is loaded, the waiting screen is hidden and the screen
		// fades.
		CheckButtonActive();
		CheckDeckSet(0);
		WaittingScreen.SetActive(false);
		MainController.Instance.FadeOut(1f);
		yield break;
	}

	public void SetStageInfo(int rankStageId, int casualStageId, int eventStageId){
		this.rankMatchStageId   = rankStageId;
		this.casualMatchStageId = casualStageId;
		this.eventMatchStageId  = eventStageId;
	}

	/// <summary>
	/// True when any id is positive, for example (0, 5, 0) gives true.
	/// </summary>
	public bool HasStageInfo(){
		return (rankMatchStageId + casualMatchStageId + eventMatchStageId) > 0;
	}


	private void LoadDecks(int pageNum)
	{
		if(Player.Instance == null || Player.Instance.Avatar == null){
			return;
		}
		iPageNum = pageNum;
		List<SupplyCardDeck> decks = GetDecksInPage(Player.Instance.Avatar, iPageNum);
		NextButton.SetActive(false);
		PrevButton.SetActive(false);
		// decks is null when the page has no verified decks; the slots then stay hidden by
		// CheckDeckSet. Otherwise DuelSelectDecks needs one slot per deck, up to ONE_PAGE_MAX.
		if(decks!=null){
			for (int i = 0; i < decks.Count; i++) 
			{
				SupplyCardDeck deck = decks[i];
				DuelSelectDecks[i].SetDeck(i, deck.ID, deck.Name, GetCharactorImgName(deck), GetCharactorID(deck), SelectDeck);
			}
		}
	}

	/// <summary>
	/// Only Verified decks are counted. With 12 verified decks, page 1 starts at 9 and takes min(9,
	/// 3) = 3 decks; page 2 starts at 18, the length is negative, and it returns null.
	/// </summary>
	private List<SupplyCardDeck> GetDecksInPage(Avatar avatar, int page)
	{
		List<SupplyCardDeck> result = new List<SupplyCardDeck>();

		for (int i = 0; i < avatar.SupplyCardDecks.Count; i++)
		{
			if (avatar.SupplyCardDecks[i].Verified)
			{
				result.Add(avatar.SupplyCardDecks[i]);
			}
		}

		int pageBegin = ONE_PAGE_MAX * page;
		int pageLen = Mathf.Min(ONE_PAGE_MAX,result.Count - pageBegin);

		if (pageLen  > 0)
			return result.GetRange(pageBegin, pageLen);
		else
			return null;
	}

	/// <summary>
	/// For each of the three character sets, takes the first card with a nonzero CharactorID; a set
	/// with none stays 0.
	/// </summary>
	private int[] GetCharactorID(SupplyCardDeck deck){
		int[] result = new int[]{0, 0, 0};
		for(int i = 0; i < result.Length; i++)
		{
			Unlight.Models.Card[] cards = deck.CharactorSet(i);
			for(int c = 0; c < cards.Length && result[i] == 0; c++)
			{
				if(cards[c].CharactorID != 0){
					result[i] = cards[c].CharactorID;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same scan as GetCharactorID, but the id is formatted to three digits, so 7 becomes "007"; a
	/// set with no character stays empty.
	/// </summary>
	private string[] GetCharactorImgName(SupplyCardDeck deck)
	{
		string[] result = new string[]{string.Empty, string.Empty, string.Empty};
		for(int i = 0; i < result.Length; i++)
		{
			Unlight.Models.Card[] cards = deck.CharactorSet(i);
			for(int c = 0; c < cards.Length && result[i].Length == 0; c++)
			{
				if(cards[c].CharactorID != 0){
					result[i] = string.Format("{0:D3}", cards[c].CharactorID);
				}
			}
		}
		return result;
	}
	public void OnButtonCasual(){
		// Both buttons' components are disabled, not just made non-interactable, until
		// MatchWaitting enables them again one frame later.
		RankButton.enabled = false;
		CasualButton.enabled = false;
		Sound.PlaySe(Sound.SE.Select2);
		duelType = DuelType.Casual;
		CheckButtonActive();
		OnButtonStartMatching();
	}
	public void OnButtonRank(){
		CasualButton.enabled = false;
		RankButton.enabled = false;
		Sound.PlaySe(Sound.SE.Select2);
		duelType = DuelType.Rank;
		CheckButtonActive();
		OnButtonStartMatching();
	}
	public void OnButtonStartMatching(){
		// Reset first so that IsMatchOK stays false until this request's ScMatchOk arrives.
		Player.Instance.MatchRoomID = -1;
		MatchServer.Instance.CsMatchStart((int)duelType, selectDeckInvId);
		StartCoroutine(MatchWaitting(duelType));
	}

	void CheckButtonActive(){
	}

	void CheckDeckSet(int page)
	{
		// Every slot is hidden before the page loads, so slots beyond the page's deck count stay
		// hidden.
		for (int i = 0; i < DuelSelectDecks.Length; i++)
		{
			DuelSelectDecks[i].gameObject.SetActive(false);
		}
		LoadDecks(page);
	}

	/// <summary>
	/// Passed to each slot as its callback; stores the deck inventory id for CsMatchStart and the
	/// deck's character ids on Player.
	/// </summary>
	void SelectDeck(int idx, int deckInvID)
	{
		MoveSelector(idx);
		selectDeckInvId = deckInvID;
		Player.Instance.CurrentSupplyCharaIDs = DuelSelectDecks[idx].CharactorIDs;
	}

	void CreateDeck(int idx, int deckInvID)
	{
	}


	void MoveSelector(int idx)
	{
			DeckSelectController.SelectedDeckIndex = idx;
			BattleTypeSelect.gameObject.SetActive(true);
		RankButton.interactable = rankMatchStageId > 0;
		CasualButton.interactable = casualMatchStageId > 0;
	}

	void GoBattle()
	{
		// Logs out of the match server before leaving for the Battle scene.
		MatchServer.Instance.CsLogout();

		MainController.Instance.SwitchState(MainController.SceneState.Battle, false);
	}

	public void OnButtonGoLobby()
	{
		Sound.PlaySe(Sound.SE.Button1);
		MainController.Instance.SwitchState(MainController.SceneState.Lobby, true);
		MatchServer.Instance.CsLogout();
	}
	public void OnBackDeckSelect(){
		BattleTypeSelect.gameObject.SetActive(false);
	}

	public void OnGoDeckSelect(){
		MatchServer.Instance.CsLogout();
		MainController.Instance.SwitchState(MainController.SceneState.DeckSelect, true);
	}

	IEnumerator MatchWaitting(DuelType type)
	{
		// Tips start fully transparent, so the first ChangeTips takes its immediate branch.
		var col = WaitingTips.color;
		col.a = 0;
		WaitingTips.color = col;
		col = WaitingTipsTitle.color;
		col.a = 0;
		WaitingTipsTitle.color = col;

		ChangeTips();

		yield return 0;
		WaittingScreen.SetActive(true);

		RankButton.enabled = true;
		CasualButton.enabled = true;

		Stage stage;
		// Rank and Casual use their own stage ids, while Ignore uses the event stage id.
		switch (type) {
			case DuelType.Rank:
				stage = Stage.ID (rankMatchStageId);
				break;
			case DuelType.Casual:
				stage = Stage.ID (casualMatchStageId);
				break;
			case DuelType.Ignore:
				stage = Stage.ID (eventMatchStageId);
				break;
			default:
				stage = Stage.ID (casualMatchStageId);
				break;
		}

		WaittingStageImage.sprite = SpriteManager.Instance.GetSprite("match_"+stage.StageImage);
		WaitingStageName.text = ": "+stage.Name;
		WaitingMaxTurn.text = ": "+stage.MaxTurn.ToString()+"〜";
		// Each comma and the spaces after it become a new line with a ": " prefix, for example "A,
		// B" becomes ": A\n: B".
		WaitingWinCond.text = ": "+Regex.Replace(stage.WinCondText, @",\s*", "\n: ");

		// Rotates a full turn every 18 seconds, linear and looping forever, until DOTween.Kill
		// below.
		WaittingRose.transform.DORotate (new Vector3( 0f, 0f, -360f), 18f, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetLoops (-1);
		float waitTime = 0;
		while (!IsMatchOK)
		{
			tipsChangeTimer += Time.deltaTime;
			// A new tip appears once tipsChangeTimer passes tipsChangeTime; ChangeTips resets the
			// timer.
			if(tipsChangeTimer > tipsChangeTime){
				ChangeTips();
			}
			waitTime += Time.deltaTime;
			// Example: waitTime 75.4 gives m = 1 and s = 15, shown as "01:15".
			int m = (int)(waitTime / 60);
			int s = (int)(waitTime % 60);
			WaittingTime.text = m.ToString("00") + ":" + s.ToString("00");
			yield return 0;
		}

		DOTween.Kill(WaittingRose.transform);
		GoBattle();
	}

	/// <summary>
	/// The timer is reset even when there are no tips. Visible tips fade out over one second, the
	/// text swaps, and they fade back in; hidden tips are set at once. TipsTitleList needs at least
	/// as many entries as TipsList.
	/// </summary>
	private void ChangeTips(){
		tipsChangeTimer = 0;
		if(TipsList == null || TipsList.Length == 0){
			return;
		}
		int idx = UnityEngine.Random.Range(0, TipsList.Length);
		Sequence sec = DOTween.Sequence ();
		if(WaitingTips.color.a != 0)
		{
			sec.Append ( WaitingTips.DOFade (0, 1.0f));
			sec.Join (   WaitingTipsTitle.DOFade (0, 1.0f));
			sec.AppendCallback(()=>{WaitingTips.text = TipsList[idx];});
			sec.AppendCallback(()=>{WaitingTipsTitle.text = TipsTitleList[idx];});
			sec.Append ( WaitingTips.DOFade (1, 1.0f).SetEase (Ease.InQuad));
			sec.Join (   WaitingTipsTitle.DOFade (1, 1.0f).SetEase (Ease.InQuad));
		}
		else
		{
			WaitingTips.text = TipsList[idx];
			WaitingTipsTitle.text = TipsTitleList[idx];
			WaitingTipsTitle.DOFade (1, 0.01f);
			WaitingTips.DOFade (1, 0.01f);
		}
	}

	/// <summary>
	/// Setting a room id ends the MatchWaitting loop on its next frame.
	/// </summary>
	public void ScMatchOk(int matchRoomId){
		Player.Instance.MatchRoomID = matchRoomId;
	}

	void OnDestroy () 
	{
		instance = null;
	}

	/// <summary>
	/// Logs out and reconnects, stops every coroutine (the heartbeat and any MatchWaitting too),
	/// then restarts the WaitConnect chain.
	/// </summary>
	public void CloseWaitingHandler(){
		MatchServer.Instance.CsLogout();
		MatchServer.Instance.Connect();
		StopAllCoroutines();
		StartCoroutine(WaitConnect());
	}

	/// <summary>
	/// Sends CsKeepAlive every 30 seconds while connected; the first one is sent 30 seconds after
	/// the heartbeat starts.
	/// </summary>
	IEnumerator MatchHeartBeatConnect(){
		while(MatchServer.Instance.Connected){
			Debugger.LogRed("CS_HEART_BEAT");
			yield return new WaitForSeconds(30f);
			MatchServer.Instance.CsKeepAlive();
		}

		yield break;
	}
}
