/*
 * Story reader panel plus its saved font size setting. EpisodeButton first calls LoadStart, which
 * clears the view and asks DataServer for the text if Story lacks it. After the open animation it
 * calls OpenStory, which shows the text or waits for it with a spinning indicator. The font slider
 * writes the size into a PanelOptionInfo saved in PlayerPrefs as JSON, and all panels share that
 * object through a static field.
 */
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Unlight.Models;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class PanelOptionInfo
{
    public float FontSize = 32f;

    /// <summary>
    /// Loads FontSize from the saved JSON if the key is present, otherwise keeps the default of 32.
    /// It then writes back at once, so the key exists afterwards.
    /// </summary>
    public PanelOptionInfo Init()
    {
        if (PlayerPrefs.HasKey("PanelOptionInfo"))
        {
            var prefss = PlayerPrefs.GetString("PanelOptionInfo");
            var load = JsonUtility.FromJson<PanelOptionInfo>(prefss);

            FontSize = load.FontSize;
        }

        this.ChangeSave();
        return this;
    }

    /// <summary>
    /// 設定を保存する。
    /// </summary>
    public void ChangeSave()
    {
        string json = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("PanelOptionInfo", json);
        PlayerPrefs.Save();
    }
}

public class StoryPanel : BaseController {

    [SerializeField]
    public TextMeshProUGUI StoryText;

    [SerializeField]
    public Text StoryTitle;

    [SerializeField]
    public Text StorySubTitle;

    [SerializeField]
    public GameObject LoadingIndicator;

    [SerializeField]
    public Button StoryCloseButton;

    [SerializeField]
    public GameObject DontTouch;
    
    [SerializeField]
    public GameObject StoryContent;

    [SerializeField]
    public Slider FontSlider;


    /// <summary>
    /// These fields are static, so every StoryPanel shares the episode last passed to LoadStart.
    /// </summary>
    private static int storyId;
    private static int storyNum;
    private static Library charaLib;

    private static PanelOptionInfo _optionInfo = null;

	/// <summary>
	/// Created and loaded from PlayerPrefs on first access, then reused.
	/// </summary>
	private static PanelOptionInfo optionInfo
	{
		get
		{
			var instance = _optionInfo;

			if(instance == null)
			{
				instance = new PanelOptionInfo().Init();
			}

			_optionInfo = instance;

			return instance;
		}
	}

    public void LoadStart( int num )
    {
        storyNum = num;
        StoryTitle.text = "....";
        StorySubTitle.text = string.Empty;
        StoryText.text = string.Empty;
        StoryContent.SetActive(false);
        
        // 2016/ 06 ストーリー修正
        charaLib = Library.CharaID(Player.Instance.StoryCharaID);
        storyId = charaLib.GetStoryId( storyNum );
        StoryText.fontSize = optionInfo.FontSize;
        FontSlider.value = optionInfo.FontSize;
        // The text is fetched only when missing; OpenStory then polls for the result.
        if ( !Story.IsLoaded( storyId ) )
        {
            DataServer.Instance.CsGetStory( charaLib.Id, storyNum, Player.Instance.Lang );
        }
    }

    public void OpenStory()
    {
        if (Story.IsLoaded(storyId))
        {
            ShowStory();
        }
        else
        {
			LoadingIndicator.SetActive(true);
            // Spins one full turn every 10 seconds and loops without end.
            LoadingIndicator.transform.DORotate(Vector3.forward * -360f, 10, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            StartCoroutine(WaitStoryLoad());
        }
    }

	public void OnEnable()
    {
        Debugger.LogRed();
    }

    private IEnumerator WaitStoryLoad()
    {
        // Checks once a second until Story reports the id as loaded.
        while (!Story.IsLoaded(storyId))
        {
            yield return new WaitForSeconds(1.0f);
        }
        ShowStory();
    }

    public void ShowStory()
    {
        StoryContent.SetActive(true);
		LoadingIndicator.SetActive(false);
        Story story = Story.ID(storyId);
        StoryTitle.text = story.Title;
        StorySubTitle.text = story.Subtitle;
        StoryText.text = story.Content;
    }

    public void OnDisable()
    {


    }

    public void CloseStory()
    {
        // The touch blocker is released at once, before the shrink animation finishes.
        DontTouch.SetActive(false);
        var seq = DOTween.Sequence();
        var origScale = gameObject.transform.localScale;

        seq.Append(transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuad))
            .AppendCallback
            (
                () =>
                {
                    gameObject.SetActive(false);
                }
            )
            .AppendCallback
            (
                () =>
                {
                    // Scale is restored after hiding, so EpisodeButton's next open grows the panel
                    // back to full size.
                    gameObject.transform.localScale = origScale;
                }
            );
        seq.Play();

    }

    /// <summary>
    /// Every slider change updates the text and saves to PlayerPrefs at once.
    /// </summary>
    public void ChangeFontSize()
    {
        StoryText.fontSize = FontSlider.value;
		optionInfo.FontSize = FontSlider.value;
		optionInfo.ChangeSave();
    }
}
