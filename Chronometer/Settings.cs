/*
 * Model tree of the persisted user settings, each property mapped by JsonProperty to a snake_case
 * key in the settings file. Every setter stores the value and raises change notification through
 * the inherited NotifyPropertyChanged, even when the value is unchanged. Replacing a sub-object
 * raises a change on Settings, but edits inside a sub-object notify only that sub-object, so a
 * listener on Settings does not see them.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Chronometer
{
    public class Settings : BaseModel
    {
        #region "Fields"

        /// <summary>
        /// Backing fields start at type defaults: null for the sub-objects, and 0 or false for the
        /// rest. A file that lacks a key leaves these defaults in place.
        /// </summary>
        private Countdown _countdown;
        private VocalInstructions _vocalInstructions;
        private Clock _clock;
        private RoundCounter _roundsCounter;
        private Timer _timer;
        private Intervals _intervals;
        private int _executions;
        private bool _alreadyRated;
        private bool _hideShareDialog;
        #endregion

        #region "Properties"

        /// <summary>
        /// The key names are the file format: renaming one makes existing files load that value as
        /// its default, which is null for objects.
        /// </summary>
        [JsonProperty(PropertyName = "countdown")]
        public Countdown Countdown
        {
            get { return _countdown; }

            set
            {
                _countdown = value;
                // The string passed to NotifyPropertyChanged must match the property name exactly,
                // since bindings match on it.
                NotifyPropertyChanged("Countdown");
            }
        }

        [JsonProperty(PropertyName = "vocal_instructions")]
        public VocalInstructions VocalInstructions
        {
            get { return _vocalInstructions; }

            set
            {
                _vocalInstructions = value;
                NotifyPropertyChanged("VocalInstructions");
            }
        }

        /// <summary>
        /// Files written before this key existed load Clock and RoundsCounter as null; DataManager
        /// fills both after loading.
        /// </summary>
        [JsonProperty(PropertyName = "clock")]
        public Clock Clock
        {
            get { return _clock; }

            set
            {
                _clock = value;
                NotifyPropertyChanged("Clock");
            }
        }

        [JsonProperty(PropertyName = "rounds_counter")]
        public RoundCounter RoundsCounter
        {
            get { return _roundsCounter; }

            set
            {
                _roundsCounter = value;
                NotifyPropertyChanged("RoundsCounter");
            }
        }

        /// <summary>
        /// Inside namespace Chronometer, an unqualified Timer resolves to this class rather than
        /// any Timer brought in by a using directive.
        /// </summary>
        [JsonProperty(PropertyName = "timer")]
        public Timer Timer
        {
            get { return _timer; }

            set
            {
                _timer = value;
                NotifyPropertyChanged("Timer");
            }
        }

        [JsonProperty(PropertyName = "intervals")]
        public Intervals Intervals
        {
            get { return _intervals; }

            set
            {
                _intervals = value;
                NotifyPropertyChanged("Intervals");
            }
        }

        /// <summary>
        /// Incremented once per launch by the splash view model and saved straight away.
        /// </summary>
        [JsonProperty(PropertyName = "executions")]
        public int Executions
        {
            get { return _executions; }

            set
            {
                _executions = value;
                NotifyPropertyChanged("Executions");
            }
        }

        /// <summary>
        /// Both flags default to false in fresh settings.
        /// </summary>
        [JsonProperty(PropertyName = "already_rated")]
        public bool AlreadyRated
        {
            get { return _alreadyRated; }

            set
            {
                _alreadyRated = value;
                NotifyPropertyChanged("AlreadyRated");
            }
        }

        [JsonProperty(PropertyName = "hide_share_dialog")]
        public bool HideShareDialog
        {
            get { return _hideShareDialog; }

            set
            {
                _hideShareDialog = value;
                NotifyPropertyChanged("HideShareDialog");
            }
        }
        #endregion
    }

    /// <summary>
    /// Countdown before a run; fresh settings have it enabled with 10 seconds.
    /// </summary>
    public class Countdown : BaseModel
    {
        #region "Fields"
        private bool _enabled;
        private int _seconds;

        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets whether the countdown is enabled.
        /// </summary>
        /// <value>True if the countdown is enabled.</value>
        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled

        {
            get { return _enabled;  }

            set
            {
                _enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Gets or sets the quantity of seconds.
        /// </summary>
        /// <value>The quantity of seconds.</value>
        [JsonProperty(PropertyName = "seconds")]
        public int Seconds
        {
            // Any int is accepted, including zero or negative values; nothing here clamps it.
            get { return _seconds; }

            set
            {
                _seconds = value;
                NotifyPropertyChanged("Seconds");
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a single tick count, which is 0 in fresh settings.
    /// </summary>
    public class Timer : BaseModel
    {
        #region "Fields"
        private long _ticks;

        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the ticks.
        /// </summary>
        /// <value>The ticks.</value>
        [JsonProperty(PropertyName = "ticks")]
        public long Ticks
        {
            get { return _ticks; }

            set
            {
                _ticks = value;
                NotifyPropertyChanged("Ticks");
            }
        }
        #endregion
    }

    /// <summary>
    /// Interval workout setup. Fresh settings start every numeric field at 0 and RoundsUpOrDown at
    /// Down, while IntervalsOption is left unset and stays null until assigned.
    /// </summary>
    public class Intervals : BaseModel
    {
        #region "Fields"
        private long _workingTime;
        private long _restingTime;
        private int _roundsNumber;
        private UpOrDown _roundsUpOrDown;
        private string _intervalsOption;

        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the working time.
        /// </summary>
        /// <value>The working time.</value>
        [JsonProperty(PropertyName = "working_time")]
        public long WorkingTime
        {
            get { return _workingTime; }

            set
            {
                _workingTime = value;
                NotifyPropertyChanged("WorkingTime");
            }
        }

        /// <summary>
        /// Gets or sets the resting time.
        /// </summary>
        /// <value>The resting time.</value>
        [JsonProperty(PropertyName = "resting_time")]
        public long RestingTime
        {
            get { return _restingTime; }

            set
            {
                _restingTime = value;
                NotifyPropertyChanged("RestingTime");
            }
        }

        /// <summary>
        /// Gets or sets the rounds number.
        /// </summary>
        /// <value>The rounds number.</value>
        [JsonProperty(PropertyName = "rounds_number")]
        public int RoundsNumber
        {
            // An int with no range check; fresh settings store 0.
            get { return _roundsNumber; }

            set
            {
                _roundsNumber = value;
                NotifyPropertyChanged("RoundsNumber");
            }
        }

        /// <summary>
        /// Gets or sets the rounds direction.
        /// </summary>
        /// <value>The rounds direction.</value>
        [JsonProperty(PropertyName = "rounds_upordown")]
        public UpOrDown RoundsUpOrDown
        {
            get { return _roundsUpOrDown; }

            set
            {
                _roundsUpOrDown = value;
                NotifyPropertyChanged("RoundsUpOrDown");
            }
        }

        /// <summary>
        /// Gets or sets the intervals option {Custom or HIIT/Tabata}
        /// </summary>
        /// <value>The intervals option.</value>
        [JsonProperty(PropertyName = "intervals_option")]
        public string IntervalsOption
        {
            get { return _intervalsOption; }

            set
            {
                _intervalsOption = value;
                NotifyPropertyChanged("IntervalsOption");
            }
        }
        #endregion
    }
}
