/*
 * Library menu screen whose buttons play a sound effect and switch MainController's scene state,
 * one to Lobby and one to CharaLibrary. The two buttons use different button sounds.
 */
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class LibraryController : BaseController {
	#region event args.
	[SerializeField]
	private OptionManager optionManager;

	[SerializeField]
	private Text Rgems;
	#endregion

	#region private.
	private static LibraryController instance;
	#endregion

	#region public.
	public static LibraryController Instance
	{
		get { return LibraryController.instance; }
	}
	#endregion

	#region method.
	public void OnEnable()
	{
	}

	public void GoToLobby()
	{
				
		Sound.PlaySe(Sound.SE.Button1, -1);
        MainController.Instance.SwitchState(MainController.SceneState.Lobby,true);
        
	}

	public void GoToCharaLibrary()
	{
				
		Sound.PlaySe(Sound.SE.Button2, -1);
        MainController.Instance.SwitchState(MainController.SceneState.CharaLibrary,true);
        
	}
	#endregion
}
