/*
 * Base for change-notifying objects: NotifyPropertyChanged raises PropertyChanged with the
 * caller's member name unless a name is passed, and does nothing when there are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Chronometer
{
    public class BaseNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
