/*
 * Shows or hides a card's price, GP, BP and SP objects from a Kind bit mask. Each context entry
 * point reads the mask from its own CardParamFlag and passes it to Set. Set activates every
 * assigned object whose bit is present and deactivates the rest. SetCHand can also strip GP and BP
 * from the hand mask.
 */
using UnityEngine;

public class CardParamShow : MonoBehaviour
{
    /// <summary>
    /// Values are distinct powers of two so they combine with | and are tested with &amp;; Non has
    /// no bits.
    /// </summary>
    public enum Kind
    {
        Non = 0x0,
        Price = 0x1,
        GP = 0x2,
        BP = 0x4,
        SP = 0x8
    }

    [SerializeField]
    private GameObject PriceObj;

    [SerializeField]
    private GameObject GPObj;

    [SerializeField]
    private GameObject BPObj;

    [SerializeField]
    private GameObject SPObj;

    [SerializeField]
    private CardParamFlag ShowArtifact;

    [SerializeField]
    private CardParamFlag ShowMonster;

    [SerializeField]
    private CardParamFlag ShowSupply;

    [SerializeField]
    private CardParamFlag ShowHand;

    [SerializeField]
    private CardParamFlag ShowGetCard;

    [SerializeField]
    private CardParamFlag ShowSelect;

    [SerializeField]
    private CardParamFlag ShowCheck;

    /// <summary>
    /// Null objects are skipped, so a prefab may leave any of the four unassigned; the default Non
    /// hides every assigned object.
    /// </summary>
    public void Set(CardParamShow.Kind k = CardParamShow.Kind.Non)
    {
        if (this.PriceObj != null)
        {
            this.PriceObj.SetActive(this.IsPrice(k));
        }
        if (this.GPObj != null)
        {
            this.GPObj.SetActive(this.IsGP(k));
        }
        if (this.BPObj != null)
        {
            this.BPObj.SetActive(this.IsBP(k));
        }
        if (this.SPObj != null)
        {
            this.SPObj.SetActive(this.IsSP(k));
        }
    }

    private bool IsSP(CardParamShow.Kind k)
    {
        return 0 != (k & CardParamShow.Kind.SP);
    }

    private bool IsGP(CardParamShow.Kind k)
    {
        return 0 != (k & CardParamShow.Kind.GP);
    }

    private bool IsBP(CardParamShow.Kind k)
    {
        return 0 != (k & CardParamShow.Kind.BP);
    }

    private bool IsPrice(CardParamShow.Kind k)
    {
        return 0 != (k & CardParamShow.Kind.Price);
    }

    public void SetArtifact()
    {
        this.Set(this.ShowArtifact.GetShowKind());
    }

    public void SetMonster()
    {
        this.Set(this.ShowMonster.GetShowKind());
    }

    public void SetSupply()
    {
        this.Set(this.ShowSupply.GetShowKind());
    }

    public void SetCHand(bool GP, bool BP)
    {
        CardParamShow.Kind showKind = this.ShowHand.GetShowKind();
        if (!GP)
        {
            // x ^= (x & GP) clears GP only when it is set: for Price|GP (0x3), x & GP is 0x2 and
            // 0x3 ^ 0x2 leaves 0x1, while a mask without GP stays unchanged.
            showKind ^= (showKind & CardParamShow.Kind.GP);
        }
        if (!BP)
        {
            showKind ^= (showKind & CardParamShow.Kind.BP);
        }
        this.Set(showKind);
    }

    public void SetGetCard()
    {
        this.Set(this.ShowGetCard.GetShowKind());
    }

    public void SetSelect()
    {
        this.Set(this.ShowSelect.GetShowKind());
    }

    public void SetCheck()
    {
        this.Set(this.ShowCheck.GetShowKind());
    }

    public void SetNon()
    {
        this.Set(CardParamShow.Kind.Non);
    }
}
