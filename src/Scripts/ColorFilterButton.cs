/*
 * A color filter toggle that reports its color and state to DeckEditController on click, and can
 * be switched on or off from code through ColorFilterPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorFilterButton : MonoBehaviour 
{
    public int ElementColor;
    public Toggle ToggleButton;

    public void OnclickHandler()
    {
        if(ToggleButton.isOn)
        {
            Sound.PlaySe(Sound.SE.Beep2);            
        }
        DeckEditController.Instance.ColorFilterChanged(ElementColor, ToggleButton.isOn);
    }

    void Start() {
        // Replaces any Toggle assigned in the inspector with the one on this GameObject.
        ToggleButton = GetComponent<Toggle>();
    }

    public bool IsOn()
    {
        return ToggleButton.isOn;
    }

    public void On()
    {
        ToggleButton.isOn = true;
        ColorFilterPanel.Instance.CriateCriteria(ElementColor, true);
    }

    public void Off()
    {        
        ToggleButton.isOn = false;
        ColorFilterPanel.Instance.CriateCriteria(ElementColor, false);
    }
}
