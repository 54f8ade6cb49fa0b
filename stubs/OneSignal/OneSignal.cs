// Stand-in for the OneSignal Unity SDK's OneSignal: keeps the notification handler it is started
// with. No push service is reachable here, so a notification only arrives through a test's own
// call (ReceiveNotificationForTests), which hands it to the handler as the SDK does.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    static NotificationReceived notificationHandler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        notificationHandler = inNotificationDelegate;
    }

    /// <summary>
    /// For tests only: a push notification arrives; isActive tells whether the game was in the
    /// foreground. Nothing happens before Init.
    /// </summary>
    public static void ReceiveNotificationForTests(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        notificationHandler?.Invoke(message, additionalData, isActive);
    }
}
