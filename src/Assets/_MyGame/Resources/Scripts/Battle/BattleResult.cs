/*
 * Runs the end-of-battle result screen. GetBeginResult decodes the server's flat int array into
 * four EntrantResults, queues the win, lose or draw sound, an optional stage-clear effect and the
 * entrant boards sliding in, and leaves the first back button ready. GoToNext then moves once to
 * the player's own board through BeginPlayerResult, which swaps the boards out and brings in the
 * level-up board with the other two buttons. Every sequence is handed to BattleController to play.
 * CaptureResultBG separately snapshots the main camera's view into a RawImage background.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Unlight.Models;

public class BattleResult : MonoBehaviour
{

	[SerializeField]
	private BattleEffectPlayer clearEffect;
	[SerializeField]
	private BattleResultBoard Battle_ResultDuel_resultbase;		//	결과창 껍데기.
	[SerializeField]
	private BattleResultBoard[] Battle_ResultDuels;			//	결과창.
	[SerializeField]
	private BattlePlayerBoard battlePlayerBoard;
	[SerializeField]
	private CanvasGroup[] backButton;	//	결과창 닫기버튼들.
	[SerializeField]
	RawImage ResultBG;
	[SerializeField]
	GameObject ScreenEffect;
	EntrantUI _entrantUI;
	/// <summary>
	/// Found by GameObject name on first access and cached; later reads skip the scene search.
	/// </summary>
	EntrantUI entrantUI
	{
		get
		{
			if( _entrantUI == null )
			{
				_entrantUI = GameObject.Find( "EntrantUI" ).GetComponent<EntrantUI>();
			}
			return _entrantUI;
		}
	}
	public int MemberCount { get; set; }

	bool bChangeScene;

	[SerializeField]
	RenderTexture rt;

	/// <summary>
	/// 0 while the entrant boards are shown, 1 after GoToNext has moved on to the player board.
	/// </summary>
	int resultPhase;

	// Use this for initialization
	void Start ()
	{
	}

	void Update()
	{

	}
	string sample="base_a000a_p21+base_a000a_p31+base_a000a_p50+base_a000a_p59+eye_a000a_p64+hair_a000a_p18+hair_a000a_p70+mouth_a000a_p63+shoes_a000a_p35+tops_a000a_p21+tops_a000a_p39+tops_a000a_p51+bottoms_a000a_p41";
	string testRank = "A,1,B,2,C,3,D,4";
	float BGScale = 1f;

	/// <summary>
	/// Copies the main camera's settings onto a temporary camera parented to it. The camera renders
	/// into rt, which is created only once, at screen size times BGScale with a 24-bit depth
	/// buffer.
	/// </summary>
	public IEnumerator CaptureResultBG()
	{
		GameObject prefabObj =  (GameObject)UnityEngine.Resources.Load("Prefabs/ResultCaptchaCamera");
		GameObject obj = GameObject.Instantiate( prefabObj );

		Camera cam = obj.GetComponent<Camera>();

		cam.transform.SetParent( Camera.main.transform );
		cam.transform.localPosition = Vector3.zero;
		cam.transform.localEulerAngles = Vector3.zero;
		cam.transform.localScale = Vector3.one;
		cam.clearFlags = Camera.main.clearFlags;
		cam.backgroundColor = Camera.main.backgroundColor;
		cam.cullingMask = Camera.main.cullingMask;
		cam.fieldOfView = Camera.main.fieldOfView;

		if (rt == null)
			rt = new RenderTexture((int)(Screen.width * BGScale), (int)(Screen.height * BGScale), 24);
		cam.targetTexture = rt;


		// Waiting for the end of the frame lets the temporary camera render into rt before it is
		// shown.
		yield return new WaitForEndOfFrame();

		ResultBG.texture = rt;

		yield return 0;

		// After one more frame the camera is detached and destroyed; rt keeps the last rendered
		// image, so the background stays frozen.
		cam.targetTexture = null;

		GameObject.Destroy( cam.gameObject );

		// Drops the alpha to zero almost at once before activating the image, so it fades in over
		// 0.5 seconds instead of popping in.
		ResultBG.DOFade( 0.0f, 0.001f ).OnComplete( () =>
		{
			ResultBG.gameObject.SetActive( true );
			ResultBG.DOFade( 1.0f, 0.5f );
		} );
	}

	//	Entrant 1개 구조 [ Entrant Num / Point / Exp gain / ChaID1 / ChaID2 / ChaID3 / ChaExp1 / ChaExp2 / ChaExp3 ]
	//	데이터 배치는 저 순서로 :)
	public void GetBeginResult( int[] result )
	{
		int winType = 0;
		EntrantResult[] entrantResult = {
			new EntrantResult(),
			new EntrantResult(),
			new EntrantResult(),
			new EntrantResult()
		};
		int myIndex = 0;
		// Index 0 is the win type; after that each entrant takes a block of nine values. For
		// example, i = 10 gives idx 1 and field 0, the second entrant's entIdx. Arrays longer than
		// 37 values overflow the four entries.
		for( int i = 0; i < result.Length; i++ )
		{
			if( i == 0 )
			{
				winType = result[i];
			}
			else
			{
				int idx = (i - 1) / 9;
				switch( (i - 1) % 9 )
				{
					case 0:
						entrantResult[idx].entIdx = result[i];
						break;
					case 1:
						entrantResult[idx].point = result[i];
						break;
					case 2:
						entrantResult[idx].exp = result[i];
						break;
					case 3:
						entrantResult[idx].charaIds[0] = result[i];
						break;
					case 4:
						entrantResult[idx].charaIds[1] = result[i];
						break;
					case 5:
						entrantResult[idx].charaIds[2] = result[i];
						break;
					case 6:
						entrantResult[idx].charaExps[0] = result[i];
						break;
					case 7:
						entrantResult[idx].charaExps[1] = result[i];
						break;
					case 8:
						entrantResult[idx].charaExps[2] = result[i];
						break;
				}
			}
		}

		// Maps this client's entrant number to its slot. If nothing matches, slot 0 is used; if
		// several match, the last one wins.
		for( int i = 0; i < entrantResult.Length; i++ )
		{
			if( Game.Instance.MyIndex == entrantResult[i].entIdx )
			{
				myIndex = i;
			}
		}

		if( !Player.Instance.IsTutorial )
		{
			battlePlayerBoard.SetData( entrantResult[myIndex] );
		}

		// Hides and disables all three buttons; each one is re-enabled only by its own fade-in
		// later.
		backButton[0].interactable = false;
		backButton[0].blocksRaycasts = false;
		backButton[0].alpha = 0f;

		backButton[1].interactable = false;
		backButton[1].blocksRaycasts = false;
		backButton[1].alpha = 0f;

		backButton[2].interactable = false;
		backButton[2].blocksRaycasts = false;
		backButton[2].alpha = 0f;

		gameObject.SetActive( true );
		MemberCount = Game.Instance.EntrantNum;

		reset();

		Sequence sequence = DOTween.Sequence();
		BattleController.Instance.AddFunc( () =>
		{
			Sound.StopBgm();
			ScreenEffect.SetActive( true );
			// 0 is a win and 2 a loss; every other value plays the draw sound.
			if(winType == 0)
			{
				//	성공
				Sound.PlaySe(Sound.SE.ResultWin1, -1);
			}
			else if(winType == 2)
			{
				//	실패
				Sound.PlaySe(Sound.SE.ResultLose1, -1);
			}
			else
			{
				//	무승부
				Sound.PlaySe(Sound.SE.ResultLose2, -1);
			}

			InputGestureManager.Instance.AllOff("GetBeginResult");
		} );

		if(winType == 0)
		{
			// Queued before the result sequence, so the clear effect plays first on wins.
			BattleController.Instance.AddTween(GetStageClearTween());
		}
		
		sequence.Append( Battle_ResultDuel_resultbase.GetFrameInTween() );
		for( int i = 0; i < Game.Instance.EntrantNum; i++ )
		{
			string name = string.Empty;
			if( Player.Instance.IsTutorial )
			{
				//!! 튜토리얼에 따라 다르게 작성해놨습니다.
				name = ConstPhrase.TutorialCharaNames[i];
			}
			else
			{
				OtherAvatar otherAvatar = OtherAvatar.GetOtherAvatar( Game.Instance.EntrantSet[entrantResult[i].entIdx].ID );
				name = otherAvatar.Name;
			}

			// The entrant's point value goes to the board's shard text, and its points text always
			// gets 0.
			Battle_ResultDuels[i].SetParam( name,entrantUI.GetEntrantAvatar( entrantResult[i].entIdx ).AvataInfoUI , entrantResult[i].point, 0 );
			// Insert uses absolute time, so boards start at 0.35 s, 0.44 s, 0.53 s and 0.62 s,
			// overlapping the base frame's slide.
			sequence.Insert( 0.35f + i * 0.09f, Battle_ResultDuels[i].GetFrameInTween( i, MemberCount ) );

		}

		sequence.Append( backButton[0].DOFade( 1, 0.5f )
				.OnComplete( () =>
				{
					backButton[0].interactable = true;
					backButton[0].blocksRaycasts = true;
				} ) );

		BattleController.Instance.AddTween( sequence );

	}
	/// <summary>
	/// Needs at least four result boards; it resets them even when fewer entrants take part.
	/// </summary>
	private void reset()
	{
		Battle_ResultDuel_resultbase.Init();
		Battle_ResultDuels[0].Init();
		Battle_ResultDuels[1].Init();
		Battle_ResultDuels[2].Init();
		Battle_ResultDuels[3].Init();
	}

	public void BeginPlayerResult()
	{
		MemberCount = Game.Instance.EntrantNum;

		Sequence sequence = DOTween.Sequence();

		// Fades out the first button and joins the base frame's exit so both start together.
		sequence.Append( backButton[0].DOFade( 0, 0.2f )
				.OnComplete( () =>
				{
					backButton[0].interactable = false;
					backButton[0].blocksRaycasts = true;
				} ) );

		sequence.Join( Battle_ResultDuel_resultbase.GetFrameOutTween() );

		for( int i = 0; i < MemberCount; i++ )
		{
			sequence.Insert( 0.35f + i * 0.09f, Battle_ResultDuels[i].GetFrameOutTween( i, MemberCount ) );
		}

		// Starts after every board has left and passes the two remaining buttons for the player
		// board to enable later.
		sequence.Append( battlePlayerBoard.GetFrameInTween( backButton[1], backButton[2] ) );

		BattleController.Instance.AddTween( sequence );
	}

	public void GoToNext()
	{
		if( Player.Instance.IsTutorial )
			return;

		// Only the first call does anything; repeated taps are ignored, and tutorial mode never
		// advances.
		if( resultPhase == 0 )
		{
			resultPhase = 1;
			backButton[0].interactable = false;
			backButton[0].blocksRaycasts = false;
			BeginPlayerResult();
			Sound.PlaySe(Sound.SE.Button1, -1);
		}
    }

	public void GoToLobby()
	{
		Sound.PlaySe(Sound.SE.Button2, -1);
		BattleController.Instance.GoToLobby();
	}

	public void GoToMatch()
	{
		Sound.PlaySe(Sound.SE.Button2, -1);

		BattleController.Instance.GoToMatch();
	}


	/// <summary>
	/// Slides the effect to x 0 while StageClear1 plays, swaps to StageClear2, holds two seconds,
	/// then plays StageClear1 again while sliding out to x -1500 and pads 0.5 seconds.
	/// </summary>
	Tween GetStageClearTween()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append( clearEffect.GetPlayTween( BattleEffectManager.EffectType.StageClear1, false ) );
		sequence.Join( clearEffect.transform.DOLocalMoveX( 0, 1f, false ).SetEase( Ease.InOutCirc ) );

		sequence.Append( clearEffect.GetStopTween( BattleEffectManager.EffectType.StageClear1 ) );
		sequence.Join( clearEffect.GetPlayTween( BattleEffectManager.EffectType.StageClear2, true ) );

		sequence.AppendInterval( 2f );
		sequence.Append( clearEffect.GetPlayTween( BattleEffectManager.EffectType.StageClear1, false ) );
		sequence.Join( clearEffect.transform.DOLocalMoveX( -1500, 1f, false ).SetEase( Ease.InOutCirc ) );
		sequence.AppendInterval( 0.5f );
		return sequence;

	}
}
