/*
 * Runs a countdown timer whose length is built from increment buttons or reused from the last
 * saved duration, and it shows the remaining time in Time. TouchAsync shows a Status-dependent
 * popup. The increment buttons add to the pending duration in time and reopen the popup. Starting
 * saves the duration to the settings, and a one-second Device timer counts Time down toward the
 * end tick count. Pause stores the remaining ticks and Resume rebuilds end from them. StopAsync
 * cancels the timer by swapping the shared cancellation source, and Stop shares the result.
 */
using System;
using Xamarin.Forms;

namespace Chronometer
{
    public class TimerViewModel : BaseViewModel
    {
        public const string TEXT = "dn";

        /// <summary>
        /// Remaining duration captured at pause, which Resume uses to rebuild end.
        /// </summary>
        private long ticks;
        /// <summary>
        /// Pending duration chosen in the popup. The first timer tick turns it into end and then
        /// clears it, so later ticks skip that setup.
        /// </summary>
        private long time;

        public TimerViewModel()
        {
            Text = TEXT;
            cancellation = new System.Threading.CancellationTokenSource();
            miniClockCancellation = new System.Threading.CancellationTokenSource();
        }

        private async System.Threading.Tasks.Task StartAsync()
        {
            // Holds the source that StopAsync will cancel, because StopAsync replaces the field
            // with a fresh one.
            var cts = cancellation;

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Hack to cancel the timer
                if (cts.IsCancellationRequested) return false;

                if (Status == STATUS.Started && time > 0)
                {
                    // The target is now plus the duration plus 100 ms, and the countdown below is
                    // measured against it.
                    end = (DateTime.Now.AddTicks(time).AddMilliseconds(100)).Ticks;

                    Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                    Text = TEXT;
                    time = 0;

                    if (DataManager.Instance.Settings.Countdown.Enabled) Speak("Go", true);
                }

                // While the rounded remaining time is not negative, Time and the vocal instruction
                // are updated. On the first tick where it falls below zero, the timer stops itself
                // and shares the result.
                if (Utils.RoundTicks(end - DateTime.Now.Ticks) >= 0)
                {
                    Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                    DateTime timeStamp = new DateTime(Time);

                    IssueVocalInstruction(timeStamp);
                }
                else
                {
                    // A resumed run arrives here with time already zero, so only the end set by
                    // Resume drives it.
                    Stop();

                    return false;
                }

                if (App.Current.InBackground)
                {
                    string time = $"{Utils.TicksToTotalMinutes(Time):D2}:{Utils.TicksToTotalSeconds(Time):D2}";

                    DependencyService.Get<ILocalNotifications>().Show(time, "Timer", 1, true);
                }

                return true;
            });
        }

        public async System.Threading.Tasks.Task StopAsync()
        {
            if (cancellation != null)
            {
                // The old source is swapped out and cancelled in one exchange. The running
                // callback returns false on its next tick, and later starts capture the new
                // source.
                System.Threading.Interlocked.Exchange(ref cancellation, new System.Threading.CancellationTokenSource()).Cancel();
            }
            DependencyService.Get<IBackgrounding>().EndBackgroundTask();
        }

        public override async System.Threading.Tasks.Task TouchAsync()
        {
            string setOption = "Set";
            string plus10minOption = "+10 min";
            string plus1minOption = "+1 min";
            string plus10secOption = "+10 sec";
            string plus1secOption = "+1 sec";
            ACTION roundsCounterOption = ACTION.RoundsCounter;

            OptionsPopupPage popup = new OptionsPopupPage(ACTION.Timer, null, null);

            // Duration saved by the last "Set" start. A positive value enables the "Start last"
            // button, whose label includes that duration.
            var cachedticks = DataManager.Instance.Settings.Timer.Ticks;

            var tempTimeToText = Utils.TicksToTotalMinutes(Time).ToString("D2") + ":" + Utils.TicksToTotalSeconds(Time).ToString("D2");
            var longTimeToShow = Utils.TicksToHours(cachedticks).ToString("D2") + ":" + Utils.TicksToMinutes(cachedticks).ToString("D2") + ":" + Utils.TicksToTotalSeconds(cachedticks).ToString("D2");

            string startLastOption = "Start last";

            startLastOption = startLastOption + " (" + longTimeToShow + ")";

            if (Status == STATUS.Stopped)
            {
                if(cachedticks > 0)
                {
                    popup = new OptionsPopupPage($"Timer ({tempTimeToText})", startLastOption, null);
                    popup.AddButtons(true, setOption);
                    popup.AddButtons(false, plus10minOption, plus1minOption, plus10secOption, plus1secOption);
                }
                else
                {
                    popup = new OptionsPopupPage($"Timer ({tempTimeToText})", setOption, null, plus10minOption, plus1minOption, plus10secOption, plus1secOption);
                }
            }
            else if (Status == STATUS.Started)
            {
                popup = new OptionsPopupPage(ACTION.Timer, OPTION.Pause, OPTION.Stop);
            }
            else if (Status == STATUS.Paused)
            {
                popup = new OptionsPopupPage(ACTION.Timer, OPTION.Resume, OPTION.Stop);
            }

            popup.AddButtons(true, roundsCounterOption);

            var action = await popup.DisplayPopup();

            if (action == setOption)
            {
                // With no duration chosen, "Set" does nothing. Otherwise a confirm popup appears,
                // and the duration is saved as the new "Start last" value before the countdown
                // begins.
                if(time > 0)
                {
                    OptionsPopupPage popup2 = new OptionsPopupPage($"Timer ({tempTimeToText})", OPTION.Start, null);
                    var action2 = await popup2.DisplayPopup();
                    if (action2 == OPTION.Start)
                    {
                        DataManager.Instance.Settings.Timer.Ticks = time;
                        await DataManager.Instance.SaveSettingsAsync();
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
                }
            }
            else if (action == startLastOption)
            {
                OptionsPopupPage popup2 = new OptionsPopupPage(startLastOption, OPTION.Start, null);
                var action2 = await popup2.DisplayPopup();
                if (action2 == OPTION.Start)
                {
                    await CountdownStartAsync(async () =>
                    {
                        // The saved duration is loaded inside the callback, so the timer's first
                        // tick turns it into end.
                        time = cachedticks;
                        Status = STATUS.Started;

                        await StopActionsAsync(this);

                        DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
                        {
                            await StartAsync();
                        });
                    });
                }
            }
            else if (action == plus10minOption)
            {
                // A default DateTime has zero ticks, so this adds exactly 10 minutes of ticks.
                // Time previews the total, and the popup reopens recursively with the new title.
                time = time + new DateTime().AddMinutes(10).Ticks;

                Time = time;

                await TouchAsync();
            }
            else if (action == plus1minOption)
            {
                time = time + new DateTime().AddMinutes(1).Ticks;

                Time = time;

                await TouchAsync();
            }
            else if (action == plus10secOption)
            {
                time = time + new DateTime().AddSeconds(10).Ticks;

                Time = time;

                await TouchAsync();
            }
            else if (action == plus1secOption)
            {
                time = time + new DateTime().AddSeconds(1).Ticks;

                Time = time;

                await TouchAsync();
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
            else if (action == roundsCounterOption)
            {
                await RoundsCounterOptionsAsync();
            }
            else if (action == "Cancel")
            {
                // Cancelling while stopped discards the duration being built. Cancelling from the
                // pause or resume popup leaves the run untouched.
                if(Status == STATUS.Stopped) ResetOptions();
            }
        }

        private async System.Threading.Tasks.Task Pause()
        {
            Status = STATUS.Paused;

            // Stores the remaining time so that Resume can place end that far ahead of the new
            // now.
            ticks = Utils.RoundTicks(Time);

            await StopAsync();
        }

        private async System.Threading.Tasks.Task Stop()
        {
            // The shared message uses the saved duration, not the time remaining, so a timer
            // stopped early still reports its full length.
            long currentTimeInTicks = DataManager.Instance.Settings.Timer.Ticks;

            string time = $"{Utils.TicksToTotalMinutes(currentTimeInTicks):D2}'{Utils.TicksToTotalSeconds(currentTimeInTicks):D2}\"";
            
            // Clears end, the pending duration and the paused ticks, and sets Status to Stopped
            // before the timer is cancelled.
            ResetOptions();

            await StopAsync();

            string message = $"All the work you can do in {time}";

            if (Rounds > 0)
            {
                message += $". Rounds completed {Rounds}";
            }

            await ShareWorkoutAsync(message);
        }

        private async System.Threading.Tasks.Task Resume()
        {
            // Rebuilds end from the stored remaining ticks, with the same 100 ms margin as a fresh
            // start.
            end = (DateTime.Now.AddTicks(ticks).AddMilliseconds(100)).Ticks;

            Status = STATUS.Started;

            await StopActionsAsync(this);

            DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
            {
                await StartAsync();
            });
        }

        private void ResetOptions()
        {
            end = 0;
            time = 0;
            ticks = 0;
            Time = 0;
            Status = STATUS.Stopped;
        }

        private Command startCommand;
        private Command stopCommand;

        /// <summary>
        /// The command is created once and cached in the field.
        /// </summary>
        public Command StartCommand => startCommand ?? (startCommand = new Command(async () => {

            await MiniClockStartAsync();
        }));

        public Command StopCommand => stopCommand ?? (stopCommand = new Command(async () =>
        {
            // A running timer is paused first, so its remaining time is kept before the mini clock
            // stops.
            if (Status == STATUS.Started) await Pause();

            await MiniClockStopAsync();
        }));
    }
}
