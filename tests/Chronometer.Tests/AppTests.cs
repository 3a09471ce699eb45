/*
 * Checks the app's notes and settings storage, spoken cues, service lookup, tick helpers and value
 * converters by running the app's classes on the host stubs in this process. AppFixture is built
 * once for the "app" collection. It moves the local data folder to a new temporary directory and
 * starts the host platform, and its PathOf builds the path the host's Files service uses, so Write
 * puts a file where the app reads it. The AppTests share that folder and DataManager.Instance, so
 * the tests that need a file's contents write or delete the file first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Chronometer;
using Host;
using Xamarin.Forms;
using Xunit;

namespace Chronometer.Tests
{
    /// <summary>
    /// The app's classes in this process, on the host's platform, with their own data folder.
    /// </summary>
    public class AppFixture
    {
        public AppFixture()
        {
            // On Linux and other Unix systems, .NET takes LocalApplicationData from XDG_DATA_HOME,
            // so the app's files land in the temporary directory.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("chronometer-").FullName);
            Platform.Init("Android");
        }

        public string PathOf(string filename) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Chronometer", filename);

        public void Write(string filename, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(filename)));
            File.WriteAllText(PathOf(filename), text);
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    [Collection("app")]
    public class AppTests
    {
        readonly AppFixture app;

        public AppTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void NotesPageLoadsTheSavedNotesWhenItAppears()
        {
            app.Write("chronofitness_notes.json", "[{\"title\":\"Fran\",\"details\":\"21-15-9\",\"created_at\":\"2026-01-02T00:00:00\"}]");
            NotesPage page = null;

            // The page is built and made to appear on the UI thread. WaitIdle returns only after
            // the posted work, the UI thread and the thread pool have stayed quiet, so the
            // asynchronous load has filled the list before the asserts run.
            Platform.Ui.Send(_ => { page = new NotesPage(); page.SendAppearing(); }, null);
            Platform.Ui.WaitIdle();

            // The page's list shows what the view model loaded.
            var note = Assert.Single((List<Note>)((ListView)page.Content).ItemsSource);
            Assert.Equal("Fran", note.Title);
            Assert.Equal("21-15-9", note.Details);
            Assert.Equal(new DateTime(2026, 1, 2), note.CreatedAt);
        }

        [Fact]
        public async Task MissingNotesFileLoadsAsNoNotes()
        {
            File.Delete(app.PathOf("chronofitness_notes.json"));

            // Assert.Empty throws on null, so a missing file must give an empty list of notes, not
            // null.
            await DataManager.Instance.GetNotesAsync();

            Assert.Empty(DataManager.Instance.Notes);
        }

        [Fact]
        public async Task MissingSettingsFileGivesTheDefaults()
        {
            File.Delete(app.PathOf("chronofitness_settings.json"));

            await DataManager.Instance.GetSettingsAsync();

            var settings = DataManager.Instance.Settings;
            // Assert.Same checks identity, so the default direction must be the UpOrDown.Down
            // instance itself.
            Assert.True(settings.Countdown.Enabled);
            Assert.Equal(10, settings.Countdown.Seconds);
            Assert.True(settings.VocalInstructions.Enabled);
            Assert.True(settings.Clock.Visible);
            Assert.False(settings.RoundsCounter.Enable);
            Assert.Same(UpOrDown.Down, settings.Intervals.RoundsUpOrDown);
            Assert.Equal(0, settings.Executions);
        }

        [Fact]
        public async Task OldSettingsFileGetsTheClockAndRoundsCounterFilledIn()
        {
            // The file holds only countdown and executions; the values it has must be kept, and
            // the clock and rounds counter it lacks must come back filled in.
            app.Write("chronofitness_settings.json", "{\"countdown\":{\"enabled\":false,\"seconds\":5},\"executions\":3}");

            await DataManager.Instance.GetSettingsAsync();

            var settings = DataManager.Instance.Settings;
            Assert.False(settings.Countdown.Enabled);
            Assert.Equal(3, settings.Executions);
            Assert.True(settings.Clock.Visible);
            Assert.False(settings.RoundsCounter.Enable);
            Assert.False(settings.RoundsCounter.DontShowHelpAgain);
        }

        [Fact]
        public async Task SavedSettingsAreReadBack()
        {
            await DataManager.Instance.GetSettingsAsync();
            DataManager.Instance.Settings.Intervals.WorkingTime = 200000000;
            DataManager.Instance.Settings.RoundsCounter.DontShowHelpAgain = true;

            await DataManager.Instance.SaveSettingsAsync();
            // Clearing Settings before the reload means the asserted values can only come from
            // what SaveSettingsAsync wrote.
            DataManager.Instance.Settings = null;
            await DataManager.Instance.GetSettingsAsync();

            Assert.Equal(200000000, DataManager.Instance.Settings.Intervals.WorkingTime);
            Assert.True(DataManager.Instance.Settings.RoundsCounter.DontShowHelpAgain);
        }

        [Fact]
        public async Task VocalInstructionsSpeakTheCuesOfTheRemainingTime()
        {
            app.Write("chronofitness_settings.json", HostProcess.Settings());
            await DataManager.Instance.GetSettingsAsync();
            var viewModel = new BaseViewModel();

            // Captures what the host's TextToSpeech prints for one remaining time. Console.Out is
            // restored even if the call throws, then each "say: " is dropped and each line end
            // becomes |, so one cue reads "5|" and no cue reads "".
            string Cues(int minutes, int seconds, int hours = 0)
            {
                var said = new StringWriter();
                var console = Console.Out;
                Console.SetOut(said);
                try
                {
                    viewModel.IssueVocalInstruction(new DateTime(1, 1, 1, hours, minutes, seconds));
                }
                finally
                {
                    Console.SetOut(console);
                }
                return said.ToString().Replace("say: ", "").Replace("\n", "|");
            }

            Assert.Equal("10 minutes|", Cues(10, 0));
            // One hour and five minutes left still speaks the five-minute cue, so the hour does
            // not block it.
            Assert.Equal("5 minutes|", Cues(5, 0, hours: 1));
            Assert.Equal("1 minute|", Cues(1, 0));
            // Not every time has a cue: 2 minutes and 25 seconds say nothing.
            Assert.Equal("", Cues(2, 0));
            Assert.Equal("30 seconds|", Cues(0, 30));
            Assert.Equal("", Cues(0, 25));
            Assert.Equal("5|", Cues(0, 5));
            Assert.Equal("Finish!|", Cues(0, 0));

            // The setting is read at each call, so turning it off silences even the finish cue on
            // the same view model.
            DataManager.Instance.Settings.VocalInstructions.Enabled = false;
            Assert.Equal("", Cues(0, 0));
        }

        [Fact]
        public void UnregisteredTypeResolvesToNull()
        {
            Assert.Null(ServiceLocator.Instance.Resolve<AppFixture>());
        }
    }

    public class UtilsTests
    {
        [Fact]
        public void RoundTicksRoundsToTheNearestSecond()
        {
            // There are 10,000,000 ticks a second: 25400000 is 2.54 s and rounds up to 3 s, and
            // 24900000 is 2.49 s and rounds down to 2 s.
            Assert.Equal(30000000, Utils.RoundTicks(25400000));
            Assert.Equal(20000000, Utils.RoundTicks(24900000));
        }

        [Fact]
        public void TicksGiveTheFieldsOfATimeOfDay()
        {
            var ticks = new TimeSpan(1, 2, 5, 30).Ticks;

            // The span is 1 day, 2 h, 5 min and 30 s. TicksToTotalSeconds gives the seconds field
            // alone, 30, not the span's 93930 seconds, and TicksToTotalMinutes gives 2 × 60 + 5 =
            // 125.
            Assert.Equal(30, Utils.TicksToTotalSeconds(ticks));
            Assert.Equal(5, Utils.TicksToMinutes(ticks));
            Assert.Equal(2, Utils.TicksToHours(ticks));
            // Days are dropped.
            Assert.Equal(125, Utils.TicksToTotalMinutes(ticks));
        }
    }

    public class ConverterTests
    {
        [Fact]
        public void TickConvertersGiveTwoDigitsOrDashes()
        {
            var culture = CultureInfo.InvariantCulture;
            var ticks = new TimeSpan(7, 5, 9).Ticks;

            Assert.Equal("07", new TickstoHoursComponentConverter().Convert(ticks, typeof(string), null, culture));
            Assert.Equal("05", new TickstoMinutesComponentConverter().Convert(ticks, typeof(string), null, culture));
            Assert.Equal("09", new TickstoSecondsComponentConverter().Convert(ticks, typeof(string), null, culture));
            Assert.Equal("12", new TickstoHoursComponentConverter().Convert(new TimeSpan(12, 0, 0).Ticks, typeof(string), null, culture));
            // The int 5 gives dashes just as null does; the values that give digits here are all
            // long tick counts.
            Assert.Equal("--", new TickstoHoursComponentConverter().Convert(5, typeof(string), null, culture));
            Assert.Equal("--", new TickstoMinutesComponentConverter().Convert(null, typeof(string), null, culture));
            Assert.Equal("--", new TickstoSecondsComponentConverter().Convert(5, typeof(string), null, culture));
        }

        [Fact]
        public void BoolToNotBoolNegatesBoolsOnly()
        {
            var converter = new BoolToNotBoolConverter();

            Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
            // Null gives false rather than being treated as a bool.
            Assert.Equal(false, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
