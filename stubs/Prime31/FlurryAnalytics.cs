// Stand-in for Prime31's Flurry analytics plug-in (FlurryAnalytics): sends nothing.
using System.Collections.Generic;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void setContinueSessionMillis(long milliseconds)
        {
        }

        public static void startSession(string apiKey, bool enableCrashReporting)
        {
        }

        public static void setUserID(string userId)
        {
        }

        /// <summary>
        /// A timed event starts no timer here, unlike in Flurry.
        /// </summary>
        public static void logEvent(string eventName, bool isTimed = false)
        {
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
        {
        }
    }
}
