using UnityEngine;
using QuaraVio.Core.Interfaces;
using Prime31;
namespace QuaraVio.Adapters
{
	/// <summary>
	/// This class is only for local notifications
	/// </summary>
	public class NotificationsAdapterAndroid : INotifications
    {
		private int notificationID;

        public NotificationsAdapterAndroid() {
		}
		
        public void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, 
            string tickerText, int badgeCount, string sound, string launchImage, string extraData, string notifID, int requestCode = -1)
        {		
			// The returned platform id is what CancelNotification later needs.
			notificationID = EtceteraAndroid.scheduleNotification(secondsFromNow, title, subtitle, tickerText, extraData, requestCode);
			
			// The latest scheduled id per key is stored; rescheduling under the same notifID
			// replaces the older id.
			if(PlayerPrefs.GetInt(notifID,0) != notificationID)
				PlayerPrefs.SetInt(notifID,notificationID);
        }
				
		/// <summary>
		/// This only works for local notifications!!
		/// </summary>
		/// <param name="id"></param>
		public void CancelNotification(string id)
		{
			int localNotifId = 0;
			
			if(PlayerPrefs.GetInt(id,0) != 0)
				// Get the PrimeInternal Id
				localNotifId = PlayerPrefs.GetInt(id);
			
			// An id of 0 is treated as not scheduled and skips the platform cancel call.
			if(localNotifId != 0)				
				// Cancel the android notification
				EtceteraAndroid.cancelNotification(localNotifId);

			// Forgotten once cancelled, so the next notification scheduled under this key is kept.
			PlayerPrefs.DeleteKey(id);
		}
		
		public void CancelAllNotifications()
		{
			EtceteraAndroid.cancelAllNotifications();
		}
    }
}
