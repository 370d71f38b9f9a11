/*
 * Keeps five chaosium counts, shows each on screen, animates changes and checks whether the counts
 * meet a requirement. Each property setter writes its main label. It writes the info label too,
 * but only while the card info view is active in the hierarchy, so the tweens in SetValues update
 * the labels just by assigning the property. SetValues and Refresh both end by queueing a card
 * count and composition refresh on DeckEditController when card info is showing. SetValues passes
 * its sequence to DeckEditController.JoinTween instead of playing it here.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ChaosiumViewer : MonoBehaviour
{
    /// <summary>
    /// Backing fields for the five counts; only the properties update text, so a direct field write
    /// leaves the labels stale until Refresh reassigns them.
    /// </summary>
    private int chaosiumWhite;
    private int chaosiumGreen;
    private int chaosiumBlue;
    private int chaosiumRed;
    private int chaosiumYellow;

    /// <summary>
    /// Whether this object's GameObject is active in the hierarchy decides if info labels are
    /// written and if the card refresh is queued.
    /// </summary>
    [SerializeField]
    private CardInfo cardInfo;
    [SerializeField]
    private TextMeshProUGUI chaosiumWhiteText;
    [SerializeField]
    private TextMeshProUGUI chaosiumGreenText;
    [SerializeField]
    private TextMeshProUGUI chaosiumBlueText;
    [SerializeField]
    private TextMeshProUGUI chaosiumRedText;
    [SerializeField]
    private TextMeshProUGUI chaosiumYellowText;
    [SerializeField]
    private TextMeshProUGUI chaosiumWhiteInfoText;
    [SerializeField]
    private TextMeshProUGUI chaosiumGreenInfoText;
    [SerializeField]
    private TextMeshProUGUI chaosiumBlueInfoText;
    [SerializeField]
    private TextMeshProUGUI chaosiumRedInfoText;
    [SerializeField]
    private TextMeshProUGUI chaosiumYellowInfoText;
    /// <summary>
    /// Each effect is switched on at the start of SetValues when its color changes, and switched
    /// off by a callback placed after that color's tween.
    /// </summary>
    [SerializeField]
    private ParticleSystem chaosiumWhiteInfoEffect;
    [SerializeField]
    private ParticleSystem chaosiumGreenInfoEffect;
    [SerializeField]
    private ParticleSystem chaosiumBlueInfoEffect;
    [SerializeField]
    private ParticleSystem chaosiumRedInfoEffect;
    [SerializeField]
    private ParticleSystem chaosiumYellowInfoEffect;

    /// <summary>
    /// The setter always writes the main label, but skips the info label while card info is
    /// inactive, so the info label can lag until Refresh runs with card info active; the other four
    /// properties follow the same pattern.
    /// </summary>
    public int ChaosiumWhite
    {
        get
        {
            return this.chaosiumWhite;
        }
        set
        {
            this.chaosiumWhite = value;
            this.chaosiumWhiteText.text = this.chaosiumWhite.ToString();
            if(this.cardInfo.gameObject.activeInHierarchy)
            {
                this.chaosiumWhiteInfoText.text = this.chaosiumWhite.ToString();
            }
        }
    }
    public int ChaosiumGreen
    {
        get
        {
            return this.chaosiumGreen;
        }
        set
        {
            this.chaosiumGreen = value;
            this.chaosiumGreenText.text = this.chaosiumGreen.ToString();
            if(this.cardInfo.gameObject.activeInHierarchy)
            {
                this.chaosiumGreenInfoText.text = this.chaosiumGreen.ToString();
            }
        }
    }
    public int ChaosiumBlue
    {
        get
        {
            return this.chaosiumBlue;
        }
        set
        {
            this.chaosiumBlue = value;
            this.chaosiumBlueText.text = this.chaosiumBlue.ToString();
            if(this.cardInfo.gameObject.activeInHierarchy)
            {
                this.chaosiumBlueInfoText.text = this.chaosiumBlue.ToString();
            }
        }
    }
    public int ChaosiumRed
    {
        get
        {
            return this.chaosiumRed;
        }
        set
        {
            this.chaosiumRed = value;
            this.chaosiumRedText.text = this.chaosiumRed.ToString();
            if(this.cardInfo.gameObject.activeInHierarchy)
            {
                this.chaosiumRedInfoText.text = this.chaosiumRed.ToString();
            }
        }
    }
    public int ChaosiumYellow
    {
        get
        {
            return this.chaosiumYellow;
        }
        set
        {
            this.chaosiumYellow = value;
            this.chaosiumYellowText.text = this.chaosiumYellow.ToString();
            if(this.cardInfo.gameObject.activeInHierarchy)
            {
                this.chaosiumYellowInfoText.text = this.chaosiumYellow.ToString();
            }
        }
    }

    /// <summary>
    /// Builds one sequence. For each color whose current count differs from the target, a prepended
    /// callback shows its effect, a 0.6 second integer tween steps the count through the property,
    /// and an appended callback hides the effect. Colors already at their target add nothing, so an
    /// unchanged call yields a sequence with at most the refresh callback.
    /// </summary>
    public void SetValues(int white, int green, int blue, int red, int yellow)
    {
        var sequence = DOTween.Sequence();

        if(this.ChaosiumWhite != white)
        {
            sequence.PrependCallback(() => {
                this.chaosiumWhiteInfoEffect.gameObject.SetActive(true);
            });
            // An int tween from 3 to 8 passes whole numbers such as 4, 5 and 6 to the setter, so
            // each step rewrites the labels.
            sequence.Join(DOTween.To(() => this.ChaosiumWhite, x => this.ChaosiumWhite = x, white, 0.6f));
            sequence.AppendCallback(() => {
                this.chaosiumWhiteInfoEffect.gameObject.SetActive(false);
            });
        }
        if(this.ChaosiumGreen != green)
        {
            sequence.PrependCallback(() => {
                this.chaosiumGreenInfoEffect.gameObject.SetActive(true);
            });
            sequence.Join(DOTween.To(() => this.ChaosiumGreen, x => this.ChaosiumGreen = x, green, 0.6f));
            sequence.AppendCallback(() => {
                this.chaosiumGreenInfoEffect.gameObject.SetActive(false);
            });
        }
        if(this.ChaosiumBlue != blue)
        {
            sequence.PrependCallback(() => {
                this.chaosiumBlueInfoEffect.gameObject.SetActive(true);
            });
            sequence.Join(DOTween.To(() => this.ChaosiumBlue, x => this.ChaosiumBlue = x, blue, 0.6f));
            sequence.AppendCallback(() => {
                this.chaosiumBlueInfoEffect.gameObject.SetActive(false);
            });
        }
        if(this.ChaosiumRed != red)
        {
            sequence.PrependCallback(() => {
                this.chaosiumRedInfoEffect.gameObject.SetActive(true);
            });
            sequence.Join(DOTween.To(() => this.ChaosiumRed, x => this.ChaosiumRed = x, red, 0.6f));
            sequence.AppendCallback(() => {
                this.chaosiumRedInfoEffect.gameObject.SetActive(false);
            });
        }
        if(this.ChaosiumYellow != yellow)
        {
            sequence.PrependCallback(() => {
                this.chaosiumYellowInfoEffect.gameObject.SetActive(true);
            });
            sequence.Join(DOTween.To(() => this.ChaosiumYellow, x => this.ChaosiumYellow = x, yellow, 0.6f));
            sequence.AppendCallback(() => {
                this.chaosiumYellowInfoEffect.gameObject.SetActive(false);
            });
        }

        // The active check is made when SetValues is called, not when the callback fires; the
        // callback only passes the refresh to DeckEditController.AddFunc.
        if(this.cardInfo.gameObject.activeInHierarchy)
        {
            sequence.AppendCallback(() => {
                DeckEditController.Instance.AddFunc(() => {
                    this.cardInfo.UpdateCardCount();
                    this.cardInfo.RefreshCompoUI();
                });
            });
        }

        DeckEditController.Instance.JoinTween(sequence);
    }

    /// <summary>
    /// Reassigns each count to itself so the setters rewrite both labels, which brings the info
    /// labels up to date once card info is active; then queues the same card refresh as SetValues.
    /// </summary>
    public void Refresh()
    {
        ChaosiumWhite = this.chaosiumWhite;
        ChaosiumGreen = this.chaosiumGreen;
        ChaosiumBlue = this.chaosiumBlue;
        ChaosiumRed = this.chaosiumRed;
        ChaosiumYellow = this.chaosiumYellow;

        if(this.cardInfo.gameObject.activeInHierarchy)
        {
            DeckEditController.Instance.AddFunc(() => {
                this.cardInfo.UpdateCardCount();
                this.cardInfo.RefreshCompoUI();
            });
        }
    }

    /// <summary>
    /// Color 0 requires all five counts to reach requiredNum, colors 1 to 5 check white, green,
    /// blue, red and yellow alone, and any other color returns true. With white 2 and the rest 5,
    /// requiredNum 3 fails for 0 and 1 but passes for 2.
    /// </summary>
    public bool CompositionValidate(int color, int requiredNum)
    {
        switch(color)
        {
            case 0:
                if(this.chaosiumWhite < requiredNum || this.chaosiumGreen < requiredNum || this.chaosiumBlue < requiredNum || this.chaosiumRed < requiredNum || this.chaosiumYellow < requiredNum)
                {
                    return false;
                }
                break;
            case 1:
                if(this.chaosiumWhite < requiredNum)
                {
                    return false;
                }
                break;
            case 2:
                if(this.chaosiumGreen < requiredNum)
                {
                    return false;
                }
                break;
            case 3:
                if(this.chaosiumBlue < requiredNum)
                {
                    return false;
                }
                break;
            case 4:
                if(this.chaosiumRed < requiredNum)
                {
                    return false;
                }
                break;
            case 5:
                if(this.chaosiumYellow < requiredNum)
                {
                    return false;
                }
                break;
        }

        return true;
    }
}
