// Stand-in for the Tapjoy Unity SDK's Tapjoy: Connect connects on the next frame and raises
// OnConnectSuccess.
using System;
using NativeCallbacks;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        // The stand-in always connects and no offer is ever completed here, so these are never
        // raised.
#pragma warning disable CS0067
        public static event Action OnConnectFailure;

        public static event Action<string, int> OnEarnedCurrency;
#pragma warning restore CS0067

        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            NativeCallbackQueue.Post(() =>
            {
                IsConnected = true;
                OnConnectSuccess?.Invoke();
            });
        }
    }
}
