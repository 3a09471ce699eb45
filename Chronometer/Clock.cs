/*
 * Stores whether the clock is shown, under the JSON key visible, and notifies bindings when set.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Chronometer
{
    public class Clock : BaseModel
    {
        private bool _visible;

        [JsonProperty(PropertyName = "visible")]
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; NotifyPropertyChanged("Visible"); }
        }
    }
}
