using Xamarin.Forms;

namespace Chronometer
{
    public interface ILocalNotifications
    {
        /// <summary>
        /// Id for local notification icon.
        /// </summary>
        int NotificationIconId { get; set; }

        /// <summary>
        /// Shows local notification for the specified title, body, id, and update.
        /// </summary>
        /// <param name="title">Notification title.</param>
        /// <param name="body">Notification message.</param>
        /// <param name="id">Local notification id.</param>
        void Show(string title, string body, int id = 0, bool update = false);

        /// <summary>
        /// Cancel the specified id.
        /// </summary>
        /// <param name="id">Local notification id.</param>
        void Cancel(int id);
    }
}
