/*
 * Round counter settings: whether it is enabled and whether its help stays hidden. They are stored
 * under the JSON keys enable and dont_show_help_again, and bindings are notified on each change.
 */
using Newtonsoft.Json;

namespace Chronometer
{
    public class RoundCounter : BaseModel
    {
        private bool _enable;
        private bool _dontShowHelpAgain;

        [JsonProperty(PropertyName = "enable")]
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; NotifyPropertyChanged("Enable"); }
        }

        [JsonProperty(PropertyName = "dont_show_help_again")]
        public bool DontShowHelpAgain
        {
            get { return _dontShowHelpAgain; }
            set { _dontShowHelpAgain = value; NotifyPropertyChanged("DontShowHelpAgain"); }
        }


    }
}
