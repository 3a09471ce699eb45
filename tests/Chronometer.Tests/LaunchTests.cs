/*
 * Runs the host several times against one data folder and checks what each launch prints and
 * saves. This covers the splash and tab screens, the execution count in settings, and the welcome,
 * update and review alerts, which depend on the version file and that count.
 */
using System.IO;
using Xunit;

namespace Chronometer.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchShowsTheSplashCountsTheLaunchThenTheTabs()
        {
            // An empty settings file goes in, yet afterwards the file holds executions 1, so the
            // host writes a full settings file of its own.
            var home = HostProcess.DataHome(launched: false, settings: "");

            var output = HostProcess.Run(home, "wait 4");

            // The cancelled notification and the splash screen must come first, before any tab
            // screen.
            Assert.StartsWith("notification 1 cancelled\nscreen SplashPage: ECHO TIMER\n", output);
            Assert.Matches(@"screen Clock: CL \d\d : \d\d tap: 1 CL \d\d : \d\d tabs: Clock \| For Time \| AMRAP \| Intervals", output);
            Assert.Contains("\"executions\": 1", HostProcess.ReadFile(home, "chronofitness_settings.json"));
        }

        [Fact]
        public void LaunchMessagesWelcomeThenChangesThenReviewRequest()
        {
            var home = HostProcess.DataHome(launched: false);

            // iOS: the check runs as the Clock page appears.
            Assert.Contains("alert: Welcome! | Thanks for downloading", HostProcess.Run(home, "wait 4\nOk", "iOS"));

            // An older version and build in the version file make the next run show the update
            // alert with the current version.
            File.WriteAllText(Path.Combine(home, "Chronometer", "versiontracking.txt"), "0.9 1\n");
            var updated = HostProcess.Run(home, "wait 4\nOk");
            Assert.Contains($"alert: Echo Timer updated! | version {HostProcess.Version} ", updated);

            // Starting from executions 4, this run must bring up the review request, and accepting
            // it must save already_rated as true.
            File.WriteAllText(Path.Combine(home, "Chronometer", "chronofitness_settings.json"), HostProcess.Settings(executions: 4));
            var review = HostProcess.Run(home, "wait 4\nYes!");
            Assert.Contains("alert: Enjoying Echo Timer? | Please consider to rate it on Google Play to support us. [Yes!] [Not Now]", review);
            Assert.Contains("browser: " + App.RATE_GOOGLEPLAY_URI, review);
            Assert.Contains("\"already_rated\": true", HostProcess.ReadFile(home, "chronofitness_settings.json"));
        }

        [Fact]
        public void ReviewRequestDeclinedIsAskedAgainAtTheNextFifthLaunch()
        {
            // The default launched folder skips the welcome alert, so the review request is the
            // first alert that appears.
            var home = HostProcess.DataHome(settings: HostProcess.Settings(executions: 4));

            Assert.DoesNotContain("browser:", HostProcess.Run(home, "wait 4\nNot Now"));

            var settings = HostProcess.ReadFile(home, "chronofitness_settings.json");
            Assert.Contains("\"already_rated\": false", settings);
            // After the review request is declined, the saved count is expected to be 0; setting
            // it back to 4 must make the next launch ask again.
            File.WriteAllText(Path.Combine(home, "Chronometer", "chronofitness_settings.json"), settings.Replace("\"executions\": 0", "\"executions\": 4"));
            Assert.Contains("alert: Enjoying Echo Timer?", HostProcess.Run(home, "wait 4"));
        }

        [Fact]
        public void SettingsAreReadBackAtTheNextLaunch()
        {
            var home = HostProcess.DataHome();

            // The first run turns the clock off and exits, and the second run must read that
            // setting back.
            HostProcess.Run(home, "wait 4\ntap\nSettings\nShow clock ON -> OFF\nDismiss");
            var output = HostProcess.Run(home, "wait 4\ntab For Time\ntab Clock\ntap\nSettings");

            Assert.Contains("screen For Time: UP 00 : 00 tap: 1 UP 00 : 00 tabs:", output);
            // Each toggle label shows the current state and then the state a tap switches to, so
            // "OFF -> ON" means the clock is now off.
            Assert.Contains("popup: Settings [Initial countdown OFF -> ON] [Vocal instructions ON -> OFF] [Show clock OFF -> ON] [Dismiss]", output);
        }
    }
}
