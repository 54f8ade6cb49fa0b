using System.Collections.Generic;
using DeltaDNA;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.Trace;
using QuaraVio.NitroChimpWT.Adapters.Legal;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Commons
{
    /// <summary>
    /// Trace provider that sends the game's analytics events to deltaDNA. Log lines go to the
    /// console as in C2Trace. Opening the first session starts the SDK with the keys given at
    /// construction, makes this the adapter the game reaches (SetInstance) and asks once for push
    /// notifications; every open subscribes the platform's notification callbacks and every
    /// close removes them. Platform versions say how those hooks reach the SDK.
    /// </summary>
    public abstract class DeltaDNAAdapter : C2Trace
    {
        private bool pushNotificationRequested;

        protected DeltaDNAAdapter(string environmentKey, string collectUrl, string engagementUrl)
        {
            EnvironmentKey = environmentKey;
            CollectUrl = collectUrl;
            EngagementUrl = engagementUrl;
        }

        /// <summary>
        /// The adapter set by the last SetInstance; null before any session was opened.
        /// </summary>
        public static DeltaDNAAdapter Instance { get; protected set; }

        public string EnvironmentKey { get; private set; }

        public string CollectUrl { get; private set; }

        public string EngagementUrl { get; private set; }

        public bool IsSessionOpen { get; private set; }

        /// <summary>
        /// The deltaDNA user id; null until the SDK has started.
        /// </summary>
        public string UserID
        {
            get { return DDNA.Instance.HasStarted ? DDNA.Instance.UserID : null; }
        }

        /// <summary>
        /// The push registration id, set when the device registered; null until then.
        /// </summary>
        public string NotificationRegisterID { get; protected set; }

        /// <summary>
        /// Records the event with its parameters. Like the Flurry provider, nothing is sent while
        /// the age gate does not authorize it, nor before the SDK has started.
        /// </summary>
        public override void LogAnalytic(string message, TraceContextParameterCollection context)
        {
            if (!CoppaView.CoppaAuthorized)
            {
                return;
            }

            if (!DDNA.Instance.HasStarted)
            {
                Quavarel.LogWarning(string.Format("DeltaDNA not started, analytic '{0}' not sent", message));
                return;
            }

            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            if (context != null)
            {
                foreach (TraceContextParameter parameter in context)
                {
                    eventParams[parameter.Key] = parameter.Value;
                }
            }

            DDNA.Instance.RecordEvent(message, eventParams);
        }

        public override void OpenAnalyticSession()
        {
            if (IsSessionOpen)
            {
                return;
            }

            if (!DDNA.Instance.HasStarted)
            {
                DDNA.Instance.StartSDK(EnvironmentKey, CollectUrl, EngagementUrl);
            }

            SetInstance();
            RegisterEvents();
            IsSessionOpen = true;

            // Registering once is enough: the device keeps its registration for the whole run.
            if (!pushNotificationRequested)
            {
                pushNotificationRequested = true;
                RegisterForPushNotification();
            }
        }

        public override void CloseAnalyticSession()
        {
            if (!IsSessionOpen)
            {
                return;
            }

            UnregisterEvents();
            IsSessionOpen = false;
        }

        protected abstract void RegisterEvents();

        protected abstract void UnregisterEvents();

        protected abstract void RegisterForPushNotification();

        protected abstract void SetInstance();

        /// <summary>
        /// Keeps the registration id and hands it to AppsFlyer for uninstall tracking.
        /// </summary>
        protected virtual void OnNotificationRegistrationSuccess(string registrationId)
        {
            Quavarel.Log(string.Format("Notifications register succeeded: [{0}]", registrationId));
            NotificationRegisterID = registrationId;

            if (AppsFlyerCommons.Instance != null)
            {
                AppsFlyerCommons.Instance.RegisterUninstall(registrationId);
            }
        }

        /// <summary>
        /// Not fatal: the game runs as if the player turned notifications off.
        /// </summary>
        protected virtual void OnNotificationRegistrationFail(string message)
        {
            Quavarel.LogWarning(string.Format("Notifications register failed: [{0}]", message));
        }

        protected virtual void OnNotificationReception(string message)
        {
            Quavarel.Log(string.Format("Notification received: [{0}]", message));
        }

        protected virtual void OnLaunchWithNotification(string message)
        {
            Quavarel.Log(string.Format("Launch with notification: [{0}]", message));
        }
    }
}
