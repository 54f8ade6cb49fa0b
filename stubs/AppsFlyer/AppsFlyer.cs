// Stand-in for the AppsFlyer Unity SDK's AppsFlyer: sends nothing.
// Conversion data needs the network, so a request for it is answered on the next frame by sending
// the failure method to the named object, as the SDK's native side does.
using NativeCallbacks;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appId)
    {
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
    }

    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        NativeCallbackQueue.Post(() =>
        {
            GameObject receiver = GameObject.Find(callbackObject);
            if (receiver != null)
            {
                receiver.SendMessage(callbackFailedMethod, "Conversion data can't be loaded: there is no network", SendMessageOptions.DontRequireReceiver);
            }
        });
    }
}
