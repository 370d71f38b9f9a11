/*
 * Drives a loading overlay that fades a CanvasGroup in and out, spins an indicator, and swaps
 * random tips and character images on timers. It also has a download panel with paged info and a
 * count and percent gauge. Show and Hide share doningCoroutine, so a new fade stops the old one.
 * _Show keeps looping to call ChangeTips and ChangeCharaImage until Hide replaces it. Hide fades
 * out and then deactivates the object. The download counters only react after InitDownLoadInfo
 * sets a nonzero maximum. ViewLoading and ViewDownLoading swap which of the two panels is shown.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

/// <summary>
/// Loadingデータの管理
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// キャラ画像
    /// </summary>
    [SerializeField]
    UnityEngine.Sprite[] CharaImageList;

    /// <summary>
    /// Tipsのタイトル
    /// </summary>
    [SerializeField]
    private string[] TipsTitleList;

    /// <summary>
    /// Tips本文
    /// </summary>
    [SerializeField]
    private string[] TipsList;

    /// <summary>
    /// TipsのUI更新時間
    /// </summary>
    [SerializeField]
    private float tipsChangeTime = 10f;
    /// <summary>
    /// Seconds since the last tip change; _Show adds Time.deltaTime each frame and ChangeTips
    /// resets it to 0.
    /// </summary>
    private float tipsChangeTimer = 0f;

    /// <summary>
    /// キャラ画像のUI更新時間
    /// </summary>
    [SerializeField]
    private float charaImageChangeTime = 10f;
    /// <summary>
    /// Seconds since the last character image change; ChangeCharaImage resets it to 0.
    /// </summary>
    private float charaChangeTimer = 0f;

    /// <summary>
    /// ロードの外枠
    /// </summary>
    [SerializeField]
    private CanvasGroup loadingCanvasGroup;

    /// <summary>
    /// Tipsのタイトル
    /// </summary>
    [SerializeField]
    private Text TipsTitle;

    /// <summary>
    /// Tips本文
    /// </summary>
    [SerializeField]
    private Text Tips;

    /// <summary>
    /// キャラ画像
    /// </summary>
    [SerializeField]
    private Image CharaImage;

    /// <summary>
    /// ダウンロード中のインジケータ
    /// </summary>
    [SerializeField]
    private GameObject downLoadIndicator;

    /// <summary>
    /// ロードのインジケータ
    /// </summary>
    [SerializeField]
    private Transform loadingIndicator;

    /// <summary>
    /// The running _Show or _Hide coroutine, stopped before another starts so two fades never run
    /// at once; _Hide clears it when it ends.
    /// </summary>
    private Coroutine doningCoroutine;

    [SerializeField]
    private GameObject LoadBag;

    [SerializeField]
    private GameObject DownLoadingBag;

    /// <summary>
    /// Seconds for loadingIndicator to make one full turn.
    /// </summary>
    [SerializeField]
    private float loadingRot1RoundTime = 10f;

    /// <summary>
    /// DownLoadingOnCircles and DownLoadingTexts are indexed by SetViewPage with the same index as
    /// DownLoadingImages, so each needs at least as many entries.
    /// </summary>
    [SerializeField]
    private GameObject[] DownLoadingOnCircles;

    [SerializeField]
    private GameObject[] DownLoadingImages;

    [SerializeField]
    private GameObject[] DownLoadingTexts;

    [SerializeField]
    private  Text DownLoadingRateText;

    [SerializeField]
    private  Text DownLoadingCountText;

    [SerializeField]
    private  Image DownLoadingGauge;

    /// <summary>
    /// While this is 0, SetCount returns at once, so InitDownLoadInfo must run first.
    /// </summary>
    private int DownLoadCountMax;
    private int DownLoadCount;
    private int DownLoadingInfoPage;



    #region Animation

    /// <summary>
    /// FadeTime
    /// </summary>
    private float fadeTime = 1f;

    /// <summary>
    /// Show
    /// </summary>
    /// <param name="time">Fade Time</param>
    public void Show(float time)
    {
        if (doningCoroutine != null)
        {
            StopCoroutine(doningCoroutine);
        }

        fadeTime = time;
        // The object is activated before StartCoroutine, because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);
        doningCoroutine = StartCoroutine(_Show());
    }

    /// <summary>
    /// Hide
    /// </summary>
    /// <param name="time">Fade Time</param>
    public void Hide(float time)
    {
        if (doningCoroutine != null)
        {
            StopCoroutine(doningCoroutine);
        }

        fadeTime = time;
        doningCoroutine = StartCoroutine(_Hide());
    }

    /// <summary>
    /// Show
    /// </summary>
    /// <returns></returns>
    private IEnumerator _Show()
    {
        // Sets every alpha to 0 first, so ChangeTips and ChangeCharaImage take their instant
        // branch for the first content.
        InitRandomData();

        loadingCanvasGroup.interactable = true;
        loadingCanvasGroup.blocksRaycasts = true;
        loadingCanvasGroup.DOFade(1f, fadeTime);

        // The rotation resets so each Show starts from 0. The tween turns -360 degrees about z at
        // a linear rate and loops without end (-1) until _Hide calls DOKill.
        loadingIndicator.eulerAngles = Vector3.zero;
        loadingIndicator.DORotate(Vector3.forward * -360f, loadingRot1RoundTime, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

        yield return null;
        while (true)
        {
            tipsChangeTimer += Time.deltaTime;

            // With the default 10s, the first frame that pushes the timer past 10 changes the tip
            // and restarts the count.
            if (tipsChangeTimer > tipsChangeTime)
            {
                ChangeTips();
            }

            charaChangeTimer += Time.deltaTime;

            if (charaChangeTimer > charaImageChangeTime)
            {
                ChangeCharaImage();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Hide
    /// </summary>
    /// <returns></returns>
    private IEnumerator _Hide()
    {
        loadingCanvasGroup.DOFade(0f, fadeTime);
        // Waits the same time as the fade, so input stays blocked until the overlay is fully
        // transparent.
        yield return new WaitForSeconds(fadeTime);

        loadingCanvasGroup.interactable = false;
        loadingCanvasGroup.blocksRaycasts = false;

        // Stops the endless rotation tween on the indicator.
        loadingIndicator.DOKill();

        yield return null;
        // The reference is cleared before deactivation, so a later Show or Hide sees no running
        // coroutine.
        doningCoroutine = null;
        gameObject.SetActive(false);
    }

    #endregion

    #region 

    /// <summary>
    /// ランダムデータの初期設定
    /// </summary>
    private void InitRandomData()
    {
        //各々透明化
        Color frontColor = Tips.color;
        frontColor.a = 0f;
        Tips.color = frontColor;
        frontColor = TipsTitle.color;
        frontColor.a = 0f;
        TipsTitle.color = frontColor;
        frontColor = CharaImage.color;
        frontColor.a = 0f;
        CharaImage.color = frontColor;

        //データ設定
        ChangeTips();
        ChangeCharaImage();

        downLoadIndicator.SetActive(false);
    }

    /// <summary>
    /// Tipsの変更
    /// </summary>
    private void ChangeTips()
    {
        // The timer is reset even when the list is empty, so the timer check in _Show does not
        // fire every frame.
        tipsChangeTimer = 0f;
        if (TipsList == null || TipsList.Length == 0)
        {
            return;
        }
        // Random.Range with ints excludes the maximum, giving 0 to Length-1; the same tip can be
        // picked again. TipsTitleList is read with this same index.
        int index = Random.Range(0, TipsList.Length);
        Sequence sequence = DOTween.Sequence();

        //最初に画面が映る時とそれ以外で挙動を変える。
        if (Tips.color.a != 0f)
        {
            // Tips already visible: both texts fade out over 1s, the text is swapped, then both
            // fade back in over 1s with InQuad, about 2s in total.
            sequence.Append(Tips.DOFade(0f, 1f));
            sequence.Join(TipsTitle.DOFade(0f, 1f));
            sequence.AppendCallback(() =>{Tips.text = TipsList[index];});
            sequence.AppendCallback(() =>{TipsTitle.text = TipsTitleList[index];});
            sequence.Append(Tips.DOFade(1f, 1f).SetEase(Ease.InQuad));
            sequence.Join(TipsTitle.DOFade(1f, 1f).SetEase(Ease.InQuad));
        }
        else
        {
            // On first display the text is set at once and made visible almost instantly (0.01s
            // fade).
            Tips.text = TipsList[index];
            TipsTitle.text = TipsTitleList[index];
            TipsTitle.DOFade(1f, 0.01f);
            Tips.DOFade(1f, 0.01f);
        }
    }

    /// <summary>
    /// キャラ画像の変更
    /// </summary>
    private void ChangeCharaImage()
    {
        charaChangeTimer = 0f;
        if (CharaImageList == null || CharaImageList.Length == 0)
        {
            return;
        }
        int index = Random.Range(0, CharaImageList.Length);
        Sequence sequence = DOTween.Sequence();

        //最初に画面が映る時とそれ以外で挙動を変える。
        if (CharaImage.color.a != 0f)
        {
            // Same pattern as ChangeTips: fade out for 1s, swap the sprite in a callback, then
            // fade in for 1s.
            sequence.Append(CharaImage.DOFade(0f, 1f));
            sequence.AppendCallback(() =>{CharaImage.sprite = CharaImageList[index];});
            sequence.Append(CharaImage.DOFade(1f, 1f).SetEase(Ease.InQuad));
        }
        else
        {
            CharaImage.sprite = CharaImageList[index];
            CharaImage.DOFade(1f, 0.01f);

        }
    }
    #endregion

    public void OnDownLoadingRightButton()
    {
        SetViewPage(DownLoadingInfoPage + 1);
    }

    public void OnDownLoadingLeftButton()
    {
        SetViewPage(DownLoadingInfoPage - 1);
    }

    private void SetViewPage(int page)
    {
        // Mathf.Repeat wraps the page both ways; with 3 pages, -1 becomes 2 and 3 becomes 0.
        DownLoadingInfoPage = (int)Mathf.Repeat(page, DownLoadingImages.Length);

        for(int i = 0; i < DownLoadingImages.Length; ++i)
        {
            // Only the current page's image, dot and text stay active.
            DownLoadingImages[i].SetActive(i == DownLoadingInfoPage);
            DownLoadingOnCircles[i].SetActive(i == DownLoadingInfoPage);
            DownLoadingTexts[i].SetActive(i == DownLoadingInfoPage);
        }
    }




    public void InitDownLoadInfo(int countMax)
    {
        DownLoadCountMax = countMax;
        SetCount(0);
    }

    public void IncCount()
    {
        SetCount(DownLoadCount + 1);
    }
    void Update()
    {
        // GetKey is true on every frame the key is held, so the count rises once per frame.
        if (Input.GetKey(KeyCode.Space))
        {
            IncCount();
        }
        if (Input.GetKey(KeyCode.A))
        {
            SetViewPage(0);
            // Key A jumps to page 0, starts a count of 185 and shows the download panel.
            InitDownLoadInfo(185);
            ViewDownLoading();
        }
    }

    public void SetCount(int count)
    {
        // Guards the division below against a zero maximum.
        if (DownLoadCountMax == 0)
            return;
        DownLoadCount = Mathf.Clamp(count,0,DownLoadCountMax);
        DownLoadingCountText.text = DownLoadCount + "/ " + DownLoadCountMax;

        //ゲージの見た目
        float rate = 1f * DownLoadCount / DownLoadCountMax;
        // Truncates to a percent. For example, 1/185 ≈ 0.0054 gives 0, which is raised to 1. A
        // value of 100 before the count is complete is held at 99. 100% only shows at
        // DownLoadCount == DownLoadCountMax.
        int rateInt = (int)(rate * 100);

        if(DownLoadCount != 0 && rateInt == 0)
        {
            rateInt = 1;
        }
        if(DownLoadCount < DownLoadCountMax && rateInt >= 100)
        {
            rateInt = 99;
        }

        DownLoadingRateText.text = rateInt + "%";
        // Scale becomes (rate, 1, 0), so the gauge widens from 0 to full along x only.
        DownLoadingGauge.transform.localScale = Vector3.up + Vector3.right * rate;
    }

    public void ViewLoading()
    {
        LoadBag.SetActive(true);
        DownLoadingBag.SetActive(false);
    }

    public void ViewDownLoading()
    {
        LoadBag.SetActive(false);
        DownLoadingBag.SetActive(true);
    }

}
