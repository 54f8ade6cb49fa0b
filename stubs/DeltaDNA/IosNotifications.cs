// Stand-in for the DeltaDNA SDK's IosNotifications: the game runs as an Android build, so a
// registration request does nothing.
using System;

namespace DeltaDNA
{
    public class IosNotifications
    {
        // Nothing registers on an Android build, so these are never raised.
#pragma warning disable CS0067
        public event Action<string> OnDidRegisterForPushNotifications;

        public event Action<string> OnDidLaunchWithPushNotification;

        public event Action<string> OnDidReceivePushNotification;

        public event Action<string> OnDidFailToRegisterForPushNotifications;
#pragma warning restore CS0067

        public void RegisterForPushNotifications()
        {
        }
    }
}
