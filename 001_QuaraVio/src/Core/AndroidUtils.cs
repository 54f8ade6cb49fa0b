/*
 * Static helpers that inspect the Unity device the game runs on. One reports whether an Android
 * device's model string contains "Amazon". The other classifies the device as phone or tablet from
 * the screen height in inches. Neither keeps state, so the instance constructor is never needed to
 * call them.
 */
using UnityEngine;

namespace QuaraVio.Core
{
    public class AndroidUtils
    {
        #region Subtypes
        /// <summary>
        /// Any device whose screen height is larger than 6.9 inches counts as a tablet, any other as a phone.
        /// </summary>
        public enum DeviceType
        {
            UNKNOWN,
            PHONE,
            TABLET
        }
        #endregion Subtypes

        #region Constructors
        public AndroidUtils()
        {
        }
        #endregion Constructors

        #region Properties - Indexers
        public static bool IsRunningOnAmazon
        {
            get 
            {
                bool result = false;
                // On any platform other than Android the result stays false without reading the
                // model string.
                if (Application.platform == RuntimePlatform.Android)
                {
                    result = SystemInfo.deviceModel.Contains("Amazon");
                }
                return result;
            }
        }

        public static DeviceType RunningDevice
        {
            get 
            {
                // Starts as PHONE and only the height test below can change it, so UNKNOWN is
                // never returned.
                DeviceType result = DeviceType.PHONE;
                // Screen.height / Screen.dpi is a float division giving inches. For example, 2048
                // px at 264 dpi gives about 7.76, so TABLET; 1920 px at 441 dpi gives about 4.35,
                // so PHONE. If dpi reports 0, the quotient is positive infinity and the result is
                // TABLET.
                if (Screen.height / Screen.dpi > 6.9f)
                {
                    result = DeviceType.TABLET;
                }
                return result;
            }
        }
        #endregion Properties - Indexers
    }
}
