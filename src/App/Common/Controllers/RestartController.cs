/*
 * Handles the restart button: it disables the button, asks MainController to restart, then
 * switches to the Title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestartController : MonoBehaviour {
	public Button RestartButton;
	// Use this for initialization
	void Start () {

	}

	public void Touch()
	{
		RestartButton.interactable = false;
		Debugger.LogRed("Touch");
		MainController.Instance.Restart();

		MainController.Instance.SwitchState(MainController.SceneState.Title, true);
	}
}
