/*
 * Battle calls go to the tutorial server while the player is in the tutorial, otherwise to the
 * regular battle server, re-chosen on every read.
 */
using Unlight;
using Unlight.Models;
using UnityEngine;

public class BattleServerSwitcher
{
    public BattleServerSwitcher()
    {
    }

    public static IBattleServer Instance
    {
        get
        {
            if (Player.Instance.IsTutorial)
            {
                return TutorialServer.Instance;
            }
            else
            {
                return BattleServer.Instance;
            }
        }
    }
}
