/*
 * Animates a level or rank progress bar from a stored start by a signed gain, then writes the
 * result to Player.Instance.Avatar. SetData must run first: the three-argument overload puts the
 * gauge in rank mode, and the four-argument one loads a face sprite and sizes the bar. A caller
 * then runs UpdateCharaLevel or UpdateRank as a coroutine. Each fills or empties the bar once per
 * level crossed, runs a level or rank sequence on SteadMonoBehaviour.Instance, and then tweens to
 * the remainder. Bar width is a table-relative rate times gaugeWidth, and the number labels are
 * driven through the NextPoint and GetPoint properties by DOTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ResultPointGauge
{
    /// <summary>
    /// Set to 0 for a rank gauge; otherwise it picks the face sprite and is passed to
    /// UpdateCharacterLevel at the end.
    /// </summary>
    private int charaID;

    [SerializeField]
    private Image faceImage;

    [SerializeField]
    private Text lvText;

    [SerializeField]
    private Image gaugeImage;

    [SerializeField]
    private GameObject LvUpObj;

    [SerializeField]
    private Text nextExpText;

    [SerializeField]
    private Text getExpText;

    [SerializeField]
    private GameObject LevelUpEffect;

    [SerializeField]
    private CanvasGroup rankUpDownBoard;

    [SerializeField]
    private Text rankUpDownNum;

    [SerializeField]
    private Image rankUpMark;

    [SerializeField]
    private Image rankDownMark;

    [SerializeField]
    private GameObject RankUpEffect;

    /// <summary>
    /// Starting level or rank; oldExp is the progress within it and addExp the signed gain, and
    /// both update coroutines start from these.
    /// </summary>
    private int oldLv;

    private int oldExp;

    private int addExp;

    /// <summary>
    /// Only the three-argument SetData sets this, and nothing here clears it, so a gauge once used
    /// for rank stays in rank mode.
    /// </summary>
    private bool bRank;

    private int nextPoint;

    private const float GaugeMoveSpeed = 1f;

    private int getPoint;

    /// <summary>
    /// Bar width at rate 1, so a rate of 0.5 gives 208.
    /// </summary>
    [SerializeField]
    private float gaugeWidth = 416f;

    [SerializeField]
    private float LvUpMarkWidth = 448f;

    /// <summary>
    /// Sets rank mode before delegating, so the face sprite is skipped and the bar is measured
    /// against RankPointTable.
    /// </summary>
    public void SetData(int oldLv, int oldEXP, int addEXP)
    {
        this.bRank = true;
        this.SetData(0, oldLv, oldEXP, addEXP);
    }

    public void SetData(int charaID, int oldLv, int oldExp, int addExp)
    {
        this.charaID = charaID;
        this.oldLv = oldLv;
        this.oldExp = oldExp;
        this.addExp = addExp;
        if (!this.bRank)
        {
            // The sprite key is the ID zero-padded to three digits, so 7 becomes "007".
            string name = string.Format("{0:D3}", charaID);
            Debugger.Log(new object[]
            {
                name
            });
            this.faceImage.sprite = SpriteManager.Instance.GetSprite(name);
        }
        this.lvText.text = oldLv.ToString();
        // Only the width changes; the bar keeps its layout height.
        Vector2 sizeDelta = this.gaugeImage.rectTransform.sizeDelta;
        if (this.bRank)
        {
            sizeDelta.x = this.gaugeWidth * this.GetRankGaugeRate(oldLv, oldExp);
        }
        else
        {
            sizeDelta.x = this.gaugeWidth * this.GetCharaLVGaugeRate(oldLv, oldExp);
        }
        this.gaugeImage.rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// The setter also refreshes nextExpText, so a tween writing this property updates the label
    /// every frame.
    /// </summary>
    private int NextPoint
    {
        get
        {
            return this.nextPoint;
        }
        set
        {
            this.nextPoint = value;
            if (this.nextExpText != null)
            {
                this.nextExpText.text = this.nextPoint.ToString();
            }
        }
    }

    private int GetPoint
    {
        get
        {
            return this.getPoint;
        }
        set
        {
            this.getPoint = value;
            if (this.getExpText != null)
            {
                this.getExpText.text = "+" + this.getPoint;
            }
        }
    }

    public IEnumerator UpdateCharaLevel()
    {
        this.ResetLvUp();
        this.SetGauge(this.GetCharaLVGaugeRate(this.oldLv, this.oldExp));
        this.SetExpNum(this.oldExp);
        this.GetPoint = 0;
        // Waits one frame so the reset bar is drawn before animation begins.
        yield return 0;
        int newLv = this.oldLv;
        int endExp = this.oldExp + this.addExp;
        int startExp = this.oldExp;
        if (this.addExp >= 0)
        {
            // Each pass uses up one level, because the table entry for newLv is what leaving that
            // level costs. Example: entry 100, oldExp 40, addExp 150 gives endExp 190. The bar
            // fills from 0.4 to 1 in 0.6 s, endExp drops to 90 and the level rises, and the loop
            // stops because 100 > 90. The last table index is never passed.
            while (newLv < Const.CharaLevelExpTable.Length - 1 && Const.CharaLevelExpTable[newLv] <= endExp)
            {
                float startRate = this.GetCharaLVGaugeRate(newLv, startExp);
                float endRate = 1f;
                // Duration in seconds equals the distance the bar moves, so a full bar takes 1 s.
                float time = Mathf.Abs((endRate - startRate) * 1f);
                this.SetExpNum(startExp);
                yield return 0;
                // Counts the remaining-points label down to 0 while GetPoint rises by the same
                // amount.
                this.UpdateExpNum(Const.CharaLevelExpTable[newLv] - startExp, 0, time);
                this.UpdateGauge(startRate, endRate, time);
                yield return new WaitForSeconds(time);
                endExp -= Const.CharaLevelExpTable[newLv];
                newLv++;
                startExp = 0;
                // The level text changes only after the level-up sequence has finished.
                yield return SteadMonoBehaviour.Instance.StartCoroutine(this.UpdateLvUp());
                this.ChangeLv(newLv);
                this.SetExpNum(0);
                this.SetGauge(0f);
                yield return 0;
            }
        }
        else
        {
            // On a negative gain, levels are dropped at once with no per-level animation. Before
            // each step down, the current level's entry is added to endExp, until endExp is
            // non-negative or level 0 is reached. Example: level 3 with entry 100, oldExp 20 and
            // addExp -50 gives -30, which becomes 70 at level 2.
            while (newLv > 0 && newLv < Const.CharaLevelExpTable.Length && endExp < 0)
            {
                endExp += Const.CharaLevelExpTable[newLv];
                newLv--;
            }
        }
        // This last leg runs inside the level reached, from startExp (0 after any level-up) to the
        // leftover endExp.
        float startRate2 = this.GetCharaLVGaugeRate(newLv, startExp);
        float endRate2 = this.GetCharaLVGaugeRate(newLv, endExp);
        float time2 = (endRate2 - startRate2) * 1f;
        this.UpdateExpNum(Const.CharaLevelExpTable[newLv] - startExp, Const.CharaLevelExpTable[newLv] - endExp, time2);
        this.UpdateGauge(startRate2, endRate2, time2);
        yield return new WaitForSeconds(time2);
        Unlight.Models.Avatar avatar = Player.Instance.Avatar;
        // Stores the level reached and the leftover experience; the last argument is passed as 0.
        avatar.UpdateCharacterLevel(this.charaID, newLv, endExp, 0);
        // Sets the gained label to the full addExp after the tweens have had their time.
        this.GetPoint = this.addExp;
        yield break;
    }

    public IEnumerator UpdateRank()
    {
        this.ResetLvUp();
        this.SetGauge(this.GetRankGaugeRate(this.oldLv, this.oldExp));
        this.SetExpNum(this.oldExp);
        yield return 0;
        int newLv = this.oldLv;
        int endExp = this.oldExp + this.addExp;
        int startExp = this.oldExp;
        if (this.addExp >= 0)
        {
            // On a rank-up, each pass fills the bar, subtracts the current rank's threshold, moves
            // to index newLv-1 and shows the old and new numbers. Example: rank 5 with entry 200,
            // oldExp 150 and addExp 100 gives 250. The bar goes from 0.75 to 1 in 0.25 s, 50 is
            // left and the rank becomes 4, and the loop goes on while the entry at 4 is at most
            // 50.
            while (newLv < Const.RankPointTable.Length && Const.RankPointTable[newLv] <= endExp)
            {
                float startRate = this.GetRankGaugeRate(newLv, startExp);
                float endRate = 1f;
                float time = Mathf.Abs((endRate - startRate) * 1f);
                this.UpdateGauge(startRate, endRate, time);
                yield return new WaitForSeconds(time);
                endExp -= Const.RankPointTable[newLv];
                startExp = 0;
                SteadMonoBehaviour instance = SteadMonoBehaviour.Instance;
                int num = newLv;
                newLv = num - 1;
                yield return instance.StartCoroutine(this.UpdateRankUp(num, newLv));
                this.ChangeLv(newLv);
                this.SetGauge(0f);
                yield return 0;
            }
        }
        else
        {
            // On a rank-down, while endExp is negative and a higher index exists, the bar empties
            // and the next index's threshold is added to endExp. startExp becomes that threshold,
            // so the bar restarts full. Example: oldExp 10 with addExp -30 gives -20; with a next
            // entry of 200 that becomes 180.
            while (newLv < Const.RankPointTable.Length - 1 && endExp < 0)
            {
                float startRate = this.GetRankGaugeRate(newLv, startExp);
                float endRate = 0f;
                float time = Mathf.Abs((endRate - startRate) * 1f);
                this.UpdateGauge(startRate, endRate, time);
                yield return new WaitForSeconds(time);
                endExp += Const.RankPointTable[newLv + 1];
                startExp = 0;
                if (newLv + 1 < Const.RankPointTable.Length)
                {
                    newLv++;
                    startExp = Const.RankPointTable[newLv];
                }
                this.ChangeLv(newLv);
                this.SetGauge(1f);
                yield return SteadMonoBehaviour.Instance.StartCoroutine(this.UpdateRankDown(newLv));
                yield return 0;
            }
        }
        Debugger.LogRed(new object[]
        {
            newLv,
            endExp
        });
        // If points are still negative at the last index, the leg starts from the value at index
        // 13 and endExp is floored at 0, so the stored rank points are not negative.
        if (endExp < 0)
        {
            startExp = Const.RankPointTable[13];
            endExp = 0;
        }
        float startRate2 = this.GetRankGaugeRate(newLv, startExp);
        float endRate2 = this.GetRankGaugeRate(newLv, endExp);
        float time2 = Mathf.Abs((endRate2 - startRate2) * 1f);
        this.UpdateGauge(startRate2, endRate2, time2);
        yield return new WaitForSeconds(time2);
        Unlight.Models.Avatar avatar = Player.Instance.Avatar;
        Debugger.LogRed(new object[]
        {
            newLv,
            endExp
        });
        // Stores the rank reached and the leftover points.
        avatar.UpdateAvatarRank(newLv, endExp);
        yield break;
    }

    private void SetGauge(float s)
    {
        Vector2 sizeDelta = this.gaugeImage.rectTransform.sizeDelta;
        sizeDelta.x = s * this.gaugeWidth;
        this.gaugeImage.rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Snaps the bar to s, then tweens it linearly to e over t seconds. The tween is not awaited
    /// here, so callers wait t themselves.
    /// </summary>
    private void UpdateGauge(float s, float e, float t)
    {
        this.SetGauge(s);
        Vector2 endValue = this.gaugeImage.rectTransform.sizeDelta;
        endValue.x = e * this.gaugeWidth;
        this.gaugeImage.rectTransform.DOSizeDelta(endValue, t, false).SetEase(Ease.Linear);
    }

    private void ChangeLv(int i)
    {
        this.lvText.text = i.ToString();
    }

    private void SetExpNum(int s)
    {
        this.NextPoint = s;
    }

    /// <summary>
    /// Sets the remaining label to s and tweens it to e, while GetPoint rises from its current
    /// value by s − e; for example, s 60 and e 0 take the label from 60 to 0 and add 60.
    /// </summary>
    private void UpdateExpNum(int s, int e, float t)
    {
        Debugger.Log(new object[]
        {
            s,
            e,
            t
        });
        this.SetExpNum(s);
        DOTween.To(() => NextPoint, delegate(int x)
        {
            NextPoint = x;
        }, e, t).SetEase(Ease.Linear);
        int gp = GetPoint;
        DOTween.To(() => GetPoint, delegate(int x)
        {
            GetPoint = x;
        }, gp + s - e, t).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Parks the level-up mark LvUpMarkWidth units left of its local origin, where UpdateLvUp
    /// slides it in from.
    /// </summary>
    private void ResetLvUp()
    {
        this.LvUpObj.transform.localPosition = -Vector3.right * this.LvUpMarkWidth;
    }

    /// <summary>
    /// Slides the mark in over 0.1 s and shows the effect 0.3 s later. The mark hides after another
    /// 0.3 s and the effect after 1 s more, about 1.6 s in all, and then the mark is parked again.
    /// </summary>
    private IEnumerator UpdateLvUp()
    {
        this.LvUpObj.SetActive(true);
        this.LvUpObj.transform.DOLocalMoveX(0f, 0.1f, false).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);
        this.LevelUpEffect.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        this.LvUpObj.SetActive(false);
        yield return new WaitForSeconds(1f);
        this.LevelUpEffect.SetActive(false);
        this.ResetLvUp();
        yield break;
    }

    /// <summary>
    /// Slides the mark to 0, then out to the right, and parks it once the exit tween completes.
    /// </summary>
    private IEnumerator UpdateLvDown()
    {
        this.LvUpObj.transform.DOLocalMoveX(0f, 0.1f, false).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);
        this.LvUpObj.transform.DOLocalMoveX(this.LvUpMarkWidth, 0.2f, false).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.ResetLvUp));
        yield break;
    }

    /// <summary>
    /// Shows the old rank number, swaps in the new one after 2.1 s, then waits for a left click or
    /// 30 s before fading out. Time.deltaTime is scaled, so the timeout follows Time.timeScale.
    /// </summary>
    private IEnumerator UpdateRankUp(int oldRank, int newRank)
    {
        this.rankUpDownNum.text = string.Concat(new object[]
        {
            oldRank,
            string.Empty
        });
        this.rankDownMark.gameObject.SetActive(false);
        this.rankUpMark.gameObject.SetActive(true);
        this.RankUpEffect.gameObject.SetActive(true);
        this.rankUpDownBoard.gameObject.SetActive(true);
        this.rankUpDownBoard.DOFade(1f, 0.3f);
        yield return new WaitForSeconds(2.1f);
        this.rankUpDownNum.text = string.Concat(new object[]
        {
            newRank,
            string.Empty
        });
        yield return new WaitForSeconds(0.5f);
        float countTime = 0f;
        float maxTime = 30f;
        while (!Input.GetMouseButtonDown(0) && countTime < maxTime)
        {
            countTime += Time.deltaTime;
            yield return 0;
        }
        this.rankUpDownBoard.DOFade(0f, 0.2f);
        this.RankUpEffect.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        this.rankUpDownBoard.gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Shows the new rank with the down mark and waits for a left click with no timeout, so
    /// UpdateRank pauses until a click arrives.
    /// </summary>
    private IEnumerator UpdateRankDown(int newRank)
    {
        this.rankDownMark.gameObject.SetActive(true);
        this.rankUpMark.gameObject.SetActive(false);
        this.rankUpDownNum.text = string.Concat(new object[]
        {
            newRank,
            string.Empty
        });
        this.rankUpDownBoard.gameObject.SetActive(true);
        this.rankUpDownBoard.DOFade(1f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        while (!Input.GetMouseButtonDown(0))
        {
            yield return 0;
        }
        this.rankUpDownBoard.DOFade(0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        this.rankUpDownBoard.gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Returns the fraction of the rank threshold reached, clamped to 0..1, or 0 when lv is past
    /// the table or the entry is 0; for example, 150 of 200 gives 0.75 and 250 gives 1.
    /// </summary>
    private float GetRankGaugeRate(int lv, int exp)
    {
        float num = 0f;
        if (Const.RankPointTable.Length > lv && Const.RankPointTable[lv] != 0)
        {
            num = 1f * exp / Const.RankPointTable[lv];
            num = Mathf.Clamp01(num);
        }
        return num;
    }

    /// <summary>
    /// Does the same as GetRankGaugeRate, but against CharaLevelExpTable.
    /// </summary>
    private float GetCharaLVGaugeRate(int lv, int exp)
    {
        float num = 0f;
        if (Const.CharaLevelExpTable.Length > lv && Const.CharaLevelExpTable[lv] != 0)
        {
            num = 1f * exp / Const.CharaLevelExpTable[lv];
            num = Mathf.Clamp01(num);
        }
        return num;
    }
}

/// <summary>
/// Holds only data: an entrant index, point and exp values, and two int arrays allocated with three
/// zeroed slots each.
/// </summary>
public class EntrantResult
{
    public int entIdx;

    public int point;

    public int exp;

    public int[] charaIds = new int[3];

    public int[] charaExps = new int[3];
}
