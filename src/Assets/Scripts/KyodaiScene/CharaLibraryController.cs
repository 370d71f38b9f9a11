/*
 * Fills the character library list once the player's avatar is ready. Start polls every frame
 * until the state is PlayerState.AvatarReady, then walks Library.All(). For each entry whose On
 * flag is set it binds a CharaWindow: index 0 reuses the template window already in the scene, and
 * other indices get a clone under the same parent. The Charactor object is shown only after the
 * list is built.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class CharaLibraryController : BaseController {
	#region event args.
	[SerializeField]
	private OptionManager optionManager;

	[SerializeField]
	private GameObject Charactor;

    [SerializeField]
    private GameObject CharaWindow;

	#endregion

	#region private.
	private static CharaLibraryController instance;
	#endregion

	#region public.
	public static CharaLibraryController Instance
	{
		get { return CharaLibraryController.instance; }
	}
	#endregion

	#region method.
	private IEnumerator Start()
	{
		while (Player.Instance.GetState() != PlayerState.AvatarReady)
		{
			yield return 0;
		}

        var lib = Library.All();
        for (int i = 0; i < lib.Length; i++ )
        {
            if ( lib[i].On )
            {
                GameObject obj;
                if ( i > 0 )
                {
                    Debugger.LogGreen("IN NEXT", i);
                    obj = Instantiate( CharaWindow );
                    // Assigning parent keeps the world transform and can therefore alter
                    // localScale, which is why the template's scale is copied back below.
                    obj.transform.parent = CharaWindow.transform.parent;
                }
                else
                {
                    Debugger.LogGreen("IN FIRST", i);
                    obj = CharaWindow;
                }

                obj.GetComponent<CharaWindow>().SetLibrary(lib[i]);
                obj.transform.localScale = CharaWindow.transform.localScale;
            }
        }

        Charactor.SetActive(true);
	}

	public void OnEnable()
	{
	}

	public void GoToLibrary()
	{
				
		Sound.PlaySe(Sound.SE.Button1, -1);
        MainController.Instance.SwitchState(MainController.SceneState.Lobby,true);
        
	}
	#endregion
}
