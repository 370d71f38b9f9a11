/*
 * Turns a GameObject into a tap target for the shared gesture system. Enabling it registers it
 * with InputGestureManager and disabling it unregisters it; both steps are skipped when no manager
 * instance exists. Every gesture is accepted, but only the release invokes OnButton, and nothing
 * happens when no callback is set.
 */
using UnityEngine;

public class FeaturedButton : MonoBehaviour, IInputGesture {
    public System.Action OnButton;

    public int Order {
        get {
            return 100;
        }
    }
    public bool IsGestureProcess(GestureInfo info) {
        return true;
    }
    public void OnGestureDown(GestureInfo info) {}
    public void OnGestureDrag(GestureInfo info) {}
    public void OnGestureFlick(GestureInfo info) {}
    public void OnGestureUp(GestureInfo info) {
        if(OnButton != null)
        {
            OnButton();
        }
    }

    private void OnEnable()
    {
        OnGesture();
    }

    private void OnDisable()
    {
        OffGesture();
    }

    public void OnGesture() {
        if (InputGestureManager.Instance != null) {
            InputGestureManager.Instance.RegisterGesture(this);
        }
    }

    public void OffGesture() {
        if (InputGestureManager.Instance != null) {
            InputGestureManager.Instance.UnregisterGesture(this);
        }
    }

    GameObject IInputGesture.gameObject {
        get {
            return gameObject;
        }
    }
}
