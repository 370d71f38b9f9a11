/*
 * Runs the title screen. Start shows only the title object whose index matches
 * Player.Instance.Lang, displays the build version and plays the title music. Touch starts a
 * per-frame poll of the player state. AvatarRegister moves the player to Tutorial and opens
 * Battle, and AvatarReady opens the Lobby.
 */
using System.Collections;
using System.Collections.Generic;
using Unlight.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class TitleController : MonoBehaviour {

	[SerializeField] TextMeshProUGUI version;
	[SerializeField] GameObject[] title;

	void Start () {
		int major = Player.Instance.ClientMajorVersion;
		int minor = Player.Instance.ClientMinorVersion;
		int revis = Player.Instance.ClientRevisionVersion;

		for (int i = 0; i < title.Length; i++)
		{
			if(Player.Instance.Lang == i)
			{
				title [i].SetActive (true);
			}
			else
			{
				title [i].SetActive (false);
			}
		}

		version.text = string.Format ("ver{0}.{1:D2}.{2}", major, minor, revis);
		//無理やり
		version.text = MainController.Instance.ConstLoader.BuildVersion.ToString();

		Sound.PlayBgm (Sound.BGM.Title);
	}

	public void Touch()
	{
		Debugger.LogRed("Touch pl state", Player.Instance.GetState());
		StartCoroutine(WaitAvatarInfo());
	}

	/// <summary>
	/// There is no timeout, and each Touch starts another poller; it stays idle while the state is
	/// neither AvatarRegister nor AvatarReady.
	/// </summary>
	IEnumerator WaitAvatarInfo()
	{
		while(true){
			yield return null;
			if(Player.Instance.GetState() == PlayerState.AvatarRegister)
			{
				Sound.PlaySe(Sound.SE.Select2);
				Player.Instance.SetState(PlayerState.Tutorial);
				MainController.Instance.SwitchState(MainController.SceneState.Battle, false);
				yield break;
			}

			if(Player.Instance.GetState() == PlayerState.AvatarReady)
			{
				Sound.PlaySe(Sound.SE.Select2);
				MainController.Instance.SwitchState(MainController.SceneState.Lobby, true);
				yield break;
			}
		}
	}

}
