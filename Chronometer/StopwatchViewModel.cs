/*
 * Runs a count-up stopwatch with an optional time cap and shows the elapsed time in Time.
 * TouchAsync is the entry point: it shows a popup whose buttons depend on Status and sends the
 * chosen option to start, pause, resume, stop or set a cap. A one-second Device timer, started
 * through the background task, updates Time from the start field. StopAsync stops that timer by
 * swapping the shared cancellation source. Pause, Resume and Stop change start, Time and Status
 * around that timer.
 */
using System;
using Xamarin.Forms;

namespace Chronometer
{
    public class StopwatchViewModel : BaseViewModel
    {
        public const string TEXT = "UP";

        /// <summary>
        /// Tick count of DateTime.Now at which counting began, moved forward on resume so that Now
        /// minus start equals the elapsed time; zero means the first timer tick still has to set
        /// it.
        /// </summary>
        private long start;
        /// <summary>
        /// Cap being built in the cap popup; it is copied to TimeCap only when "Set" is pressed
        /// with a positive value.
        /// </summary>
        private long tempTimeCap;
        private long _timeCap;

        public StopwatchViewModel()
        {
            Text = TEXT;
            cancellation = new System.Threading.CancellationTokenSource();
            miniClockCancellation = new System.Threading.CancellationTokenSource();
        }

        public long TimeCap
        {
            get { return _timeCap; }
            set { _timeCap = value;
                NotifyPropertyChanged(nameof(TimeCap));
                // TimeCapExists depends on TimeCap, so bindings to it are told to refresh as well.
                NotifyPropertyChanged(nameof(TimeCapExists));
            }
        }

        public bool TimeCapExists => TimeCap > 0;
          

