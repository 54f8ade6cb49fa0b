// Stand-in for Prime31's Flurry analytics plug-in (FlurryAnalytics): sends nothing, records the
// session settings and every logged event with a copy of its parameters.
using System.Collections.Generic;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        /// <summary>One logged event.</summary>
        public sealed class LoggedEvent
        {
            internal LoggedEvent(string name, Dictionary<string, string> parameters, bool isTimed)
            {
                Name = name;
                Parameters = parameters;
                IsTimed = isTimed;
            }

            public string Name { get; private set; }

            /// <summary>A copy of the parameters as they were when logged (empty when none).</summary>
            public Dictionary<string, string> Parameters { get; private set; }

            public bool IsTimed { get; private set; }
        }

        /// <summary>Every event logged, in order.</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static string ApiKey { get; private set; }

        public static bool SessionStarted { get; private set; }

        public static long ContinueSessionMillis { get; private set; }

        public static string UserId { get; private set; }

        public static void setContinueSessionMillis(long milliseconds)
        {
            ContinueSessionMillis = milliseconds;
        }

        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            ApiKey = apiKey;
            SessionStarted = true;
        }

        public static void setUserID(string userId)
        {
            UserId = userId;
        }

        public static void logEvent(string eventName, bool isTimed = false)
        {
            LoggedEvents.Add(new LoggedEvent(eventName, new Dictionary<string, string>(), isTimed));
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
        {
            // The callers refill one dictionary for every event, so a copy is kept.
            Dictionary<string, string> copy = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
            LoggedEvents.Add(new LoggedEvent(eventName, copy, isTimed));
        }
    }
}
