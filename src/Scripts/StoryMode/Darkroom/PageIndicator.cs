/*
 * Shows or hides one page marker's On image; the Off image is never changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageIndicator : MonoBehaviour {

    public Image OnImage;
    public Image OffImage;

    public void On() {
        OnImage.gameObject.SetActive (true);
    }

    public void Off() {
        OnImage.gameObject.SetActive (false);
    }
}
