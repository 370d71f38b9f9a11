/*
 * One card in the character library list. CharaLibraryController calls SetLibrary to bind a
 * Library entry to the texts, color, on-marker and deck image. Tapping the card stores the
 * character id in Player.StoryCharaID and switches to the CharaStory state, which reads that id.
 */
using System.Collections.Generic;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class CharaWindow : BaseController {

    [SerializeField]
    public GameObject obj;

    [SerializeField]
    public Text abName;

    [SerializeField]
    public Text nickName;

    // キャラカラーを表示
    [SerializeField]
    [Tooltip("キャラカラー")]
    public Image color;

    [SerializeField]
    public GameObject onImage;

    [SerializeField]
    public Image CharaImage;

  private Library charaLib;
	/// <summary>
	/// 画面表示切り替わった時の処理。
	/// </summary>
	public void OnEnable()
  {
  }

  public void SetLibrary(Library lib)
  {
      charaLib = lib;
      abName.text = lib.AbName;
      nickName.text = lib.NickName;
      if (lib.On)
      {
          onImage.SetActive(true);
      }
      else
      {
          onImage.SetActive(false);
      }

      List<Color> cc = ULConstant.Instance.ColorSet;
      color.color = cc[lib.Color];

      Debugger.LogBlue(lib.DeckImageName());
      CharaImage.sprite = SpriteManager.Instance.GetSprite(lib.DeckImageName());

      
  }

	public void GoToCharaStory()
	{
        // This must be set before the switch, because the story screen reads it in its Start.
        Player.Instance.StoryCharaID = charaLib.CharactorId;
		Sound.PlaySe(Sound.SE.Button1, -1);
        MainController.Instance.SwitchState(MainController.SceneState.CharaStory, true);
	}


}
