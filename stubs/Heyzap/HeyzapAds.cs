// Stand-in for the Heyzap SDK's HeyzapAds: holds the listener told which ad network showed an ad
// (the stand-in's network is "heyzap").
namespace Heyzap
{
    public static class HeyzapAds
    {
        /// <summary>The name the stand-in reports as the network that showed an ad.</summary>
        public const string StandInNetwork = "heyzap";

        public delegate void NetworkCallbackListener(string network, string callback);

        static NetworkCallbackListener networkListener;

        /// <summary>Replaces the listener; the SDK holds one.</summary>
        public static void SetNetworkCallbackListener(NetworkCallbackListener listener)
        {
            networkListener = listener;
        }

        internal static void RaiseNetworkCallback(string callback)
        {
            networkListener?.Invoke(StandInNetwork, callback);
        }
    }
}
