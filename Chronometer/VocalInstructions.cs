/*
 * Stores whether vocal instructions are on, under the JSON key enabled, and notifies bindings when
 * set.
 */
using Newtonsoft.Json;

namespace Chronometer
{
    public class VocalInstructions : BaseModel
    {
        private bool _enabled;

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; NotifyPropertyChanged("Enabled"); }
        }

    }
}
