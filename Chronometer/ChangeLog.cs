/*
 * Holds one change-log entry that Json.NET reads from the lowercase keys version, build and
 * changes. Each setter raises a change notification through BaseModel, so bound views refresh.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Chronometer
{
    public class ChangeLog : BaseModel
    {
        private string _version;
        private int _build;
        private List<string> _changes;

        [JsonProperty(PropertyName = "version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; NotifyPropertyChanged("Version"); }
        }

        [JsonProperty(PropertyName = "build")]
        public int Build
        {
            get { return _build; }
            set { _build = value; NotifyPropertyChanged("Build"); }
        }

        [JsonProperty(PropertyName = "changes")]
        public List<string> Changes
        {
            get { return _changes; }
            // Notification fires only when the whole list is replaced; adding items to the
            // existing List raises nothing, so bindings miss those edits.
            set { _changes = value; NotifyPropertyChanged("Changes"); }
        }
    }
}
