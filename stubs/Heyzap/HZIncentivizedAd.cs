// Stand-in for the Heyzap SDK's HZIncentivizedAd (rewarded video): Fetch loads an ad for a tag,
// available from the next frame; showing an available ad uses it up and, on the next frame,
// reports it shown and watched to the end: "show", "incentivized_result_complete", then "hide".
// Showing a tag that is not loaded reports "failed". Shows are recorded.
using System.Collections.Generic;
using NativeCallbacks;

namespace Heyzap
{
    public static class HZIncentivizedAd
    {
        public const string DefaultTag = "default";

        public delegate void AdDisplayListener(string state, string tag);

        static readonly HashSet<string> loaded = new HashSet<string>();
        static AdDisplayListener displayListener;

        /// <summary>Tags of the ads shown, in order.</summary>
        public static readonly List<string> ShownTags = new List<string>();

        /// <summary>For tests only: forgets loaded ads, the listener and the records.</summary>
        public static void ResetForTests()
        {
            loaded.Clear();
            displayListener = null;
            ShownTags.Clear();
        }

        public static void Fetch(string tag)
        {
            string key = TagOrDefault(tag);
            NativeCallbackQueue.Post(() => loaded.Add(key));
        }

        public static bool IsAvailable(string tag)
        {
            return loaded.Contains(TagOrDefault(tag));
        }

        /// <summary>Replaces the listener; the SDK holds one.</summary>
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            displayListener = listener;
        }

        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            string tag = TagOrDefault(options == null ? null : options.Tag);
            if (!loaded.Remove(tag))
            {
                NativeCallbackQueue.Post(() => Raise("failed", tag));
                return;
            }
            ShownTags.Add(tag);
            NativeCallbackQueue.Post(() =>
            {
                HeyzapAds.RaiseNetworkCallback("show");
                Raise("show", tag);
                Raise("incentivized_result_complete", tag);
                Raise("hide", tag);
            });
        }

        static void Raise(string state, string tag)
        {
            displayListener?.Invoke(state, tag);
        }

        internal static string TagOrDefault(string tag)
        {
            return string.IsNullOrEmpty(tag) ? DefaultTag : tag;
        }
    }
}
