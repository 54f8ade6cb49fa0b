// Stand-in for the Heyzap SDK's HZInterstitialAd: Fetch loads an interstitial for a tag,
// available from the next frame; showing an available ad uses it up and, on the next frame,
// reports it shown and closed: "show", then "hide". Showing a tag that is not loaded reports
// "failed".
using System.Collections.Generic;
using NativeCallbacks;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HashSet<string> loaded = new HashSet<string>();
        static AdDisplayListener displayListener;

        public static void Fetch(string tag)
        {
            string key = HZIncentivizedAd.TagOrDefault(tag);
            NativeCallbackQueue.Post(() => loaded.Add(key));
        }

        public static bool IsAvailable(string tag)
        {
            return loaded.Contains(HZIncentivizedAd.TagOrDefault(tag));
        }

        /// <summary>Replaces the listener; the SDK holds one.</summary>
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            displayListener = listener;
        }

        public static void ShowWithOptions(HZShowOptions options)
        {
            string tag = HZIncentivizedAd.TagOrDefault(options == null ? null : options.Tag);
            if (!loaded.Remove(tag))
            {
                NativeCallbackQueue.Post(() => displayListener?.Invoke("failed", tag));
                return;
            }
            NativeCallbackQueue.Post(() =>
            {
                displayListener?.Invoke("show", tag);
                displayListener?.Invoke("hide", tag);
            });
        }
    }
}
