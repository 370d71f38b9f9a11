/*
 * Tracks which step of the tutorial is active and runs the actions registered for that step. The
 * order in which the Phase members are declared is the tutorial sequence: NextPhase moves to the
 * next member, and GotoPhase jumps to any member. Commands holds one delegate slot for each phase,
 * indexed by its numeric value, and AddCommand can stack several actions on one slot. Inserting a
 * member shifts every later value, so registrations are made by name.
 */
using System;
using UnityEngine;

public class TutorialState
{
    public Phase phase { get; private set; }
    /// <summary>
    /// Numeric phase value used as the index into Commands.
    /// </summary>
    private int iPhase { get { return (int) phase; } }

    public enum Phase
    {
        /// <summary>
        /// Members take consecutive values from 0, so phase++ steps through them in the order
        /// listed.
        /// </summary>
        Non = 0,
        Ready,
        ShowInfo1,
        WaitTap,
        HideInfo1,

        Turn1Talk1,
        Turn1PopTable,
        Turn1Talk2,
        ShowInfo2,
        Turn1Talk2_,
        HideInfo2,
        ShowInfo3,
        Turn1Talk2__,
        HideInfo3,

        Turn1Dice,
        Turn1Talk3,
        Turn1DrawHand,
        Turn1Talk4,
        Turn1DropCrystal1,
        Turn1DropCrystal2,
        Turn1DropCrystal3,
        Turn1Talk5,
        Turn1DropKnife1,
        Turn1DropKnife2,
        Turn1Talk6,
        Turn1PushEndTurn,
        Turn1Talk7,
        Turn1LongSwordPurchase,
        Turn1Talk8,
        Turn1MonsterBattle,
        Turn1Talk9,
        Turn1Finish,

        Turn2Talk1,
        Turn2Dice,
        Turn2Talk2,
        Turn2Draw,
        Turn2Talk3,
        Turn2DropCrystal1,
        Turn2DropCrystal2,
        Turn2ItemGet,
        Turn2Talk4,
        Turn2DropLongSword,
        Turn2DropKnife1,
        Turn2Talk5,
        Turn2DropKnife2,
        Turn2Talk6,
        Turn2PushEndTurn,
        Turn2MonsterBattle,
        Turn2Talk7,
        ShowInfo4,
        Turn2Talk7_,
        HideInfo4,
        Turn2Finish,

        Turn3Talk1,
        Turn3PoPAI,
        Turn3Talk2,
        ShowInfo5,
        Turn3Talk2_,
        HideInfo5, 
        Turn3Talk3,
        Turn3DropBash,
        Turn3Talk4,
        Turn3DropPoison,
        Turn3Talk5,
        Turn3DropRump1,
        Turn3DropRump2,
        Turn3DropRump3,
        Turn3DropRump4,
        Turn3Talk6,
        Turn3PushEndTurn,
        Turn3Talk7,
        Turn3PurchaseBoth,
        Turn3Talk8,
        Turn3LongSwordPurchase,
        Turn3Talk9,
        Turn3MonsterBattle,
        Turn3Talk10,
        Turn3Finish,

        Turn4Talk1,
        Turn4DropCrystal1,
        Turn4DropCrystal2,
        Turn4DropCrystal3,
        Turn4DropCrystal4,
        Turn4ItemGet,
        Turn4PushEndTurn,
        Turn4Talk2,
        Turn4Finish,

        Turn5Talk1,
        Turn5DropT,
        Turn5Talk2,
        Turn5DropBash,
        Turn5Talk3,
        Turn5DropLongSword,
        Turn5DropKnife1,
        Turn5DropKnife2,
        Turn5Talk4,
        Turn5PushEndTurn,
        Turn5MonsterBattle,
        Turn5Talk5,
        Turn5Finish,
        Turn5Talk6,
        ShowInfo6,
        Turn5Talk6_,
        WaitDeckSelect,
        Turn5Talk6__,
        End,
        HideInfo6,

        /// <summary>
        /// Not a step; its value equals the number of steps, which sizes Commands.
        /// </summary>
        Count,
    }

    /// <summary>
    /// Every slot starts null until something is registered for that phase.
    /// </summary>
    public Action[] Commands = new Action[(int)Phase.Count];

    public TutorialState()
    {
        phase = Phase.Non;
    }


    public void AddCommand( Phase phase, Action func)
    {
        // += builds a multicast delegate, so actions registered for the same phase all run, in the
        // order they were added.
        Commands[(int)phase] += func;
    }

    public void DoCommand()
    {
        // A phase with nothing registered is simply skipped.
        if (Commands != null && Commands[ iPhase ] != null)
        {
            Commands[iPhase]();
        }
    }

    public void NextPhase( bool doCommand = true)
    {
        // For example, ShowInfo1 becomes WaitTap.
        phase++;

        Debug.LogError( "NextPhase :" + phase );

        if (doCommand)
        {
            DoCommand();
        }
    }

    /// <summary>
    /// Can move backward or skip steps; passing doCommand false changes the phase without running
    /// its actions.
    /// </summary>
    public void GotoPhase( Phase gotoPhase, bool doCommand = true)
    {
        phase = gotoPhase;
        Debug.LogError( "GotoPhase :" + phase);

        if (doCommand)
        {
            DoCommand();
        }
    }
}
