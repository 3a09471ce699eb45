/*
 * A note with a title, details and creation time, serialized by Json.NET under lowercase keys.
 * Every setter raises a change notification through BaseModel.
 */
using System;
using Newtonsoft.Json;

namespace Chronometer
{
    public class Note : BaseModel
    {
        private string _title;
        private string _details;
        /// <summary>
        /// Stays DateTime.MinValue until it is assigned, so an unset note serializes that value.
        /// </summary>
        private DateTime _createdAt;

        [JsonProperty(PropertyName = "title")]
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }

        [JsonProperty(PropertyName = "details")]
        public string Details
        {
            get { return _details; }
            set { _details = value; NotifyPropertyChanged("Details"); }
        }

        /// <summary>
        /// Stored under "created_at"; the key is what persisted data depends on.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedAt
        {
            get { return _createdAt; }
            set { _createdAt = value; NotifyPropertyChanged("CreatedAt"); }
        }
            
    }
}
