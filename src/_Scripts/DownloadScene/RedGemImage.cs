/*
 * Shows the avatar's red gem count in the attached Text and keeps it current through the avatar's
 * UpdateRedGemEvent. Start polls once per frame until the player reaches AvatarReady, while
 * OnEnable subscribes at once only if that state is already reached. OnDisable and OnDestroy both
 * unsubscribe.
 */
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;
using System;
using System.Collections;

public class RedGemImage : MonoBehaviour
{
    private IEnumerator Start()
    {
        while (Player.Instance.GetState() != PlayerState.AvatarReady)
        {
            // Yielding 0 waits one frame before the state is checked again.
            yield return 0;
        }

        Unlight.Models.Player.Instance.Avatar.UpdateRedGemEvent += UpdateRedGemEventHandler;
        SetGems(Player.Instance.Avatar.RGems);
        Debugger.LogBlue();
    }

    public void OnEnable()
    {
        if (Player.Instance.GetState() != PlayerState.AvatarReady)
        {
            return;
        }
        Unlight.Models.Player.Instance.Avatar.UpdateRedGemEvent += UpdateRedGemEventHandler;
        SetGems(Player.Instance.Avatar.RGems);
    }

    public void OnDisable()
    {
        Unlight.Models.Player.Instance.Avatar.UpdateRedGemEvent -= UpdateRedGemEventHandler;
    }

    private void OnDestroy()
    {
        Unlight.Models.Player.Instance.Avatar.UpdateRedGemEvent -= UpdateRedGemEventHandler;
    }

    public void UpdateRedGemEventHandler(object sender, EventArgs args)
    {
        Debugger.LogBlue();
        SetGems(Unlight.Models.Player.Instance.Avatar.RGems);
    }

    public void SetGems(int gems)
    {
        Debugger.LogBlue();
        // A Text component must sit on the same GameObject; it is fetched again on every call.
        GetComponent<Text>().text = gems.ToString();
    }
}
