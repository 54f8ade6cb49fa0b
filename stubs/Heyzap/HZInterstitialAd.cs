// Stand-in for the Heyzap SDK's HZInterstitialAd: Fetch loads an interstitial for a tag,
// available from the next frame; showing an available ad uses it up and, on the next frame,
// reports it shown and closed: "show", then "hide". Showing a tag that is not loaded reports
// "failed". Fetches and shows are recorded.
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

        /// <summary>Tags of the ads shown, in order.</summary>
        public static readonly List<string> ShownTags = new List<string>();

        /// <summary>The listener the game set last (the SDK holds one).</summary>
        public static AdDisplayListener DisplayListener { get; private set; }

        /// <summary>For tests only: forgets loaded ads, the listener and the records.</summary>
        public static void ResetForTests()
        {
            loaded.Clear();
            DisplayListener = null;
            FetchRequests.Clear();
            ShownTags.Clear();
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

        public static void ShowWithOptions(HZShowOptions options)
        {
            string tag = options == null || string.IsNullOrEmpty(options.Tag) ? HZIncentivizedAd.DefaultTag : options.Tag;
            if (!loaded.Remove(tag))
            {
                NativeCallbackQueue.Post(() => DisplayListener?.Invoke("failed", tag));
                return;
            }
            ShownTags.Add(tag);
            NativeCallbackQueue.Post(() =>
            {
                DisplayListener?.Invoke("show", tag);
                DisplayListener?.Invoke("hide", tag);
            });
        }
    }
}
