// Stand-in for the Tapjoy Unity SDK's Tapjoy: Connect connects on the next frame and raises
// OnConnectSuccess. No offer is completed here, so currency is earned on the offer wall only
// through a test's own call (EarnCurrencyForTests), which raises OnEarnedCurrency on the next frame.
using System;
using NativeCallbacks;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        // The stand-in always connects, so this is never raised.
#pragma warning disable CS0067
        public static event Action OnConnectFailure;
#pragma warning restore CS0067

        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            NativeCallbackQueue.Post(() =>
            {
                IsConnected = true;
                OnConnectSuccess?.Invoke();
            });
        }

        /// <summary>For tests only: the player earned this currency on the offer wall.</summary>
        public static void EarnCurrencyForTests(string currencyName, int amount)
        {
            NativeCallbackQueue.Post(() => OnEarnedCurrency?.Invoke(currencyName, amount));
        }
    }
}
