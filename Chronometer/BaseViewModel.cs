/*
 * Shared state and behaviour for the timer screens' view models: bindable text, remaining time and
 * wall clock, busy and orientation flags, and a Status field that gates the menu. A touch while
 * stopped opens the main menu, which branches to settings, help, about, rating or sharing. Timed
 * work runs in Device.StartTimer callbacks that each capture the current CancellationTokenSource.
 * The stop methods swap in a fresh source and cancel the old one, which ends the callback on its
 * next tick. Settings and the round count live in DataManager.Instance, so every view model reads
 * the same values.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Chronometer
{
    public class BaseViewModel : BaseNotify
    {
        private bool _isBusy;
        private bool _landscape;

        /// <summary>
        /// Captured by the countdown callback; CountdownStopAsync replaces it with a fresh source
        /// and cancels the one the callback holds.
        /// </summary>
        protected CancellationTokenSource cancellation;
        /// <summary>
        /// Same pattern for the wall-clock refresh in MiniClockStartAsync and MiniClockStopAsync.
        /// </summary>
        protected CancellationTokenSource miniClockCancellation;

        /// <summary>
        /// A plain field, so changing it raises no property change. TouchAsync reads it to decide
        /// whether a touch opens the menu, and App.GetRunningAction reads it to find a started
        /// timer.
        /// </summary>
        public STATUS Status;
        /// <summary>
        /// Target moment in DateTime ticks. The countdown sets it to now plus the configured
        /// seconds and resets it to 0 when the countdown finishes or is skipped.
        /// </summary>
        protected long end;

        private string _text;
        private Int64 _time;
        private Int64 _clock;
        /// <summary>
        /// Guards the launch alerts, so each instance shows the welcome or update message at most
        /// once.
        /// </summary>
        private bool alreadyShown;

        /// <summary>
        /// Cached commands, each created on first access through its property.
        /// </summary>
        private Command touchCommand = null, loadCommand = null, roundUpCommand = null, checkExecutionTimeCommand = null;

        public ContentPage Page { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged("IsBusy");
                // IsNotBusy has no backing field, so its change has to be announced here together
                // with IsBusy.
                NotifyPropertyChanged("IsNotBusy");
            }
        }

        public bool IsNotBusy
        {
            get { return !IsBusy; }
        }

        public bool Landscape
        {
            get { return _landscape; }
            set
            {
                _landscape = value;
                NotifyPropertyChanged("Landscape");
                // Portrait is derived from Landscape, so it is announced from this setter.
                NotifyPropertyChanged("Portrait");
            }
        }

        public bool Portrait
        {
            get { return !Landscape; }
        }

        public String Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("Text");
            }
        }

        public Int64 Time
        {
            get { return _time; }
            set
            {
                _time = value;
                NotifyPropertyChanged("Time");
            }
        }

        /// <summary>
        /// Wall-clock time in ticks for the mini clock; virtual so a derived view model can change
        /// how it is read or stored.
        /// </summary>
        public virtual Int64 Clock
        {
            get { return _clock; }
            set
            {
                _clock = value;
                NotifyPropertyChanged("Clock");
            }
        }

        /// <summary>
        /// These three read the shared data on every get and raise nothing themselves. LoadAsync,
        /// the round methods and RoundsCounterOptionsAsync announce their changes.
        /// </summary>
        public Boolean ShowClock => DataManager.Instance.Settings.Clock.Visible;
        public Boolean RoundsCounterEnabled => DataManager.Instance.Settings.RoundsCounter.Enable;
        public int Rounds => DataManager.Instance.Rounds;

        public BaseViewModel()
        {
            Initialize();
            Page = null;
        }

        public BaseViewModel(ContentPage page)
        {
            Initialize();
            Page = page;
        }

        /// <summary>
        /// Seeds Clock with the current time so the mini clock has a value before its first
        /// 15-second refresh.
        /// </summary>
        private void Initialize()
        {
            this.Clock = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Virtual. The base opens the main menu only while Status is Stopped, so a touch during a
        /// countdown or a run does nothing here.
        /// </summary>
        public virtual async Task TouchAsync()
        {
            if (Status == STATUS.Stopped)
            {
                await MainAsync();
            }
        }

        public async Task MainAsync()
        {
            // Built with no title or message and an empty list, then filled with the five ACTION
            // labels through AddButtons; the labels convert to strings implicitly.
            var menu = new OptionsPopupPage(null, null, null, new string[] { });
            menu.AddButtons(true, ACTION.Settings, ACTION.Help, ACTION.About, ACTION.Rate, ACTION.ShareApp);

            // The reply is the text of the chosen button and is matched against each label in
            // turn. A reply that matches none of them falls through with no action.
            var response = await menu.DisplayPopup();

            if (response == ACTION.Settings)
            {
                await SettingsAsync();
            }
            else if (response == ACTION.Help)
            {
                await HelpAsync();
            }
            else if (response == ACTION.About)
            {
                AboutPage aboutPage = new AboutPage();
                await aboutPage.DisplayPopup();
            }
            else if (response == ACTION.Rate)
            {
                await RateAsync();
            }
            else if (response == ACTION.ShareApp)
            {
                await ShareAppAsync();
            }
        }

        /// <summary>
        /// Opens the store review page for the running platform; on any other platform nothing
        /// happens.
        /// </summary>
        public async Task RateAsync()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await Browser.OpenAsync(App.RATE_APPSTORE_URI, BrowserLaunchMode.SystemPreferred);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Browser.OpenAsync(App.RATE_GOOGLEPLAY_URI, BrowserLaunchMode.SystemPreferred);
            }
        }

        /// <summary>
        /// Opens the help playlist for the running platform; other platforms get nothing.
        /// </summary>
        public async Task HelpAsync()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await Browser.OpenAsync(App.HELPIOS_YOUTUBE_URI);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Browser.OpenAsync(App.HELPANDROID_YOUTUBE_URI);
            }
        }

        /// <summary>
        /// Stops every timer view model except the kind passed in, so starting one timer can halt
        /// the others. Passing an object of any other type stops all three.
        /// </summary>
        public async Task StopActionsAsync(object action)
        {
            if (!(action is StopwatchViewModel))
            {
                await ServiceLocator.Instance.Resolve<StopwatchViewModel>().StopAsync();
            }

            if (!(action is TimerViewModel))
            {
                await ServiceLocator.Instance.Resolve<TimerViewModel>().StopAsync();
            }

            if (!(action is IntervalsViewModel))
            {
                await ServiceLocator.Instance.Resolve<IntervalsViewModel>().StopAsync();
            }
        }

        public async Task SettingsAsync()
        {
            // Each label shows the current state and the state a tap switches to; with the
            // countdown on, the first button reads "Initial countdown ON -> OFF".
            string countdownOption = DataManager.Instance.Settings.Countdown.Enabled ? "Initial countdown ON -> OFF" : "Initial countdown OFF -> ON";
            string indicationsOption = DataManager.Instance.Settings.VocalInstructions.Enabled ? "Vocal instructions ON -> OFF" : "Vocal instructions OFF -> ON";
            string clockOption = DataManager.Instance.Settings.Clock.Visible ? "Show clock ON -> OFF" : "Show clock OFF -> ON";

            var menu = new OptionsPopupPage("Settings", countdownOption, indicationsOption, clockOption);

            var response = await menu.DisplayPopup();

            // Each match flips one setting and saves at once. The three checks are independent,
            // but at most one can equal the reply because their texts differ.
            if (response == countdownOption)
            {
                DataManager.Instance.Settings.Countdown.Enabled = !DataManager.Instance.Settings.Countdown.Enabled;
                await DataManager.Instance.SaveSettingsAsync();
            }

            if (response == indicationsOption)
            {
                DataManager.Instance.Settings.VocalInstructions.Enabled = !DataManager.Instance.Settings.VocalInstructions.Enabled;
                await DataManager.Instance.SaveSettingsAsync();
            }

            if (response == clockOption)
            {
                DataManager.Instance.Settings.Clock.Visible = !DataManager.Instance.Settings.Clock.Visible;
                await DataManager.Instance.SaveSettingsAsync();
            }

            // Any reply but "Cancel" reopens the menu by recursion, rebuilt with the updated
            // labels, so several toggles can be made in one visit. Each reopening adds one more
            // level of awaited calls.
            if (response != "Cancel")
            {
                await SettingsAsync();
            }
        }

        public async Task CheckExecutionTimeAsync()
        {
            // First launch ever shows only the welcome text; the changelog and the review request
            // are skipped on that run.
            if (VersionTracking.IsFirstLaunchEver)
            {
                if (!alreadyShown)
                {
                    alreadyShown = true;
                    await Page.DisplayAlert("Welcome!", "Thanks for downloading Echo Timer! To discover all the functionalities and learn how to use them touch on the screen to show the menu and select Help", "Ok");
                }
            }
            else if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                // Reads the embedded changelog resource as a JSON list of entries, each with a
                // Build, a Version and its Changes lines.
                var changes = JsonConvert.DeserializeObject<List<ChangeLog>>(Utils.GetContentJsonFile("Chronometer.changelog.json"));

                var previousBuild = 0;
                // If the previous build text is missing or not a number, TryParse leaves 0, so
                // every entry with a positive build is listed.
                Int32.TryParse(VersionTracking.PreviousBuild, out previousBuild);

                var changesText = new StringBuilder();

                foreach (var change in changes)
                {
                    // Only builds newer than the last installed one are listed. With previous
                    // build 12 and entries 11, 13 and 14, the text holds the lines of the entries
                    // for builds 13 and 14.
                    if (change.Build > previousBuild)
                    {

                        changesText.AppendLine(String.Format("version {0}", change.Version));
                        foreach (var changeLine in change.Changes)
                        {
                            changesText.AppendLine(changeLine);
                        }
                    }
                }

                if (!alreadyShown)
                {
                    alreadyShown = true;
                    await Page.DisplayAlert("Echo Timer updated!", changesText.ToString(), "Ok");
                }
            }
            else
            {
                // On ordinary launches a review is requested when the stored Executions count is a
                // multiple of 5, including 0. The count is reset and saved before the request.
                if (DataManager.Instance.Settings.Executions % 5 == 0)
                {
                    DataManager.Instance.Settings.Executions = 0;
                    await DataManager.Instance.SaveSettingsAsync();

                    await DependencyService.Get<IRate>().RequestReview();
                }
            }
        }

        public async Task ShareWorkoutAsync(string description)
        {
            // Users who chose to hide the share dialog get no prompt at all.
            if (!DataManager.Instance.Settings.HideShareDialog)
            {
                var builder = new StringBuilder();

                builder.AppendLine(App.ECHOTIMER_SHAREWORKOUT_TITLE);
                builder.AppendLine(description);

                // The alert previews the title and description. Only when the share button is
                // chosen are a blank line and the store links appended, and the whole text handed
                // to the system share sheet.
                if (await Page.DisplayAlert(App.ECHOTIMER_SHAREWORKOUT_QUESTION, builder.ToString(), ACTION.ShareWorkout, "Dismiss"))
                {
                    builder.AppendLine();
                    builder.AppendLine(App.ECHOTIMER_SHARE_LINKS);

                    await Share.RequestAsync(new ShareTextRequest { Text = builder.ToString(), Title = App.ECHOTIMER_SHAREWORKOUT_TITLE });
                }
            }
        }

        public async Task ShareAppAsync()
        {
            // Same layout as a shared workout, but with no description and no confirmation alert
            // first.
            var builder = new StringBuilder();

            builder.AppendLine(App.ECHOTIMER_SHAREAPP_TITLE);
            builder.AppendLine();
            builder.AppendLine(App.ECHOTIMER_SHARE_LINKS);

            await Share.RequestAsync(new ShareTextRequest { Text = builder.ToString(), Title = App.ECHOTIMER_SHAREAPP_TITLE });
        }

        protected async Task MiniClockStartAsync()
        {
            // The callback keeps this captured source, so MiniClockStopAsync swapping the field
            // cancels exactly this loop.
            CancellationTokenSource cts = miniClockCancellation;
            this.Clock = DateTime.Now.Ticks;
            // Refreshes Clock every 15 seconds; returning false from the callback is what stops
            // Device.StartTimer.
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
            {
                if (cts.IsCancellationRequested)
                    return false;

                this.Clock = DateTime.Now.Ticks;

                return true;
            });
        }

        protected async Task MiniClockStopAsync()
        {
            if (miniClockCancellation != null)
            {
                // Swaps in a fresh source atomically and cancels the old one, so a later
                // MiniClockStartAsync captures a new, uncancelled source.
                Interlocked.Exchange(ref miniClockCancellation, new CancellationTokenSource()).Cancel();
            }
        }

        /// <summary>
        /// Cues for a remaining time held as a DateTime: every 5 minutes, 1 minute, 30/20/10
        /// seconds, then 5 to 1 and "Finish!". The minute cues read only minutes and seconds, so at
        /// 1h05m00s it says "5 minutes"; the cues of the last minute wait for the last hour. The
        /// number countdown passes false so music is not restored between the digits.
        /// </summary>
        public void IssueVocalInstruction(DateTime date)
        {
            if ((date.Minute % 5 == 0) && (date.Minute > 0) && (date.Second == 0))
            {
                Speak(date.Minute.ToString() + " minutes");
            }

            if ((date.Minute == 1) && (date.Second == 0))
            {
                Speak("1 minute");
            }

            // Seconds cues fire only at 30, 20 and 10, and the digit cue only at 5 to 1, so no
            // second gets two cues. Likewise 1 minute is never a multiple of 5, so it is spoken
            // once.
            if ((date.Hour == 0) && (date.Minute == 0) && (date.Second <= 30) && ((date.Second % 10 == 0) && (date.Second > 0)))
            {
                Speak(date.Second.ToString() + " seconds");
            }

            if ((date.Hour == 0) && (date.Minute == 0) && (date.Second <= 5) && (date.Second > 0))
            {
                Speak(date.Second.ToString(), false);
            }

            if ((date.Hour == 0) && (date.Minute == 0) && (date.Second == 0))
            {
                Speak("Finish!");
            }
        }

        public void Speak(string text, bool restoreMusic = true)
        {
            // All speech goes through here, so turning vocal instructions off silences every cue,
            // including the countdown digits.
            if (DataManager.Instance.Settings.VocalInstructions.Enabled)
            {
                DependencyService.Get<ITextToSpeech>().Speak(text, restoreMusic);
            }
        }

        internal void ResetRounds()
        {
            DataManager.Instance.Rounds = 0;
            NotifyPropertyChanged("Rounds");
        }

        internal void RoundDown()
        {
            // Keeps the count from going below zero; at 0 the call does nothing.
            if (this.Rounds > 0)
            {
                DataManager.Instance.Rounds = DataManager.Instance.Rounds - 1;
                NotifyPropertyChanged("Rounds");
            }
        }

        private void RoundUp()
        {
            DataManager.Instance.Rounds = DataManager.Instance.Rounds + 1;
            NotifyPropertyChanged("Rounds");
        }

        internal async Task RoundsCounterOptionsAsync()
        {
            // The first label names the effect of a tap, such as "Activate rounds counter" while
            // the counter is off.
            var roundsCounterOption = (DataManager.Instance.Settings.RoundsCounter.Enable ? "Deactivate" : "Activate") + " rounds counter";
            var resetRoundsOption = "Reset rounds";
            var roundsDownOption = "-1 rounds";

            var popUp = new OptionsPopupPage(ACTION.RoundsCounter, null, null, new string[] { });

            // Reset and -1 are offered only while the counter is on.
            if (this.RoundsCounterEnabled)
            {
                popUp.AddButtons(true, roundsCounterOption, resetRoundsOption, roundsDownOption);
            }
            else
            {
                popUp.AddButtons(true, roundsCounterOption);
            }

            var response = await popUp.DisplayPopup();

            if (response == roundsCounterOption)
            {
                DataManager.Instance.Settings.RoundsCounter.Enable = !DataManager.Instance.Settings.RoundsCounter.Enable;
                await DataManager.Instance.SaveSettingsAsync();
                NotifyPropertyChanged("RoundsCounterEnabled");

                // Turning the counter off also clears the count. Turning it on shows the tap hint
                // unless it was dismissed for good.
                if (!this.RoundsCounterEnabled)
                {
                    ResetRounds();
                }
                else
                {
                    if (!DataManager.Instance.Settings.RoundsCounter.DontShowHelpAgain)
                    {
                        var dontShowAgain = await Page.DisplayAlert("Rounds Counter", "Tap on the rounds display (left side of the screen) to add rounds", "Ok", "Don't show again");
                        // DisplayAlert returns false for the second button, "Don't show again",
                        // which sets and saves the flag.
                        if (!dontShowAgain)
                        {
                            DataManager.Instance.Settings.RoundsCounter.DontShowHelpAgain = true;
                            await DataManager.Instance.SaveSettingsAsync();
                        }
                    }
                }
            }
            else if (response == resetRoundsOption)
            {
            ResetRounds();
            }
            else if (response == roundsDownOption)
            {
                RoundDown();
            }
        }

        protected async Task CountdownStartAsync(Action action)
        {
            // Captured so that CountdownStopAsync can end this loop by cancelling the source it
            // replaces.
            var cts = cancellation;

            if (DataManager.Instance.Settings.Countdown.Enabled)
            {
                // Status becomes Countdown, so the base TouchAsync ignores touches until the
                // countdown ends.
                this.Status = STATUS.Countdown;

                this.Text = "  ";

                // With 10 seconds configured, end is now plus 10.1 s, so Time starts at 10 s after
                // rounding. Each 1-second tick then recomputes the remaining time and rounds it to
                // whole seconds.
                this.end = DateTime.Now.AddSeconds(DataManager.Instance.Settings.Countdown.Seconds).AddMilliseconds(100).Ticks;
                this.Time = Utils.RoundTicks(this.end - DateTime.Now.Ticks);

                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (cts.IsCancellationRequested)
                        return false;

                    this.Time = Utils.RoundTicks(this.end - DateTime.Now.Ticks);

                    // 20,000,000 ticks is 2 s. While at least that much remains, the ticks at 3
                    // and 2 speak their digit. The first tick below 2 s, about 1.1 s before end in
                    // the example, speaks "1", stops the countdown and runs the action.
                    if (Utils.RoundTicks(this.end - DateTime.Now.Ticks) >= 20000000)
                    {
                        // Time is a duration in ticks, read as a DateTime only to get its minute
                        // and second fields.
                        var date = new DateTime(this.Time);
                        if ((date.Minute == 0) && (date.Second <= 3) && (date.Second > 0))
                        {
                            Speak(date.Second.ToString(), false);
                        }
                    }
                    else
                    {
                        Speak("1", false);
                        this.end = 0;
                        // Status is set to Stopped before the action runs, so the action starts
                        // from Stopped.
                        this.Status = STATUS.Stopped;
                        CountdownStopAsync();
                        action();
                        return false;
                    }

                    return true;
                });
            }
            else
            {
                // With the countdown off, the action runs at once, synchronously inside this call.
                this.end = 0;
                this.Time = 0;
                this.Status = STATUS.Stopped;

                action();
            }
        }

        protected async Task CountdownStopAsync()
        {
            if (cancellation != null)
            {
                // Puts in a fresh source and cancels the old one; the copy captured by the running
                // callback sees the cancellation on its next tick.
                Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
            }
        }

        public async Task LoadAsync()
        {
            // After the settings load, the three properties that read them are announced so
            // bindings pick up the stored values.
            await DataManager.Instance.GetSettingsAsync();
            NotifyPropertyChanged("ShowClock");
            NotifyPropertyChanged("RoundsCounterEnabled");
            NotifyPropertyChanged("Rounds");
        }

        public virtual Command TouchCommand
        {
            get
            {
                // Created once and cached. The async lambda means the command's execution does not
                // wait for TouchAsync to finish.
                return touchCommand ?? (touchCommand = new Command(async () =>
                {
                    await TouchAsync();
                }));
            }
        }

        public Command LoadCommand
        {
            get
            {
                return loadCommand ?? (loadCommand = new Command(async () =>
                {
                    await LoadAsync();
                }));
            }
        }

        public Command RoundUpCommand
        {
            get
            {
                return roundUpCommand ?? (roundUpCommand = new Command(() =>
                {
                    RoundUp();
                }));
            }
        }

        public Command CheckExecutionTimeCommand
        {
            get
            {
                return checkExecutionTimeCommand ?? (checkExecutionTimeCommand = new Command(async () =>
                {
                    await CheckExecutionTimeAsync();
                }));
            }
        }
    }
}
