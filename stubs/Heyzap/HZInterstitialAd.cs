// Stand-in for the Heyzap SDK's HZInterstitialAd: Fetch loads an interstitial for a tag,
// available from the next frame. Fetches are recorded; the game's code shows none itself.
using System.Collections.Generic;
using NativeCallbacks;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HashSet<string> loaded = new HashSet<string>();

        /// <summary>Tags the game asked to fetch, in order.</summary>
        public static readonly List<string> FetchRequests = new List<string>();

        /// <summary>The listener the game set last (the SDK holds one).</summary>
        public static AdDisplayListener DisplayListener { get; private set; }

        /// <summary>For tests only: forgets loaded ads, the listener and the records.</summary>
        public static void ResetForTests()
        {
            loaded.Clear();
            DisplayListener = null;
            FetchRequests.Clear();
        }

        public static void Fetch(string tag)
        {
            string key = string.IsNullOrEmpty(tag) ? HZIncentivizedAd.DefaultTag : tag;
            FetchRequests.Add(key);
            NativeCallbackQueue.Post(() => loaded.Add(key));
        }

        public static bool IsAvailable(string tag)
        {
            return loaded.Contains(string.IsNullOrEmpty(tag) ? HZIncentivizedAd.DefaultTag : tag);
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            DisplayListener = listener;
        }
    }
}
