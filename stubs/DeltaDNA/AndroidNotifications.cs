// Stand-in for the DeltaDNA SDK's AndroidNotifications: registering for push notifications needs
// the network, so it fails on the next frame.
using System;
using NativeCallbacks;

namespace DeltaDNA
{
    public class AndroidNotifications
    {
        // Registration never succeeds offline, and no push message arrives or launches the game
        // here, so these three are never raised.
#pragma warning disable CS0067
        public event Action<string> OnDidRegisterForPushNotifications;

        public event Action<string> OnDidLaunchWithPushNotification;

        public event Action<string> OnDidReceivePushNotification;
#pragma warning restore CS0067

        public event Action<string> OnDidFailToRegisterForPushNotifications;

        public int RegisterRequests { get; private set; }

        public void RegisterForPushNotifications()
        {
            RegisterRequests++;
            NativeCallbackQueue.Post(() => OnDidFailToRegisterForPushNotifications?.Invoke("Can't register for push notifications: there is no network"));
        }
    }
}
