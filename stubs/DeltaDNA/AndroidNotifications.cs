// Stand-in for the DeltaDNA SDK's AndroidNotifications: registering for push notifications needs
// the network, so it fails on the next frame. A push message can be delivered by a test's own call
// (ReceivePushNotificationForTests).
using System;
using NativeCallbacks;

namespace DeltaDNA
{
    public class AndroidNotifications
    {
        // Registration never succeeds offline and the game is never launched from a notification
        // here, so these two are never raised.
#pragma warning disable CS0067
        public event Action<string> OnDidRegisterForPushNotifications;

        public event Action<string> OnDidLaunchWithPushNotification;
#pragma warning restore CS0067

        public event Action<string> OnDidFailToRegisterForPushNotifications;

        public event Action<string> OnDidReceivePushNotification;

        public int RegisterRequests { get; private set; }

        public void RegisterForPushNotifications()
        {
            RegisterRequests++;
            NativeCallbackQueue.Post(() => OnDidFailToRegisterForPushNotifications?.Invoke("Can't register for push notifications: there is no network"));
        }

        /// <summary>For tests only: a push message arrives while the game runs.</summary>
        public void ReceivePushNotificationForTests(string payload)
        {
            OnDidReceivePushNotification?.Invoke(payload);
        }
    }
}
