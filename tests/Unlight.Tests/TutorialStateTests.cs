/*
 * Tests the tutorial's phase machine alone, with no server or scene; the attribute below runs
 * tests one at a time, since the harness drives a single static engine host.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Unlight.Tests
{
    public class TutorialStateTests
    {
        [Fact]
        public void NextPhaseRunsTheCommandsOfThePhaseItEntersAndGotoCanSkipThem()
        {
            var state = new TutorialState();
            var ran = new List<string>();
            state.AddCommand(TutorialState.Phase.Ready, () => ran.Add("ready"));
            state.AddCommand(TutorialState.Phase.Ready, () => ran.Add("ready too"));
            state.AddCommand(TutorialState.Phase.WaitTap, () => ran.Add("tap"));

            state.NextPhase();
            Assert.Equal(TutorialState.Phase.Ready, state.phase);
            Assert.Equal(new[] { "ready", "ready too" }, ran);

            // False moves from Ready to ShowInfo1 without running commands, so the next plain
            // NextPhase runs only the one command registered for the phase it enters.
            state.NextPhase(false);
            Assert.Equal(TutorialState.Phase.ShowInfo1, state.phase);
            state.NextPhase();
            Assert.Equal(new[] { "ready", "ready too", "tap" }, ran);

            state.GotoPhase(TutorialState.Phase.Ready, false);
            Assert.Equal(3, ran.Count);
            // GotoPhase with false moved back silently; DoCommand then runs both Ready commands
            // again, 3 + 2 = 5.
            state.DoCommand();
            Assert.Equal(5, ran.Count);
        }
    }
}
