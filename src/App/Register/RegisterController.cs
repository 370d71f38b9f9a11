/*
 * Runs the avatar registration screen. Start shows the candidate part sets from
 * Player.Instance.ResistrationInfo, clears the selection and routes every typed name character
 * through NameValidate. The OK button is enabled only while the name is long enough, an avatar is
 * chosen and no transition code is waiting to be sent. OKAvatarName sends the create request;
 * SuccessCreateAvatar then polls until the avatar is ready and opens the Lobby. The transition
 * code path instead asks LobbyServer to check the code, and TransitionCodeOk or
 * TransitionCodeFailed handle the answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using Unlight.Models;

public class RegisterController : BaseController {

	/// <summary>
	/// Minimum name length checked in UpdateAvatarName before the OK button is enabled.
	/// </summary>
	const int AvatarNameMin = 3;

	private static RegisterController instance;
	public static RegisterController Instance {
		get{
			return instance;
		}
	}
	public AvatarImage[] avatarImage;

	public Button retakeButton;

	public Image[] SelectBack;

	/// <summary>
	/// Index into ResistrationInfo and SelectBack; -1 means nothing is chosen, which keeps the OK
	/// button disabled.
	/// </summary>
	public int SelectNum = -1;

	[SerializeField] private float RetakeWaitTime = 2;
	[SerializeField] private Button RegistButtonOk;

	public InputField transCode;
	[SerializeField] private InputField InputNameField;
	[SerializeField] private Image DontTouch;

	[SerializeField] Sprite nonSelect;
	[SerializeField] Sprite selected;

	public Button transButton;

	void Start () {
		instance = this;

		base.Start();

		// Part images are only built when registration info is already loaded.
		if(Player.Instance.ResistrationInfo != null){
			SetAvatarImage(Player.Instance.ResistrationInfo);
		}

		SelectAvatar(-1);

		transButton.interactable = false;
		retakeButton.interactable = false;

		// The char that NameValidate returns is what the field inserts for each keystroke.
		InputNameField.onValidateInput += delegate(string input, int charIndex, char addedChar) { return NameValidate(addedChar);};
		DontTouch.raycastTarget = false;
	}

	void OnEnable() {
	}
	void OnDisable() {
	}


	// Update is called once per frame
	void Update () {
		base.Update();
	}

	char NameValidate(char charToValidate){
		return InputValidator.Varidate(InputValidator.ValidType.AvatarName, charToValidate);
	}
	public void OKAvatarName(){
		Sound.PlaySe(Sound.SE.Select2);
		//アバター登録処理開始
		string registPart = Player.Instance.ResistrationInfo[SelectNum];
		Debugger.Log("touch");
		LobbyServer.Instance.CsCreateAvatar(InputNameField.text , registPart, Player.Instance.StarterDeck, ConstPhrase.DefaultDeckName[Player.Instance.StarterDeck]);
		// OK is disabled and DontTouch starts catching raycasts while the create request is
		// pending.
		RegistButtonOk.interactable = false;
		DontTouch.raycastTarget = true;
		MainController.Instance.FadeIn (1.0f);
	}

	public void UpdateAvatarName (string name)
	{
		// Example: with the name "abc" (3 characters), SelectNum 0 and an empty transition code,
		// OK is enabled. Any text in transCode makes transButton interactable, and that disables
		// OK.
		if(InputNameField.text.Length >= AvatarNameMin && SelectNum != -1 && !transButton.interactable)
		{
			RegistButtonOk.interactable = true;
		}else{
			RegistButtonOk.interactable = false;
		}
	}

	public void UpdateTransCode()
	{
		// The name argument is not used, so an empty string is passed.
		transButton.interactable = transCode.text.Length != 0;
		UpdateAvatarName (string.Empty);
	}

	public void OKTransCode(){

		// Stays disabled until TransitionCodeFailed calls UpdateTransCode, which enables it again
		// if code text is still present.
		transButton.interactable = false;
		string code = transCode.text;
		SetTransitionCode( code );

		Alerter.Instance.Show(ScriptLocalization.Get("同期コード確認中"));
	}

	public void SuccessCreateAvatar()
	{

		DataServer.Instance.CsRequestAvatarInfo();
		StartCoroutine(WaitAvatarInfo());
	}

	/// <summary>
	/// Polls once per frame with no timeout until the player state becomes AvatarReady.
	/// </summary>
	IEnumerator WaitAvatarInfo()
	{
		while(true){
			Debugger.Log(Player.Instance.GetState());
			yield return null;
			if(Player.Instance.GetState() == PlayerState.AvatarReady){
				// All owned card ids are flagged as Card before switching to the Lobby.
				FlagManager.Instance.SetFlag(CardInventory.GetAllCardsIds(), FlagManager.Kind.Card);
				MainController.Instance.SwitchState(MainController.SceneState.Lobby, true);
				yield break;
			}
		}
	}

	public void FailedCreateAvatar()
	{
		Alerter.Instance.Show(ScriptLocalization.Get("アバター作成エラー") , GoToTitle);
	}

  public void SetAvatarImage(string[] registParts)
	{
    StartCoroutine(SetAvatarImageCol(registParts));
  }

	/// <summary>
	/// Each part string holds comma-separated ints, for example "3,12,7" gives [3,12,7]; int.Parse
	/// throws on any other token. Images load one at a time, each waiting for avatarImage[i].OK, so
	/// avatarImage needs at least as many entries as registParts. When all are loaded, the
	/// coroutine waits RetakeWaitTime seconds, unloads unused assets and enables retake.
	/// </summary>
	IEnumerator SetAvatarImageCol(string[] registParts)
	{
		for(int i = 0; i < registParts.Length; i++)
		{
			string[] s = registParts[i].Split(new char[]{','});
			List<int> idSet = new List<int>();
			for(int j = 0; j < s.Length; j++){
				idSet.Add(int.Parse(s[j]));
			}
			avatarImage[i].SetAvatar(idSet.ToArray());
			yield return 0;
			while(!avatarImage[i].OK){
				yield return 0;
			}
		}
		yield return new WaitForSeconds(RetakeWaitTime);
		Resources.UnloadUnusedAssets();
		retakeButton.interactable = true;
		yield return 0;

	}

	public void RetakeRegistrationParts()
	{
		Sound.PlaySe(Sound.SE.Select3);
		retakeButton.interactable = false;

		// Clearing the selection also disables OK through UpdateAvatarName.
		SelectAvatar(-1);
		LobbyServer.Instance.CsRetakeRegisterAvatarParts();
	}

	public void SelectAvatar(int iNum)
	{
		// The sound plays only for a real choice; -1 resets without sound.
		if(iNum != -1){
			Sound.PlaySe(Sound.SE.Select1);
		}
		SelectNum = iNum;
		for(int i = 0; i < SelectBack.Length; i++){
			if( i == SelectNum)
			{
				SelectBack[i].sprite = selected;
			}else{
				SelectBack[i].sprite = nonSelect;
			}
		}
		UpdateAvatarName(string.Empty);
	}
	private void GoToTitle()
	{
		MainController.Instance.SwitchState(MainController.SceneState.Title, true);
	}

	/// <summary>
	/// Name and pass are stored on Player and saved before the code is confirmed with the server;
	/// the alert then returns to the Title scene.
	/// </summary>
	public void TransitionCodeOk(string pass, string name){
		Debugger.LogRed(name);
		Player.Instance.SetData(name, pass);
		Player.Instance.SaveData ();
		LobbyServer.Instance.CsSaveTrasitionCodeOk (transCode.text);
		Alerter.Instance.Show(ScriptLocalization.Get("同期コード認証しました。タイトル画面へ戻ります。") , GoToTitle);
	}

	public void TransitionCodeFailed(){
		// Enables transButton again only if the code field still has text.
		UpdateTransCode ();
		Alerter.Instance.Show(ScriptLocalization.Get("同期コード認証に失敗しました"));
	}

	public void SetTransitionCode(string code){
		Debugger.LogRed();
		LobbyServer.Instance.CsSetTransitionCode (code);
	}

	public void SaveTrasitionCodeOk(string code){
		Debugger.LogRed();
		LobbyServer.Instance.CsSaveTrasitionCodeOk (code);
	}

	#region WebBrowser
	public void OnTermsOfService(){
		Sound.PlaySe(Sound.SE.Button1);
		Application.OpenURL(ScriptLocalization.Get("tos_url"));
	}

	public void OnPrivacyPolicy(){
		Sound.PlaySe(Sound.SE.Button1);
		Application.OpenURL(ScriptLocalization.Get("pp_url"));
	}
	#endregion
  public void TouchInputFieldProxi()
  {
	  Debugger.LogRed();
    // Gives keyboard focus to the name field through the event system.
    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(InputNameField.gameObject);
  }
}
