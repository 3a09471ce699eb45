/*
 * Runs For Time, AMRAP and the interval workouts through the host with real-second waits. It
 * checks the spoken cues, screen times, popups and the completion alert with its share text. Times
 * are matched as digit ranges because each wait is measured in real seconds and can drift by about
 * a second.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Chronometer.Tests
{
    public class ForTimeTests
    {
        [Fact]
        public void ForTimeCountsDownThenUpPausesResumesAndStops()
        {
            // The countdown is enabled, and its 4 seconds come from Settings.
            var output = HostProcess.Run(HostProcess.DataHome(settings: HostProcess.Settings(countdown: true)), @"wait 4
tab For Time
tap
Start
wait 7
tap
Pause
tap
Resume
tab Clock
tab For Time
tap
Stop");

            Assert.Contains("say: 3\nsay: 2\nsay: 1\nsay: Go\n", output);
            // The 7-second wait minus the 4-second countdown leaves about 3 seconds counting up,
            // and 2 to 4 allows for drift.
            Assert.Matches(@"screen For Time: UP 00 : 0[2-4] ", output);
            Assert.Contains("popup: For Time [Pause] [Stop] [Rounds counter] [Dismiss]", output);
            // Paused by Pause, then by leaving the tab.
            Assert.Equal(2, Regex.Matches(output, @"popup: For Time \[Resume\] \[Stop\]").Count);
            // Stopping by hand still brings up the completion alert with the total time.
            Assert.Matches(@"alert: Let the people know you are rocking it! \| I just completed this workout with Echo Timer! For time. Total time: 00:0\d \[Share Workout\] \[Dismiss\]", output);
        }

        [Fact]
        public void TimeCapIsSetModifiedRemovedAndStopsTheWorkoutWhenReached()
        {
            // The cap is set to 1 second, changed to 2, removed, and set to 2 again before
            // starting. Waiting 4 seconds then passes the cap.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab For Time
tap
Time cap
+1 sec
Set
Time cap
Modify CAP: 00:01
+1 sec
+1 sec
Set
Time cap
Remove time cap
tap
Time cap
+1 sec
+1 sec
Set
Start
wait 4
Share Workout");

            // With a cap set, the screen shows the cap next to the count-up time.
            Assert.Contains("screen For Time: UP 00 : 01 00 : 01 ", output);
            Assert.Contains("screen For Time: UP 00 : 02 00 : 02 ", output);
            // Reopening Time cap while a cap exists offers Modify with the current cap instead of
            // the time editor.
            Assert.Contains("popup: Time cap [Modify CAP: 00:02] [Remove time cap] [Dismiss]", output);
            Assert.Matches(@"screen For Time: UP 00 : 00 \d\d : \d\d tap:", output);
            Assert.Contains("say: Finish!\n", output);
            // Reaching the 2-second cap ends the workout with a total time of exactly 00:02, and
            // the cap is named in the text.
            Assert.Contains("| I just completed this workout with Echo Timer! For time (Cap 00:02). Total time: 00:02 [Share Workout]", output);
            // The share line puts the subject first, then after "|" a body whose second line
            // carries the details.
            Assert.Contains("share: I just completed this workout with Echo Timer! | I just completed this workout with Echo Timer!\nFor time (Cap 00:02). Total time: 00:02\n", output);
        }
    }

    public class AmrapTests
    {
        [Fact]
        public void AmrapIsSetStartedWithCuesThenStartedLastPausedResumedAndStopped()
        {
            // A 2-second AMRAP runs to its end, and then "Start last" reruns it, which is paused,
            // resumed and stopped after about a second.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab AMRAP
tap
+1 sec
+1 sec
Set
Start
wait 4
Dismiss
tap
Start last (00:00:02)
Start
wait 1
tap
Pause
tap
Resume
tap
Stop");

            Assert.Contains("popup: Timer (00:02) [Start] [Dismiss]", output);
            // The last seconds are counted aloud before Finish.
            Assert.Contains("say: 2\nsay: 1\nsay: Finish!\n", output);
            // Two copies: one when the first run ends and one when the rerun is stopped, and both
            // give the 2-second duration that was set.
            Assert.Equal(2, Regex.Matches(output, "I just completed this workout with Echo Timer! All the work you can do in 00'02\"").Count);
            // After a run the editor goes back to 00:00 but offers the previous duration as "Start
            // last".
            Assert.Contains("popup: Timer (00:00) [Start last (00:00:02)] [Set] [+10 min] [+1 min] [+10 sec] [+1 sec] [Rounds counter] [Dismiss]", output);
            Assert.Contains("popup: AMRAP [Resume] [Stop] [Rounds counter] [Dismiss]", output);
        }
    }

    public class IntervalsTests
    {
        [Fact]
        public void CustomIntervalsRunWorkAndRestPhasesWithTheirCues()
        {
            // The script sets 2 seconds of work, 1 second of rest and 2 rounds, then waits 8
            // seconds, which is more than 2×(2+1)=6 seconds.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab Intervals
tap
Custom intervals
+1 sec
+1 sec
Set
+1 sec
Set
+1 round
+1 round
Set
Start
wait 8");

            // The summary is shown as work-rest followed by the number of rounds.
            Assert.Contains("popup: Custom intervals (00:02-00:01 2) [Start] [Dismiss]", output);
            // The digit cues between the phrases are second counts, and any number of them may
            // appear.
            Assert.Matches(@"say: Go!\nsay: 2 rounds left\n(say: \d\n)*say: Rest!\nsay: This is the last round\n(say: \d\n)*say: Finish!\n", output);
            Assert.Contains("| I just completed this workout with Echo Timer! Intervals workout: Custom intervals (00:02-00:01 2) [Share Workout]", output);
        }

        [Fact]
        public void IntervalsWithoutRestRunTheRoundsBackToBack()
        {
            // Rest is left at zero and accepted, so the rounds run with no rest phase.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab Intervals
tap
Custom intervals
+1 sec
Set
Set
+1 round
+1 round
Set
Start
wait 5");

            Assert.Matches(@"say: Go!\nsay: 2 rounds left\n(say: \d\n)*say: This is the last round\n(say: \d\n)*say: Finish!\n", output);
            Assert.DoesNotContain("Rest!", output);
        }

        [Fact]
        public void PresetsStartWithTheirRounds()
        {
            // Runs Tabata and "Fight gone bad" with their preset rounds, then EMOM after raising
            // it to 1 round.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab Intervals
tap
Tabata
Start
wait 1
tap
Stop
Dismiss
tap
Fight gone bad
Start
wait 1
tap
Pause
tap
Resume
tap
Stop
Dismiss
tap
EMOM
+1 round
Set
Start
wait 1
tap
Stop");

            // The Tabata preset runs 8 rounds.
            Assert.Contains("say: Go!\nsay: 8 rounds left\n", output);
            // The "Fight gone bad" preset runs 3 rounds.
            Assert.Contains("say: Go!\nsay: 3 rounds left\n", output);
            Assert.Contains("popup: Fight gone bad [Resume] [Stop] [Dismiss]", output);
            Assert.Contains("popup: EMOM (1 rounds) [Start] [Dismiss]", output);
            // With a single round, EMOM's first cue is the last-round cue.
            Assert.Contains("say: Go!\nsay: This is the last round\n", output);
            Assert.Contains("Intervals workout: EMOM (1 rounds) [Share Workout]", output);
        }

        [Fact]
        public void LastDeathByCountsRoundsUpAgain()
        {
            // After "Death by" is stopped, the Intervals menu offers it again as "Last: Death by".
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab Intervals
tap
Death by
Start
wait 1
tap
Stop
Dismiss
tap
Last: Death by
Start
wait 1");

            Assert.Contains("popup: Intervals [Last: Death by] [Custom intervals]", output);
            // Two copies show that the rerun starts again from round 1.
            Assert.Equal(2, Regex.Matches(output, @"say: Round 1\n").Count);
            Assert.Matches(@"screen Intervals: 01 0[01] : \d\d [^\n]*\n$", output);
        }
    }
}
