/*
 * Adapts a shared DDNA adapter to Android by wiring handlers onto the DDNA singleton's Android
 * notification events, asking the SDK to register for push, and publishing itself as the adapter's
 * static instance.
 */
using UnityEngine;
using DeltaDNA;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Android
{
    public class DeltaDNAAndroid : Commons.DeltaDNAAdapter
    {
        public DeltaDNAAndroid() : this(string.Empty, string.Empty, string.Empty)
        { }

        public DeltaDNAAndroid(string environmentKey, string collectUrl, string engagementUrl)
            : base(environmentKey, collectUrl, engagementUrl)
        {
        }

        protected override void RegisterEvents()
        {
            // Hooks success and failure of push registration, plus receiving a notification and
            // launching from one, to the adapter's handlers.
            DDNA.Instance.AndroidNotifications.OnDidRegisterForPushNotifications += OnNotificationRegistrationSuccess;
            DDNA.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications += OnNotificationRegistrationFail;
            DDNA.Instance.AndroidNotifications.OnDidReceivePushNotification += OnNotificationReception;
            DDNA.Instance.AndroidNotifications.OnDidLaunchWithPushNotification += OnLaunchWithNotification;
        }

        protected override void UnregisterEvents()
        {
            DDNA.Instance.AndroidNotifications.OnDidRegisterForPushNotifications -= OnNotificationRegistrationSuccess;
            DDNA.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications -= OnNotificationRegistrationFail;
        }

        protected override void RegisterForPushNotification()
        {
            // The outcome arrives asynchronously through the success or failure events hooked in
            // RegisterEvents.
            DDNA.Instance.AndroidNotifications.RegisterForPushNotifications();
        }

        protected override void SetInstance()
        {
            // Code reading Commons.DeltaDNAAdapter.Instance afterwards gets this Android variant.
            Commons.DeltaDNAAdapter.Instance = this;
        }
    }
}
