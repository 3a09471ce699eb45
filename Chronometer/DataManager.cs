/*
 * Process-wide store for settings, notes and a round count, reached through the lazily created
 * Instance and persisted as indented JSON through the platform IFiles service. Loads run the read
 * and the Json.NET deserialization on a thread-pool task and replace the in-memory object. Saves
 * serialize whatever is held, so Settings and Notes stay null until their load completes. A
 * settings load falls back to built-in defaults when the file yields null, and in both cases fills
 * in sub-objects that older files lack.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public class DataManager
    {
        #region "Fields"

        private static DataManager _instance;

        public Settings Settings;
        public List<Note> Notes;

        /// <summary>
        /// Held in memory only; neither save method writes it.
        /// </summary>
        public int Rounds;

        #endregion

        #region "Constructors"

        public DataManager()
        {
            this.Rounds = 0;
        }

        #endregion

        #region "Properties"

        public static DataManager Instance
        {
            get
            {
                return _instance ?? (_instance = new DataManager());
            }
        }
        #endregion

        #region "Methods"

        #region "Settings"

        public async Task GetSettingsAsync()
        {
            await Task.Run(() =>
            {
                // Settings and notes each have their own file, and the save methods use the same
                // names, so a load reads back what was last written.
                var jsonData = DependencyService.Get<IFiles>().LoadText("chronofitness_settings.json");
                var settings = JsonConvert.DeserializeObject<Settings>(jsonData);
                // A null result falls back to the defaults below: an enabled 10-second countdown,
                // vocal instructions on, the clock visible, and a zeroed timer and intervals
                // counting down.
                if (settings != null)
                {
                    Settings = settings;
                }
                else
                {
                    // Initialize settings (defaults)
                    Settings = new Settings()
                    {
                        Countdown = new Countdown()
                        {
                            Enabled = true,
                            Seconds = 10
                        },

                        VocalInstructions = new VocalInstructions()
                        {
                            Enabled = true
                        },

                        Clock = new Clock()
                        {
                            Visible = true
                        },
                      
                        RoundsCounter = new RoundCounter()
                        {
                            Enable = false
                        },

                        Timer = new Timer()
                        {
                            Ticks = 0
                        },

                        Intervals = new Intervals()
                        {
                            WorkingTime = 0,
                            RestingTime = 0,
                            RoundsNumber = 0,
                            RoundsUpOrDown = UpOrDown.Down
                        },

                        Executions = 0,

                        AlreadyRated = false,
                        HideShareDialog = false
                    };
                }

                //Patch for add new "clock" property (after version 1.0)
                if (this.Settings.Clock == null)
                {
                    // These patches run for loaded files as well as for defaults, so after the
                    // load Clock and RoundsCounter are never null and callers can dereference them
                    // without checks.
                    this.Settings.Clock = new Clock()
                    {
                        Visible = true
                    };
                }

                //Patch for add new "roundsCounter" property (after version 1.0)
                if (this.Settings.RoundsCounter == null)
                {
                    this.Settings.RoundsCounter = new RoundCounter()
                    {
                        Enable = false,
                        DontShowHelpAgain = false
                    };
                }
            });            
        }

        /// <summary>
        /// Does nothing before a load has set Settings. The write runs synchronously on the calling
        /// thread.
        /// </summary>
        public async Task SaveSettingsAsync()
        {
            if (this.Settings != null)
            {
                var jsonDataToSave = JsonConvert.SerializeObject(this.Settings, Formatting.Indented);
                DependencyService.Get<IFiles>().SaveText("chronofitness_settings.json", jsonDataToSave);
            }
        }
        #endregion

        #region "Notes"

        public async Task GetNotesAsync()
        {
            await Task.Run(() =>
            {
                var jsonData = DependencyService.Get<IFiles>().LoadText("chronofitness_notes.json");
                var notes = JsonConvert.DeserializeObject<List<Note>>(jsonData);
                if (notes != null)
                {
                    // Otherwise Notes becomes an empty list, so after a load it is non-null even
                    // when no notes are stored.
                    Notes = notes;
                    return;
                }

                Notes = new List<Note>();
            });
        }

        public async Task SaveNotesAsync()
        {
            if (Notes != null)
            {
                var jsonDataToSave = JsonConvert.SerializeObject(Notes, Formatting.Indented);
                DependencyService.Get<IFiles>().SaveText("chronofitness_notes.json", jsonDataToSave);
            }
        }
        #endregion

        #endregion
    }
}
