/*
 * Schedules a local notification a given number of seconds ahead, with texts, badge, sound, image,
 * extra data and an ID, and cancels notifications one at a time or all together.
 */
namespace QuaraVio.Core.Interfaces
{
    public interface INotifications
    {
        /// <summary>
        /// When requestCode is omitted, callers pass -1.
        /// </summary>
        void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, string tickerText, int badgeCount, string sound, string launchImage, string extraData, string notifID, int requestCode = -1);
        void CancelAllNotifications();
        void CancelNotification(string id);
    }
}
