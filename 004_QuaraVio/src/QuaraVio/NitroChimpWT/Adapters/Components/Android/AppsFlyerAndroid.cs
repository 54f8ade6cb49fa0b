/*
 * Supplies the Android-specific pieces that AppsFlyerCommons asks for: the bundle identifier as
 * app ID, the developer key, the conversion-data request, the singleton instance and the
 * advertising ID.
 */
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Android
{
    public class AppsFlyerAndroid : AppsFlyerCommons
    {
        protected override string AppId
        {
            get
            {
                return Application.bundleIdentifier;
            }
        }

        protected override void SetDevId()
        {
            AppsFlyer.setAppsFlyerKey(DevId);
        }

        protected override void GetConversionData()
        {
            // The first argument names the receiving GameObject and the other two name the methods
            // called on success and on error. This object's name and those method names must match
            // them.
            AppsFlyer.loadConversionData("AppsFlyerAndroid", "didReceiveConversionData", "didReceiveConversionDataWithError");
        }

        protected override void SetInstance()
        {
            Instance = this;
        }

        protected override void GetAdvertisementId()
        {
            // Reads the advertising ID through JNI. The current Unity activity is passed to
            // AdvertisingIdClient.getAdvertisingIdInfo, and getId is called on the returned info.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass clientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
            AndroidJavaObject adInfo = clientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
            var retval = adInfo.Call<string>("getId");
            string advertisingID = retval.ToString();

            // An empty ID leaves any earlier AdvertisementID in place.
            if(!string.IsNullOrEmpty(advertisingID))
            {
                this.AdvertisementID = advertisingID;
            }

        }

        public override void RegisterUninstall(string notificationRegisterId)
        {         
            AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
        }
    }
}
