/*
 * Turns four inspector-set booleans into a CardParamShow.Kind bit mask that CardParamShow uses to
 * pick which card parameter objects to show.
 */
using System;
using UnityEngine;

[Serializable]
public class CardParamFlag
{
    [SerializeField]
    private bool ShowPrice;

    [SerializeField]
    private bool ShowSP;

    [SerializeField]
    private bool ShowGP;

    [SerializeField]
    private bool ShowBP;

    /// <summary>
    /// Starts at Non and ORs in the bit of each enabled flag, so all four false yields Non and
    /// hides everything.
    /// </summary>
    public CardParamShow.Kind GetShowKind()
    {
        CardParamShow.Kind kind = CardParamShow.Kind.Non;
        if (this.ShowPrice)
        {
            kind |= CardParamShow.Kind.Price;
        }
        if (this.ShowSP)
        {
            kind |= CardParamShow.Kind.SP;
        }
        if (this.ShowGP)
        {
            kind |= CardParamShow.Kind.GP;
        }
        if (this.ShowBP)
        {
            kind |= CardParamShow.Kind.BP;
        }
        return kind;
    }
}
