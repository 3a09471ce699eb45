/*
 * Checks the main menu opened by a tap on a tab screen: the popups it shows, the browser and share
 * lines it prints, and the settings it saves.
 */
using System;
using Xunit;

namespace Chronometer.Tests
{
    public class MenuTests
    {
        [Fact]
        public void ClockTabShowsTheHoursAndMinutesNow()
        {
            // The minute can roll over during the run, so both samples are kept. For example,
            // 10:59:58 before and 11:00:03 after accept either "10 : 59" or "11 : 00".
            var before = DateTime.Now;
            var output = HostProcess.Run(HostProcess.DataHome(), "wait 4");
            var after = DateTime.Now;

            // The output is passed as the failure message so a mismatch shows what the host
            // printed.
            Assert.True(output.Contains($"screen Clock: CL {before:HH : mm} ") || output.Contains($"screen Clock: CL {after:HH : mm} "), output);
        }

        [Fact]
        public void MainMenuOpensSettingsHelpAboutRateAndShare()
        {
            var home = HostProcess.DataHome();

            var output = HostProcess.Run(home, @"wait 4
tap
Settings
Initial countdown OFF -> ON
Vocal instructions ON -> OFF
Dismiss
tap
Help
tap
About
back
tap
Rate Echo Timer
tap
Share App");

            Assert.Contains("popup: ECHO TIMER [Settings] [Help] [About] [Rate Echo Timer] [Share App] [Dismiss]", output);
            // Printed after the countdown toggle; the next line is printed after the vocal toggle
            // too, as each choice reopens the menu with updated labels.
            Assert.Contains("popup: Settings [Initial countdown ON -> OFF] [Vocal instructions ON -> OFF] [Show clock ON -> OFF] [Dismiss]", output);
            Assert.Contains("popup: Settings [Initial countdown ON -> OFF] [Vocal instructions OFF -> ON] [Show clock ON -> OFF] [Dismiss]", output);
            var settings = HostProcess.ReadFile(home, "chronofitness_settings.json");
            // The saved JSON is indented, so these substrings include the newline and four spaces.
            Assert.Contains("\"countdown\": {\n    \"enabled\": true", settings);
            Assert.Contains("\"vocal_instructions\": {\n    \"enabled\": false", settings);
            Assert.Contains("browser: " + App.HELPANDROID_YOUTUBE_URI, output);
            Assert.Contains("popup: Developed by Sam Placeholder contact@mail.example\n", output);
            Assert.Contains("browser: " + App.RATE_GOOGLEPLAY_URI, output);
            Assert.Contains($"share: {App.ECHOTIMER_SHAREAPP_TITLE} | {App.ECHOTIMER_SHAREAPP_TITLE}", output);
        }

        [Fact]
        public void MainMenuOnIosOpensTheIosPages()
        {
            // The "iOS" argument makes Help and Rate open the iOS pages instead.
            var output = HostProcess.Run(HostProcess.DataHome(), "wait 4\ntap\nHelp\ntap\nRate Echo Timer", "iOS");

            Assert.Contains("browser: " + App.HELPIOS_YOUTUBE_URI, output);
            Assert.Contains("browser: " + App.RATE_APPSTORE_URI, output);
        }
    }
}
