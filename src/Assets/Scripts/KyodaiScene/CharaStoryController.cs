/*
 * Builds the story screen for the character whose id CharaWindow stored in Player.StoryCharaID
 * before switching here. Start looks up that Library entry, fills the labels, color swatch and
 * artwork, and then hands each EpisodeButton its character and episode number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;

public class CharaStoryController : BaseController {
	#region event args.
	[SerializeField]
	private OptionManager optionManager;

	[SerializeField]
	public Text NameAndLV;

	[SerializeField]
	public Text AbName;

	[SerializeField]
	public Text NickName;

	[SerializeField]
	public Text Caption;

	[SerializeField]
	public Image CharaImage;

	[SerializeField]
	public Image FigureImage;

	[SerializeField]
	public Image CharaSkinImage;

    [SerializeField]
    [Tooltip("キャラカラー")]
    public Image color;

    [SerializeField]
    [Tooltip("ストーリ1")]
    public EpisodeButton[] StoryButtons;

    #endregion

	#region private.
	private static CharaStoryController instance;
    private Library charaLib;

    private const string imageNamePrefix = "battle_piece_ch_";
	#endregion

	#region public.
	public static CharaStoryController Instance
	{
		get { return CharaStoryController.instance; }
    }

    #endregion

    #region method.
    void Start()
    {
        List<Color> cc = ULConstant.Instance.ColorSet;

        Debugger.LogGreen("StoryID", Player.Instance.StoryCharaID );
        charaLib = Library.CharaID( Player.Instance.StoryCharaID );

        NickName.text = charaLib.NickName;
        Caption.text = charaLib.Caption;
        AbName.text = charaLib.AbName.ToUpper();
        // The level comes from the avatar's own progress, not from the library entry.
        NameAndLV.text = "Lv." + Player.Instance.Avatar.GetCharacterLv(charaLib.CharactorId).ToString() + charaLib.Name;
        // Color is an index into ULConstant's ColorSet.
        color.color = cc[charaLib.Color];

        CharaImage.sprite = SpriteManager.Instance.GetSprite(charaLib.Image + "_library");
        // Material and mask are resolved by name from Mat. For example, Mat "x" loads "xmat" and
        // binds "xAlpha" to the _MaskTex slot.
        CharaImage.material = ULMaterial.GetInstance().GetData(charaLib.Mat + "mat");
        CharaImage.material.SetTexture("_MaskTex", ULMaterial.GetInstance().GetMask(charaLib.Mat + "Alpha"));
        // The id is zero padded to at least three digits: id 7 gives battle_piece_ch_007, and id
        // 1234 gives battle_piece_ch_1234.
        FigureImage.sprite = SpriteManager.Instance.GetSprite( imageNamePrefix +  string.Format("{0,3:D3}", charaLib.CharactorId));

        // 2016 06 ストーリー実装用プログレッシブ表示
        for ( int i = 0 ; i < StoryButtons.Length ; ++i )
        {
            // Episode numbers are 1-based, so StoryButtons[0] becomes episode 1.
            StoryButtons[i].SetStoryID( charaLib , (i + 1));
        }
    }

	public void OnEnable()
	{
	}

	public void GoToCharaLibrary()
	{
				
		Sound.PlaySe(Sound.SE.Button1, -1);
        MainController.Instance.SwitchState(MainController.SceneState.CharaLibrary,true);
        
    }
    #endregion
}
