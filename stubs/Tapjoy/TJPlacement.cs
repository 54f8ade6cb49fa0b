// Stand-in for the Tapjoy Unity SDK's TJPlacement: RequestContent (while connected) makes the
// placement's content available and ready on the next frame, raising OnRequestSuccess and
// OnContentReady; ShowContent on ready content reports it shown and then dismissed on the next
// frame, and uses it up.
using System;
using NativeCallbacks;

namespace TapjoyUnity
{
    public class TJPlacement
    {
        readonly string name;
        bool contentReady;

        public static event Action<TJPlacement> OnRequestSuccess;

        public static event Action<TJPlacement> OnContentReady;

        public static event Action<TJPlacement> OnContentShow;

        public static event Action<TJPlacement> OnContentDismiss;

        TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public string GetName()
        {
            return name;
        }

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected)
            {
                return;
            }
            NativeCallbackQueue.Post(() =>
            {
                contentReady = true;
                OnRequestSuccess?.Invoke(this);
                OnContentReady?.Invoke(this);
            });
        }

        public bool IsContentAvailable()
        {
            return contentReady;
        }

        public bool IsContentReady()
        {
            return contentReady;
        }

        public void ShowContent()
        {
            if (!contentReady)
            {
                return;
            }
            contentReady = false;
            NativeCallbackQueue.Post(() =>
            {
                OnContentShow?.Invoke(this);
                OnContentDismiss?.Invoke(this);
            });
        }
    }
}
