/*
 * Drives an interval-training timer. A chain of popups collects a preset or custom work time, rest
 * time and round count, saves them as settings, and then runs one-second timers that alternate
 * work and rest phases, speak cues and update Time and Text. TouchAsync is the single entry point
 * and branches on Status and optionSelected; the Ask methods chain into each other and then back
 * into TouchAsync. StartAsync counts rounds down through cycles, while StartUpAsync counts them up
 * with no fixed end, and each re-arms itself at every phase change. Pause, Resume and Stop share
 * end, ticks and the cancellation source, which StopAsync swaps out to halt the running timer.
 */
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public class IntervalsViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Working time being edited in the popups, in ticks. It survives each re-shown popup, so
        /// repeated +10 min or +1 sec presses add up, and only ResetOptions sets it back to zero.
        /// </summary>
        long tempWorkingTime = 0;
        /// <summary>
        /// Resting time being edited, in ticks; it adds up across popups just like tempWorkingTime.
        /// </summary>
        long tempRestingTime = 0;
        /// <summary>
        /// Round count being edited with +1 and -1; it becomes roundsNumber only when it is
        /// positive at Set.
        /// </summary>
        int tempRoundsNumber = 0;

        /// <summary>
        /// Committed length of one work phase in ticks, set by a preset, the saved settings or
        /// AskForWorkingTime; a workout cannot start unless it is positive.
        /// </summary>
        long workingTime = 0;
        /// <summary>
        /// Committed rest length in ticks; zero is allowed and makes both timer loops go from one
        /// work phase straight into the next.
        /// </summary>
        long restingTime = 0;
        /// <summary>
        /// For a countdown it holds the rounds left, and StartAsync lowers it after each rest slot;
        /// for counting up it is reset to zero at start and raised at each phase end.
        /// </summary>
        int roundsNumber = 0;

        /// <summary>
        /// Total phases of a countdown workout, roundsNumber * 2 - 1, kept so StartAsync can
        /// recognise the first work phase.
        /// </summary>
        int totalCycles = 0;
        /// <summary>
        /// Phases still to run in a countdown; an even value when a phase ends means a rest slot
        /// comes next.
        /// </summary>
        int cycles = 0;
        /// <summary>
        /// Up runs StartUpAsync with no round limit (the Death by preset); Down runs StartAsync
        /// with a fixed round count.
        /// </summary>
        UpOrDown roundsUpOrDown = UpOrDown.Down;

        /// <summary>
        /// Label of the chosen workout, used as popup title, notification body, saved setting and
        /// shared summary.
        /// </summary>
        string intervalsOption = "";
        /// <summary>
        /// False until a menu choice is made; TouchAsync shows the workout menu while it is false
        /// and the Start popup once it is true.
        /// </summary>
        bool optionSelected = false;

        /// <summary>
        /// Rounded remaining time captured by Pause, from which Resume rebuilds end.
        /// </summary>
        long ticks = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Both cancellation sources exist from construction, so the first StopAsync and the first
        /// timer start always have a source to read; IN is the idle label that ResetOptions also
        /// restores.
        /// </summary>
        public IntervalsViewModel()
        {
            Text = "IN";

            cancellation = new CancellationTokenSource();
            miniClockCancellation = new CancellationTokenSource();
        }
        #endregion

        #region Methods

        // Start Up the count up
        async Task StartUpAsync()
        {
            // Cache cancellation into cts just in case another StartTimer
            // has already run and swapped cancellation for a new source
            var cts = cancellation;

            // The callback runs every second; returning true repeats it and returning false ends
            // this timer, so at a phase change this timer ends and the recursive call below
            // registers its replacement.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // True once StopAsync has cancelled the source captured for this timer, which ends
                // the timer on its next tick.
                if (cts.IsCancellationRequested)
                {
                    return false;
                }

                // Countup finished
                if (Utils.RoundTicks(end - DateTime.Now.Ticks) > 0)
                {
                    // Time carries the remaining ticks of the current phase for the display.
                    Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                    // new DateTime(ticks) counts from year 1 at midnight, so its time of day
                    // equals the remaining duration for any phase shorter than a day.
                    var time = new DateTime(Time);

                    IssueVocalInstruction(time);
                }
                else
                {
                    // A phase just ended, so the round count goes up by one on every expiry.
                    roundsNumber++;

                    // The Death by preset sets restingTime to zero, so there each expiry goes
                    // straight into the next one-minute work round.
                    if (restingTime > 0)
                    {
                        Text = "rt";
                        end = DateTime.Now.AddTicks(restingTime).AddMilliseconds(1).Ticks;
                        Speak("Rest!", true);
                    }
                    else
                    {
                        Text = roundsNumber.ToString("D2");
                        end = DateTime.Now.AddTicks(workingTime).AddMilliseconds(1).Ticks;
                        Speak("Round " + roundsNumber.ToString(), true);
                    }

                    // Refreshed at once so the display shows the new phase's full length instead
                    // of waiting for the next tick.
                    Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                    Status = STATUS.Started;

                    // Recursive call
                    StartUpAsync();

                    // Ends this timer; the recursive call has already started a new one, which
                    // reads cancellation again.
                    return false;
                }

                // While the app is in the background, every tick refreshes a local notification
                // with the phase label and the remaining minutes and seconds.
                if (App.Current.InBackground)
                {
                    string latestTime = $"{Utils.TicksToTotalMinutes(Time):D2}:{Utils.TicksToTotalSeconds(Time):D2}";
                    DependencyService.Get<ILocalNotifications>().Show($"{Text} {latestTime}", intervalsOption, 1, true);
                }


                return true;
            });
        }

        // Start the countdown
        async Task StartAsync()
        {
            // Cache cancellation into cts just in case another StartTimer
            // has already run and swapped cancellation for a new source
            var cts = cancellation;

            // Same one-second timer pattern as StartUpAsync: true repeats it, false ends it, and
            // the recursive call below replaces it at each phase change.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }

                // Countdown finished
                if (Utils.RoundTicks(end - DateTime.Now.Ticks) > 0)
                {
                    Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                    var time = new DateTime(Time);

                    IssueVocalInstruction(time);
                }
                else
                {
                    // Phases remain while cycles is positive. Trace for 3 rounds with rest: cycles
                    // 5 to 4 gives work 03, 4 to 3 gives rest, 3 to 2 gives work 02, 2 to 1 gives
                    // rest, 1 to 0 gives work 01, and at 0 the workout finishes.
                    if (cycles > 0)
                    {
                        // An even count after a work phase starts a rest slot and lowers
                        // roundsNumber, so the next work phase shows the rounds still left.
                        if (cycles % 2 == 0 && restingTime > 0)
                        {
                            cycles--;
                            roundsNumber--;

                            Text = "rt";
                            end = DateTime.Now.AddTicks(restingTime).AddMilliseconds(1).Ticks;
                            Speak("Rest!", true);
                        }
                        else
                        {
							// With no rest configured the rest slot is used up here as well, so
							// for 3 rounds cycles goes 5 to 4, then 4 to 3 to 2, then 2 to 1 to 0,
							// giving three work phases back to back.
							if (cycles % 2 == 0)
							{
								cycles--;
								roundsNumber--;
							}

							cycles--;

                            // Shows the rounds left as two digits, for example 08 for the first
                            // Tabata round.
                            Text = roundsNumber.ToString("D2");
                            end = DateTime.Now.AddTicks(workingTime).AddMilliseconds(1).Ticks;

                            // Only true for the very first work phase: the workout starts with
                            // cycles at totalCycles, and it was decremented just above.
                            if (cycles == totalCycles - 1)
                            {
                                Speak("Go!", true);
                            }

                            // Spoken after Go! on the first phase; when one round is left the
                            // last-round cue is spoken instead.
                            if (roundsNumber > 1)
                            {
                                Speak(roundsNumber.ToString() + " rounds left", true);
                            }
                            else
                            {
                                Speak("This is the last round", true);
                            }
                        }

                        // Refreshed at once so the new phase's full length shows without waiting a
                        // second.
                        Time = Utils.RoundTicks(end - DateTime.Now.Ticks);

                        Status = STATUS.Started;

                        // Recursive call
                        StartAsync();

                        return false;
                    }
                    else
                    {
                        // cycles reached zero after the final work phase, so Stop resets
                        // everything and shares the workout summary.
                        Text = "00";
                        Speak("Finish!", true);

                        Stop();

                        return false;
                    }
                }

                if (App.Current.InBackground)
                {
                    string latestTime = $"{Utils.TicksToTotalMinutes(Time):D2}:{Utils.TicksToTotalSeconds(Time):D2}";
                    DependencyService.Get<ILocalNotifications>().Show($"{Text} {latestTime}", intervalsOption, 1, true);
                }


                return true;
            });
        }

        /// <summary>
        /// Interlocked.Exchange installs a fresh source before cancelling the old one. Timers that
        /// captured the old source stop on their next tick, and any later start captures the new,
        /// uncancelled one. The background task is ended after the timers have been told to stop.
        /// </summary>
        public async Task StopAsync()
        {
            if (cancellation != null)
                Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();

            DependencyService.Get<IBackgrounding>().EndBackgroundTask();
        }

        /// <summary>
        /// Returns to the idle state by clearing edited and committed values, the counters, the
        /// label and optionSelected, so the next touch shows the workout menu again; it changes
        /// neither Status nor the timers.
        /// </summary>
        void ResetOptions()
        {
            tempWorkingTime = 0;
            tempRestingTime = 0;
            tempRoundsNumber = 0;
            workingTime = 0;
            restingTime = 0;
            roundsNumber = 0;
            totalCycles = 0;
            cycles = 0;
            roundsUpOrDown = UpOrDown.Down;
            intervalsOption = string.Empty;
            optionSelected = false;
            Time = 0;
            Text = "IN";
        }

        /// <summary>
        /// Each add button grows tempWorkingTime and shows this popup again, with the running total
        /// in its title. Set with a positive value commits it and moves on to AskForRestingTime,
        /// Set with zero asks again, and Cancel resets everything. Each step awaits the next popup,
        /// so the whole chain completes only when the last popup does.
        /// </summary>
        public async Task AskForWorkingTime()
        {
            var add10minOption = "+10 min";
            var add1minOption = "+1 min";
            var add10secOption = "+10 sec";
            var add1secOption = "+1 sec";

            // Shows the value being edited on the main clock while the popup is open.
            Time = tempWorkingTime;

            string tempTimeString = Utils.TicksToTotalMinutes(tempWorkingTime).ToString("D2") + ":" + Utils.TicksToTotalSeconds(tempWorkingTime).ToString("D2");
            var optionsPopupPage = new OptionsPopupPage("Working time (" + tempTimeString + ")", "Set",
                                                        null, new string[] { add10minOption, add1minOption, add10secOption, add1secOption });
            string pickedOption = await optionsPopupPage.DisplayPopup();

            if (pickedOption == "Set")
            {
                if (tempWorkingTime > 0)
                {
                    workingTime = tempWorkingTime;

                    await AskForRestingTime();
                }
                else
                {
                    await AskForWorkingTime();
                }
            }
            else if (pickedOption == add10minOption)
            {
                // new DateTime() is tick zero, so this adds exactly 10 minutes in ticks: 600 s
                // times 10,000,000 ticks per second gives 6,000,000,000.
                tempWorkingTime += (new DateTime()).AddMinutes(10).Ticks;
                Time = tempWorkingTime;

                await AskForWorkingTime();
            }
            else if (pickedOption == add1minOption)
            {
                tempWorkingTime += (new DateTime()).AddMinutes(1).Ticks;
                Time = tempWorkingTime;

                await AskForWorkingTime();
            }
            else if (pickedOption == add10secOption)
            {
                tempWorkingTime += (new DateTime()).AddSeconds(10).Ticks;
                Time = tempWorkingTime;

                await AskForWorkingTime();
            }
            else if (pickedOption == add1secOption)
            {
                tempWorkingTime += (new DateTime()).AddSeconds(1).Ticks;
                Time = tempWorkingTime;

                await AskForWorkingTime();
            }
            else if (pickedOption == "Cancel")
            {
                ResetOptions();
            }
        }

        /// <summary>
        /// Same editing loop as AskForWorkingTime, but Set accepts zero, which gives a workout with
        /// no rest phases, and then moves on to AskForRoundsNumber.
        /// </summary>
        public async Task AskForRestingTime()
        {
            var add10minOption = "+10 min";
            var add1minOption = "+1 min";
            var add10secOption = "+10 sec";
            var add1secOption = "+1 sec";

            Time = tempRestingTime;

            string tempTimeString = Utils.TicksToTotalMinutes(tempRestingTime).ToString("D2") + ":" + Utils.TicksToTotalSeconds(tempRestingTime).ToString("D2");
            var optionsPopupPage = new OptionsPopupPage("Resting time (" + tempTimeString + ")", "Set",
                                                        null, new string[] { add10minOption, add1minOption, add10secOption, add1secOption });
            string pickedOption = await optionsPopupPage.DisplayPopup();

            if (pickedOption == "Set")
            {
                restingTime = tempRestingTime;

                await AskForRoundsNumber();
            }
            else if (pickedOption == add10minOption)
            {
                tempRestingTime += (new DateTime()).AddMinutes(10).Ticks;
                Time = tempRestingTime;

                await AskForRestingTime();
            }
            else if (pickedOption == add1minOption)
            {
                tempRestingTime += (new DateTime()).AddMinutes(1).Ticks;
                Time = tempRestingTime;

                await AskForRestingTime();
            }
            else if (pickedOption == add10secOption)
            {
                tempRestingTime += (new DateTime()).AddSeconds(10).Ticks;
                Time = tempRestingTime;

                await AskForRestingTime();
            }
            else if (pickedOption == add1secOption)
            {
                tempRestingTime += (new DateTime()).AddSeconds(1).Ticks;
                Time = tempRestingTime;

                await AskForRestingTime();
            }
            else if (pickedOption == "Cancel")
            {
                ResetOptions();
            }
        }

        /// <summary>
        /// Edits the round count with +1 and -1. Set accepts only a positive count, commits it and
        /// returns to TouchAsync, which now shows the Start popup because optionSelected is already
        /// true.
        /// </summary>
        public async Task AskForRoundsNumber()
        {
            // Clears the main clock, which showed an edited time during the earlier popups.
            Time = 0;

            var add1roundOption = "+1 round";
            var substract1roundOption = "-1 round";

            var optionsPopupPage = new OptionsPopupPage("Number of rounds (" + tempRoundsNumber.ToString() + ")", "Set",
                                                        null, new string[] { add1roundOption, substract1roundOption });
            var pickedOption = await optionsPopupPage.DisplayPopup();

            if (pickedOption == "Set")
            {
                if (tempRoundsNumber > 0)
                {
                    roundsNumber = tempRoundsNumber;

                    await TouchAsync();
                }
                else
                {
                    await AskForRoundsNumber();
                }

            }
            else if (pickedOption == add1roundOption)
            {
                tempRoundsNumber++;

                await AskForRoundsNumber();
            }
            else if (pickedOption == substract1roundOption)
            {
                tempRoundsNumber--;

                await AskForRoundsNumber();
            }
            else if (pickedOption == "Cancel")
            {
                ResetOptions();
            }
        }

        /// <summary>
        /// Handles every tap. While stopped it first offers the workout menu and then a Start
        /// popup; while running it offers Pause or Stop, and while paused it offers Resume or Stop.
        /// Preset choices set the values and call back into this method to reach the Start popup.
        /// </summary>
        public override async Task TouchAsync()
        {
            var customintervalsOption = "Custom intervals";
            var tabataOption = "Tabata";
            var fightgonebadOption = "Fight gone bad";
            var emomOption = "EMOM";
            var deathbyOption = "Death by";

            if (Status == STATUS.Stopped)
            {
                if (!optionSelected)
                {
                    // These are the values saved when the last workout was started.
                    long cachedWorking = DataManager.Instance.Settings.Intervals.WorkingTime;
                    long cachedResting = DataManager.Instance.Settings.Intervals.RestingTime;
                    int cachedRounds = DataManager.Instance.Settings.Intervals.RoundsNumber;
                    UpOrDown cachedUpOrDown = DataManager.Instance.Settings.Intervals.RoundsUpOrDown;
                    string cachedOption = DataManager.Instance.Settings.Intervals.IntervalsOption;
                    var cachedOptionText = string.Empty;

                    string pickedOption = "";
                    OptionsPopupPage optionsPopupPage;

                    // The Last button is offered only when the saved values pass the same check
                    // that starting a workout applies.
                    if (cachedOption != string.Empty && cachedWorking > 0)
                    {
                        if (cachedRounds > 0 || cachedUpOrDown == UpOrDown.Up)
                        {
                            if (cachedOption == customintervalsOption)
                            {
                                cachedOptionText = "Last: custom (" +
                                                   Utils.TicksToTotalMinutes(cachedWorking).ToString("D2") + ":" + Utils.TicksToTotalSeconds(cachedWorking).ToString("D2") + "-" +
                                                   Utils.TicksToTotalMinutes(cachedResting).ToString("D2") + ":" + Utils.TicksToTotalSeconds(cachedResting).ToString("D2") +
                                                   " " + cachedRounds.ToString("D") + ")";
                            }
                            else if (cachedOption == emomOption)
                            {
                                cachedOptionText = "Last: " + cachedOption + " (" + cachedRounds.ToString("D") + " rounds)";
                            }
                            else
                            {
                                cachedOptionText = "Last: " + cachedOption;
                            }

                            optionsPopupPage = new OptionsPopupPage("Intervals", cachedOptionText,
                                                                    null, new string[] { });
                            optionsPopupPage.AddButtons(true, customintervalsOption, tabataOption, fightgonebadOption, emomOption, deathbyOption);

                            pickedOption = await optionsPopupPage.DisplayPopup();
                        }
                        else
                        {
                            optionsPopupPage = new OptionsPopupPage("Intervals", null,
                                                                    null, new string[] { });
                            optionsPopupPage.AddButtons(true, customintervalsOption, tabataOption, fightgonebadOption, emomOption, deathbyOption);

                            pickedOption = await optionsPopupPage.DisplayPopup();
                        }
                    }
                    else
                    {
                        optionsPopupPage = new OptionsPopupPage("Intervals", null,
                                                                null, new string[] { });
                        optionsPopupPage.AddButtons(true, customintervalsOption, tabataOption, fightgonebadOption, emomOption, deathbyOption);

                        pickedOption = await optionsPopupPage.DisplayPopup();
                    }

                    // Any choice other than Cancel is recorded, including the Last label, which
                    // the saved-settings branch then replaces with the saved name.
                    if (pickedOption != "Cancel")
                    {
                        optionSelected = true;
                        intervalsOption = pickedOption;
                    }

                    // Custom option
                    if (pickedOption == customintervalsOption)
                    {
                        // Custom values come from the popup chain, which ends by calling
                        // TouchAsync.
                        await AskForWorkingTime();
                    }
                    else if (pickedOption == cachedOptionText)
                    {
                        workingTime = cachedWorking;
                        restingTime = cachedResting;
                        roundsNumber = cachedRounds;
                        // A direction read back from the settings file is neither Up nor Down,
                        // so it is restored from its bool value.
                        roundsUpOrDown = cachedUpOrDown ? UpOrDown.Up : UpOrDown.Down;
                        // Restores the saved label, which already carries any suffix added before
                        // saving, so the suffix step before the Start popup finds no exact match
                        // and leaves it unchanged.
                        intervalsOption = cachedOption;

                        await TouchAsync();
                    }
                    else if (pickedOption == tabataOption)
                    {
                        // Tabata: 20 s of work, 10 s of rest, 8 rounds.
                        workingTime = (new DateTime()).AddSeconds(20).Ticks;
                        restingTime = (new DateTime()).AddSeconds(10).Ticks;
                        roundsNumber = 8;

                        await TouchAsync();
                    }
                    else if (pickedOption == fightgonebadOption)
                    {
                        // Fight gone bad: 5 min of work, 1 min of rest, 3 rounds.
                        workingTime = (new DateTime()).AddMinutes(5).Ticks;
                        restingTime = (new DateTime()).AddMinutes(1).Ticks;
                        roundsNumber = 3;

                        await TouchAsync();
                    }
                    else if (pickedOption == emomOption)
                    {
                        // EMOM: 1 min per round with no rest; the round count is asked for next.
                        workingTime = (new DateTime()).AddMinutes(1).Ticks;
                        restingTime = (new DateTime()).AddMinutes(0).Ticks;

                        await AskForRoundsNumber();
                    }
                    else if (pickedOption == deathbyOption)
                    {
                        workingTime = (new DateTime()).AddMinutes(1).Ticks;
                        restingTime = (new DateTime()).AddMinutes(0).Ticks;
                        // Death by: 1 min rounds counted up with no fixed end, so roundsNumber may
                        // stay zero.
                        roundsUpOrDown = UpOrDown.Up;

                        await TouchAsync();
                    }
                    else if (pickedOption == "Cancel")
                    {
                        ResetOptions();
                    }
                }
                else
                {
                    // Custom and EMOM labels get their settings appended before they are displayed
                    // and saved.
                    if (intervalsOption == customintervalsOption)
                    {
                        intervalsOption +=  " (" + 
                                            Utils.TicksToTotalMinutes(workingTime).ToString("D2") + ":" + Utils.TicksToTotalSeconds(workingTime).ToString("D2") + "-" + 
                                            Utils.TicksToTotalMinutes(restingTime).ToString("D2") + ":" + Utils.TicksToTotalSeconds(restingTime).ToString("D2") + " " +
                                            roundsNumber.ToString("D") + ")";
                    }
                    else if (intervalsOption == emomOption)
                    {
                        intervalsOption += " (" + roundsNumber.ToString("D") + " rounds)";
                    }

                    var optionsPopupPage = new OptionsPopupPage(intervalsOption, OPTION.Start,
                                                                null, new string[] { });
                    string pickedOption = await optionsPopupPage.DisplayPopup();

                    if (pickedOption == OPTION.Start)
                    {
                        // Start does nothing unless there is a label, a positive working time, and
                        // either a positive round count or counting up.
                        if (intervalsOption != string.Empty && workingTime > 0 && (roundsNumber > 0 || roundsUpOrDown == UpOrDown.Up))
                        {
                            // Saved before the workout runs, so the next menu offers these values
                            // as its Last button.
                            DataManager.Instance.Settings.Intervals.WorkingTime = workingTime;
                            DataManager.Instance.Settings.Intervals.RestingTime = restingTime;
                            DataManager.Instance.Settings.Intervals.RoundsNumber = roundsNumber;
                            DataManager.Instance.Settings.Intervals.RoundsUpOrDown = roundsUpOrDown;
                            DataManager.Instance.Settings.Intervals.IntervalsOption = intervalsOption;
                            await DataManager.Instance.SaveSettingsAsync();

                            if (roundsUpOrDown == UpOrDown.Down)
                            {
                                await CountdownStartAsync(async () =>
                                {
                                    // Each round is a work phase, and every round but the last is
                                    // followed by a rest slot, so 8 rounds give 15 cycles.
                                    totalCycles = roundsNumber * 2 - 1;
                                    cycles = totalCycles;

                                    // If first rounds, start after a delay of 5s, so the app will notify that the countdown
                                    // has finish, otherwise the user has to go back to the app to make the round count-down start
                                    await StopActionsAsync(this);

                                    DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
                                    {
                                        await StartAsync();
                                    });
                                });
                            }
                            else if (roundsUpOrDown == UpOrDown.Up)
                            {
                                await CountdownStartAsync(async () =>
                                {
                                    // Counting up starts from zero rounds; each phase end then
                                    // adds one.
                                    roundsNumber = 0;
                                    totalCycles = 0;
                                    cycles = 0;

                                    // If first rounds, start after a delay of 5s, so the app will notify that the countdown
                                    // has finish, otherwise the user has to go back to the app to make the round count-down start
                                    await StopActionsAsync(this);

                                    DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
                                    {
                                        await StartUpAsync();
                                    });
                                });
                            }
                        }
                    }
                    else if (pickedOption == "Cancel")
                    {
                        ResetOptions();
                    }
                }
            }
            else if (Status == STATUS.Started)
            {
                // Running workouts offer only Pause or Stop; any other result leaves the timer
                // running.
                var optionsPopupPage = new OptionsPopupPage(intervalsOption, OPTION.Pause, OPTION.Stop,
                                                                                        new string[] { });
                string pickedOption = await optionsPopupPage.DisplayPopup();

                if (pickedOption == OPTION.Pause)
                {
                    await Pause();
                }
                else if (pickedOption == OPTION.Stop)
                {
                    await Stop();
                }
            }
            else if (Status == STATUS.Paused)
            {
                var optionsPopupPage = new OptionsPopupPage(intervalsOption, OPTION.Resume, OPTION.Stop,
                                                                                        new string[] { });
                string pickedOption = await optionsPopupPage.DisplayPopup();

                if (pickedOption == OPTION.Resume)
                {
                    await Resume();
                }
                else if (pickedOption == OPTION.Stop)
                {
                    await Stop();
                }
            }
        }

        /// <summary>
        /// Records the rounded remaining time before cancelling the timer so Resume can rebuild the
        /// phase end; cycles and roundsNumber stay as they are.
        /// </summary>
        async Task Pause()
        {
            Status = STATUS.Paused;
            ticks = Utils.RoundTicks(Time);
            
            await StopAsync();
        }

        /// <summary>
        /// The summary text is built before ResetOptions clears the label and round count; when
        /// counting up it adds the rounds reached.
        /// </summary>
        async Task Stop()
        {
            string text = intervalsOption;
            if (roundsUpOrDown == UpOrDown.Up)
            {
                text += $" {roundsNumber} rounds";
            }

            // end is cleared so no old phase end is left over for the next start.
            end = 0;
            ResetOptions();
            Time = 0;
            Status = STATUS.Stopped;

            await StopAsync();

            {
                // Share intervals workout
                string workout = $"Intervals workout: {text}";

                await ShareWorkoutAsync(workout);
            }
        }

        /// <summary>
        /// Rebuilds end from the ticks saved at Pause plus 100 ms and restarts the timer loop that
        /// matches the direction, continuing the same phase with the counters Pause left in place.
        /// </summary>
        async Task Resume()
        {
            // Reset countdown
            end = DateTime.Now.AddTicks(ticks).AddMilliseconds(100).Ticks;
            Status = STATUS.Started;

            // If first round, start after a delay of 5s, so the app will notify that the countdown
            // has finish, otherwise the user has to go back to the app to make the round count-down start
            await StopActionsAsync(this);

            // Start countdown timers
            DependencyService.Get<IBackgrounding>().BeginBackgroundTask(async () =>
            {
                if (roundsUpOrDown == UpOrDown.Up)
                {
                    await StartUpAsync();
                }
                else
                {
                    await StartAsync();
                }
            });
        }
        #endregion

        #region Commands

        Command startCommand;
        /// <summary>
        /// Created on first access and cached afterwards; it runs MiniClockStartAsync.
        /// </summary>
        public Command StartCommand
        {
            get
            {
                return startCommand ??
                    (startCommand = new Command(async () =>
                    {
                        await MiniClockStartAsync();
                    }));
            }
        }

        Command stopCommand;
        /// <summary>
        /// Pausing a running workout first stores its remaining time in ticks, so a later Resume
        /// can continue it after MiniClockStopAsync.
        /// </summary>
        public Command StopCommand
        {
            get
            {
                return stopCommand ??
                    (stopCommand = new Command(async () =>
                    {
                        if (Status == STATUS.Started)
                        {
                            await Pause();
                        }

                        await MiniClockStopAsync();
                    }));
            }
        }
        #endregion
    }
}
