// Stand-in for the DeltaDNA SDK's DDNA: sends nothing; records the start settings and every event
// with a copy of its parameters in RecordedEvents, for the tests to read. Starting gives the player
// a new user id, as the SDK does on a first run.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    public class DDNA : Singleton<DDNA>
    {
        /// <summary>One recorded event.</summary>
        public sealed class RecordedEvent
        {
            internal RecordedEvent(string name, Dictionary<string, object> parameters)
            {
                Name = name;
                Parameters = parameters;
            }

            public string Name { get; private set; }

            /// <summary>A copy of the parameters as they were when recorded.</summary>
            public Dictionary<string, object> Parameters { get; private set; }
        }

        readonly Settings settings = new Settings();
        readonly AndroidNotifications androidNotifications = new AndroidNotifications();
        readonly IosNotifications iosNotifications = new IosNotifications();

        /// <summary>Events recorded, in order.</summary>
        public readonly List<RecordedEvent> RecordedEvents = new List<RecordedEvent>();

        public string ClientVersion { get; set; } = string.Empty;

        public bool HasStarted { get; private set; }

        public string EnvironmentKey { get; private set; }

        public string UserID { get; private set; }

        public Settings Settings
        {
            get { return settings; }
        }

        public AndroidNotifications AndroidNotifications
        {
            get { return androidNotifications; }
        }

        public IosNotifications IosNotifications
        {
            get { return iosNotifications; }
        }

        public void StartSDK(string envKey, string collectURL, string engageURL)
        {
            EnvironmentKey = envKey;
            if (UserID == null)
            {
                UserID = Guid.NewGuid().ToString();
            }
            HasStarted = true;
        }

        public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
        {
            Dictionary<string, object> copy = eventParams == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventParams);
            RecordedEvents.Add(new RecordedEvent(eventName, copy));
        }
    }
}
