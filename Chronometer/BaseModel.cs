/*
 * Base for stored models: an id and a creation value, each setter raising a change notification
 * named after its property so bindings refresh.
 */
using System;

namespace Chronometer
{
    public class BaseModel : BaseNotify
    {
        private String _id;
        private Int64 _createdAt;

        public String Id
        {
            get { return _id; }
            set
            {
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public Int64 CreatedAt
        {
            get { return _createdAt; }
            set
            {
                _createdAt = value;
                NotifyPropertyChanged("CreatedAt");
            }
        }
    }
}
