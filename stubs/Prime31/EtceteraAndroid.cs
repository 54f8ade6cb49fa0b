// Stand-in for Prime31's Etcetera plug-in for Android (EtceteraAndroid): web views, alerts,
// progress dialogs, the share sheet and local notifications. Nothing is drawn; each request is
// recorded in Calls, and scheduled local notifications are kept until cancelled.
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        /// <summary>One request the game made: the method's name and its arguments.</summary>
        public sealed class Call
        {
            public Call(string method, params object[] arguments)
            {
                Method = method;
                Arguments = arguments;
            }

            public string Method { get; private set; }

            public object[] Arguments { get; private set; }
        }

        static readonly Dictionary<int, string> scheduled = new Dictionary<int, string>();
        static int lastNotificationId;

        /// <summary>Every request the game made, in order.</summary>
        public static readonly List<Call> Calls = new List<Call>();

        /// <summary>Titles of the local notifications scheduled and not cancelled, by id.</summary>
        public static IDictionary<int, string> ScheduledNotifications
        {
            get { return scheduled; }
        }

        public static void showWebView(string url)
        {
            Calls.Add(new Call("showWebView", url));
        }

        public static void inlineWebViewShow(string url, int x, int y, int width, int height)
        {
            Calls.Add(new Call("inlineWebViewShow", url, x, y, width, height));
        }

        public static void inlineWebViewClose()
        {
            Calls.Add(new Call("inlineWebViewClose"));
        }

        public static void showAlert(string title, string message, string positiveButton)
        {
            Calls.Add(new Call("showAlert", title, message, positiveButton));
        }

        public static void showProgressDialog(string title, string message)
        {
            Calls.Add(new Call("showProgressDialog", title, message));
        }

        public static void hideProgressDialog()
        {
            Calls.Add(new Call("hideProgressDialog"));
        }

        public static void shareImageWithNativeShareIntent(string pathToImage, string title)
        {
            Calls.Add(new Call("shareImageWithNativeShareIntent", pathToImage, title));
        }

        /// <summary>Schedules a local notification and returns its id (ids start at 1).</summary>
        public static int scheduleNotification(int secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
        {
            Calls.Add(new Call("scheduleNotification", secondsFromNow, title, subtitle, tickerText, extraData, requestCode));
            lastNotificationId++;
            scheduled[lastNotificationId] = title;
            return lastNotificationId;
        }

        public static void cancelNotification(int notificationId)
        {
            Calls.Add(new Call("cancelNotification", notificationId));
            scheduled.Remove(notificationId);
        }

        public static void cancelAllNotifications()
        {
            Calls.Add(new Call("cancelAllNotifications"));
            scheduled.Clear();
        }
    }
}