        private async System.Threading.Tasks.Task StartAsync()
        {
            // Captures the current source; StopAsync replaces the field, so only this captured
            // source tells the timer that it was cancelled.
            var cts = cancellation;

            // The callback runs every second and returning false ends the timer, so each exit
            // below that returns false stops counting.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Hack to cancel the timer
                if (cts.IsCancellationRequested) return false;

                // On the first tick after a fresh start, start is still zero. That tick, about one
                // second after StartAsync, records the start and shows 0.
                if (Status == STATUS.Started && start == 0)
                {
                    start = DateTime.Now.Ticks;
                    Text = TEXT;
                    Time = 0;

                    if (DataManager.Instance.Settings.Countdown.Enabled) Speak("Go", true);
                }
                else
                {
                    // After a resume, start was moved back by the paused Time. For example, 90 s
                    // paused and one tick later gives about 91 s.
                    Time = Utils.RoundTicks(DateTime.Now.Ticks - start);
                }

                // verify if time cap was reached
                if (TimeCap > 0 && Time >= TimeCap)
                {
                    Speak("Finish!", true);
                    Stop();

                    return false;
                }

                if (App.Current.InBackground)
                {
                    string time = $"{Utils.TicksToTotalMinutes(Time):D2}:{Utils.TicksToTotalSeconds(Time):D2}";

                    DependencyService.Get<ILocalNotifications>().Show(time, "Stopwatch", 1, true);
                }

                return true;
            });
        }

        public async System.Threading.Tasks.Task StopAsync()
        {
            // The old source is swapped out and cancelled in one exchange. Any running timer sees
            // the cancellation on its next tick, and the next StartAsync captures the new,
            // uncancelled source.
            if (cancellation != null)
            {
                System.Threading.Interlocked.Exchange(ref cancellation, new System.Threading.CancellationTokenSource()).Cancel();
            }
            DependencyService.Get<IBackgrounding>().EndBackgroundTask();
        }

        public override async System.Threading.Tasks.Task TouchAsync()
        {
            ACTION timeCapOption = ACTION.TimeCap;
            ACTION roundsCounterOption = ACTION.RoundsCounter;

            OptionsPopupPage popup = new OptionsPopupPage(ACTION.Stopwatch, null, null);

            if (Status == STATUS.Stopped)
            {
                popup = new OptionsPopupPage(ACTION.Stopwatch, OPTION.Start, null);
                // The time cap button is offered only while stopped, so a cap cannot be changed
                // during a run.
                popup.AddButtons(true, timeCapOption);
            }
            else if (Status == STATUS.Started)
            {
                popup = new OptionsPopupPage(ACTION.Stopwatch, OPTION.Pause, OPTION.Stop);
            }
            else if (Status == STATUS.Paused)
            {
                popup = new OptionsPopupPage(ACTION.Stopwatch, OPTION.Resume, OPTION.Stop);
            }

            popup.AddButtons(true, roundsCounterOption);

            var action = await popup.DisplayPopup();

            if (action == OPTION.Start)
            {
                // The state change and timer start run inside the countdown callback, so Status
                // becomes Started only after CountdownStartAsync invokes it.
                await CountdownStartAsync(async () =>
                {
                    Status = STATUS.Started;

                    await StopActionsAsync(this);

                    DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
                    {
                        await StartAsync();
                    });
                });
            }
            else if (action == OPTION.Pause)
            {
                await Pause();
            }
            else if (action == OPTION.Resume)
            {
                await Resume();
            }
            else if (action == OPTION.Stop)
            {
                await Stop();
            }
            else if (action == timeCapOption)
            {
                await TimeCapOptionsAsync();
            }
            else if (action == roundsCounterOption)
            {
                await RoundsCounterOptionsAsync();
            }
        }

        private async System.Threading.Tasks.Task Pause()
        {
            Status = STATUS.Paused;

            // Pausing keeps start and Time unchanged, so Resume can rebuild start from the frozen
            // Time.
            await StopAsync();
        }

        private async System.Threading.Tasks.Task Stop()
        {
            // The result strings are built before the reset below zeroes Time and TimeCap.
            string time = $"{Utils.TicksToTotalMinutes(Time):D2}:{Utils.TicksToTotalSeconds(Time):D2}";
            string timeCap = TimeCap > 0 ? $"{Utils.TicksToTotalMinutes(TimeCap):D2}:{Utils.TicksToTotalSeconds(TimeCap):D2}" : string.Empty;

            // Zeroing start lets the next start's first tick record a fresh start point.
            start = 0;
            Time = 0;
            TimeCap = 0;
            Status = STATUS.Stopped;

            await StopAsync();

            // The shared text has the shape "For time (Cap …). Rounds completed N. Total time: …",
            // and the cap and rounds parts are left out when they are zero.
            string message = "For time";

            if(timeCap != string.Empty)
            {
                message += $" (Cap {timeCap})";
            }

            if (Rounds > 0)
            {
                message += $". Rounds completed {Rounds}";
            }

            message += $". Total time: {time}";

            await ShareWorkoutAsync(message);
        }

        private async System.Threading.Tasks.Task Resume()
        {
            // Moves start back by the elapsed Time, so the timer's Now minus start continues from
            // where the pause froze it.
            start = DateTime.Now.Ticks - Time;
            Status = STATUS.Started;

            await StopActionsAsync(this);

            DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
            {
                await StartAsync();
            });
        }

        private async System.Threading.Tasks.Task TimeCapOptionsAsync()
        {
            string capOption = "Set time cap";
            string removeCapOption = "Remove time cap";

            OptionsPopupPage popup = new OptionsPopupPage(ACTION.TimeCap, null, null);

            if (TimeCap > 0)
            {
                var tempTimeToText = Utils.TicksToTotalMinutes(TimeCap).ToString("D2") + ":" + Utils.TicksToTotalSeconds(TimeCap).ToString("D2");

                capOption = $"Modify CAP: {tempTimeToText}";

                popup.AddButtons(true, capOption, removeCapOption);
            }
            else
            {
                // With no cap yet there is nothing to modify or remove, so this goes straight to
                // the cap entry popup.
                await AskForTimeCapAsync();

                return;
            }

            var result = await popup.DisplayPopup();

            if (result == capOption)
            {
                await AskForTimeCapAsync();
            }
            else if(result == removeCapOption)
            {
                TimeCap = 0;
                Time = 0;
            }
            else if (result == "Cancel")
            {
                // Cancel returns to the main popup instead of closing.
                await TouchAsync();
            }
        }

        private async System.Threading.Tasks.Task AskForTimeCapAsync()
        {
            // Time shows the cap being built, so the main display previews it while the popup is
            // open.
            Time = tempTimeCap;

            string tempTimeToText = Utils.TicksToTotalMinutes(tempTimeCap).ToString("D2") + ":" + Utils.TicksToTotalSeconds(tempTimeCap).ToString("D2");

            OptionsPopupPage popup = new OptionsPopupPage($"{ACTION.TimeCap} ({tempTimeToText})", "Set", null, "+10 min", "+1 min", "+10 sec", "+1 sec");

            var result = await popup.DisplayPopup();

            if (result == "Set")
            {
                // A zero cap is not accepted, and the same popup is shown again.
                if(tempTimeCap > 0)
                {
                    TimeCap = tempTimeCap;
                    tempTimeCap = 0;

                    // After the cap is set, Time still shows the cap until the first tick of a new
                    // run sets it to 0.
                    await TouchAsync();
                }
                else
                {
                    await AskForTimeCapAsync();
                }
            }
            else if(result == "+10 min")
            {
                // A default DateTime has zero ticks, so this adds exactly 10 minutes of ticks
                // (6,000,000,000). Each button then reopens the popup recursively, and its title
                // shows the new total.
                tempTimeCap = tempTimeCap + new DateTime().AddMinutes(10).Ticks;
                Time = tempTimeCap;

                await AskForTimeCapAsync();
            }
            else if (result == "+1 min")
            {
                tempTimeCap = tempTimeCap + new DateTime().AddMinutes(1).Ticks;
                Time = tempTimeCap;

                await AskForTimeCapAsync();
            }
            else if (result == "+10 sec")
            {
                tempTimeCap = tempTimeCap + new DateTime().AddSeconds(10).Ticks;
                Time = tempTimeCap;

                await AskForTimeCapAsync();
            }
            else if (result == "+1 sec")
            {
                tempTimeCap = tempTimeCap + new DateTime().AddSeconds(1).Ticks;
                Time = tempTimeCap;

                await AskForTimeCapAsync();
            }
            else if (result == "Cancel")
            {
                // Cancel discards the cap being built but leaves any TimeCap already set.
                ResetOptions();
            }
        }

        private void ResetOptions()
        {
            tempTimeCap = 0;
            Time = 0;
        }

        private Command startCommand;
        private Command stopCommand;

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public Command StartCommand => startCommand ?? (startCommand = new Command(async () => {

            await MiniClockStartAsync();
        }));

        public Command StopCommand => stopCommand ?? (stopCommand = new Command(async () =>
        {
            // A running stopwatch is paused first, so its timer stops before the mini clock does.
            if (Status == STATUS.Started) await Pause();

            await MiniClockStopAsync();
        }));
    }
}
