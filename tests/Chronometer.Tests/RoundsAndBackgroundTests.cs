/*
 * Covers the rounds counter, which taps on a workout screen's rounds display raise and which is
 * saved in settings. Also covers a running workout putting out a notification while the host
 * sleeps and returning to its tab afterwards.
 */
using Xunit;

namespace Chronometer.Tests
{
    public class RoundsCounterTests
    {
        [Fact]
        public void RoundsCounterCountsTapsIntoTheStopMessage()
        {
            var home = HostProcess.DataHome();

            // Three presses on tap area 2 give 03 and "-1 rounds" gives 02, which the stop message
            // reports as 2 rounds. Reset gives 00, and deactivating drops the count from the
            // screen.
            var output = HostProcess.Run(home, @"wait 4
tab For Time
tap
Rounds counter
Activate rounds counter
Don't show again
tap 2
tap 2
tap 2
tap
Rounds counter
-1 rounds
tap
Start
wait 1
tap
Stop
Dismiss
tap
Rounds counter
Reset rounds
tap
Rounds counter
Deactivate rounds counter");

            Assert.Contains("alert: Rounds Counter | Tap on the rounds display (left side of the screen) to add rounds [Ok] [Don't show again]", output);
            Assert.Contains("screen For Time: 03 UP 00 : 00 ", output);
            Assert.Contains("tap: 1 02 UP 00 : 00 ", output);
            Assert.Contains(" 2 02 tabs:", output);
            Assert.Contains("Rounds completed 2. Total time:", output);
            Assert.Contains("screen For Time: 00 UP 00 : 00 ", output);
            // The last screen line must show no rounds number after deactivation.
            Assert.StartsWith("screen For Time: UP 00 : 00 ", output.Substring(output.LastIndexOf("screen ")));
            var settings = HostProcess.ReadFile(home, "chronofitness_settings.json");
            // "Don't show again" is saved while enable is back to false.
            Assert.Contains("\"enable\": false,\n    \"dont_show_help_again\": true", settings);
        }

        [Fact]
        public void RoundsNeverGoBelowZero()
        {
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab AMRAP
tap
Rounds counter
Activate rounds counter
Ok
tap
Rounds counter
-1 rounds");

            // From 00, "-1 rounds" must leave the display at 00 rather than -01.
            Assert.DoesNotContain("-01", output);
            Assert.Contains("screen AMRAP: 00 dn 00 : 00 ", output.Substring(output.LastIndexOf("screen ")));
        }
    }

    public class BackgroundTests
    {
        [Fact]
        public void RunningWorkoutNotifiesWhileAsleepAndReopensOnItsTab()
        {
            // A one-minute AMRAP runs for a second, then the host sleeps for two seconds, resumes
            // and is reopened.
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab AMRAP
tap
+1 min
Set
Start
wait 1
sleep
wait 2
resume
reopen");

            // While asleep, the notification shows the remaining time, still in the 00:5x range.
            Assert.Matches(@"notification 1: 00:5\d \| Timer\n", output);
            // After the last notification update, resuming must cancel it.
            Assert.Contains("notification 1 cancelled\n", output.Substring(output.LastIndexOf("notification 1: ")));
            // The final line must be the AMRAP screen, still counting down in the 00:5x range.
            Assert.Matches(@"screen AMRAP: dn 00 : 5\d [^\n]*\n$", output);
        }
    }
}
