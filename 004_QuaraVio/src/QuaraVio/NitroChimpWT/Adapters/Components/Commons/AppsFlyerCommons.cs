using System;
using System.Collections.Generic;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Commons
{
    /// <summary>
    /// AppsFlyer install attribution. On Awake the component becomes the Instance the game reads;
    /// on Start it gives the SDK the dev key and app id, reads the advertising id and asks for the
    /// conversion data, which the SDK sends back by Unity message to didReceiveConversionData (or
    /// didReceiveConversionDataWithError) on the object the platform version names. Until then
    /// every attribution value is empty. Platform versions say how each step reaches the SDK.
    /// </summary>
    public abstract class AppsFlyerCommons : MonoBehaviour
    {
        /// <summary>
        /// The AppsFlyer dev key of the game.
        /// </summary>
        [SerializeField]
        private string devId = string.Empty;

        /// <summary>
        /// The component set by the last SetInstance.
        /// </summary>
        public static AppsFlyerCommons Instance { get; protected set; }

        /// <summary>
        /// Attribution status: "Organic" or "Non-organic".
        /// </summary>
        public string af_status = string.Empty;

        public string af_mediaSource = string.Empty;

        public string af_campaign = string.Empty;

        /// <summary>
        /// The first-launch values of the conversion data, sent with AddAFParametersToAnalyticContext.
        /// </summary>
        public string af_isFirstLaunch = string.Empty;

        public string af_installTime = string.Empty;

        public string af_clickTime = string.Empty;

        /// <summary>
        /// The device's advertising id; empty until read.
        /// </summary>
        public string AdvertisementID { get; protected set; } = string.Empty;

        protected string DevId
        {
            get { return this.devId; }
        }

        protected abstract string AppId { get; }

        /// <summary>
        /// True when every first-launch value has arrived.
        /// </summary>
        public bool NoAFParamaterNullOrEmpty()
        {
            return !string.IsNullOrEmpty(this.af_isFirstLaunch)
                && !string.IsNullOrEmpty(this.af_installTime)
                && !string.IsNullOrEmpty(this.af_clickTime);
        }

        /// <summary>
        /// Adds the first-launch values to an analytics event (status, media source and campaign
        /// are added by the callers themselves).
        /// </summary>
        public void AddAFParametersToAnalyticContext(TraceContextParameterCollection context)
        {
            if (context != null)
            {
                context.Add(new TraceContextParameter("afAttrFirstLaunch", this.af_isFirstLaunch));
                context.Add(new TraceContextParameter("afAttrInstallTime", this.af_installTime));
                context.Add(new TraceContextParameter("afAttrClickTime", this.af_clickTime));
            }
        }

        /// <summary>
        /// Tells AppsFlyer the push registration id, used to track uninstalls.
        /// </summary>
        public abstract void RegisterUninstall(string notificationRegisterId);

        /// <summary>
        /// SDK callback: the conversion data as a JSON object.
        /// </summary>
        public void didReceiveConversionData(string conversionData)
        {
            Quavarel.Log(string.Format("AppsFlyer conversion data: {0}", conversionData));

            Dictionary<string, object> data = null;
            try
            {
                data = fastJSON.JSON.Instance.ToObject(conversionData, typeof(Dictionary<string, object>)) as Dictionary<string, object>;
            }
            catch (Exception exception)
            {
                Quavarel.LogWarning(string.Format("AppsFlyer conversion data not readable: {0}", exception.Message));
            }

            if (data != null)
            {
                this.af_status = ReadValue(data, "af_status");
                this.af_mediaSource = ReadValue(data, "media_source");
                this.af_campaign = ReadValue(data, "campaign");
                this.af_isFirstLaunch = ReadValue(data, "is_first_launch");
                this.af_installTime = ReadValue(data, "install_time");
                this.af_clickTime = ReadValue(data, "click_time");
            }
        }

        /// <summary>
        /// SDK callback: no conversion data; the attribution values stay as they are.
        /// </summary>
        public void didReceiveConversionDataWithError(string error)
        {
            Quavarel.LogWarning(string.Format("AppsFlyer conversion data error: {0}", error));
        }

        protected virtual void Awake()
        {
            SetInstance();
        }

        protected virtual void Start()
        {
            SetDevId();
            AppsFlyer.setAppID(AppId);

            // The advertising id is optional: without it attribution still works.
            try
            {
                GetAdvertisementId();
            }
            catch (Exception exception)
            {
                Quavarel.LogWarning(string.Format("Advertising id not available: {0}", exception.Message));
            }

            GetConversionData();
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        protected abstract void SetDevId();

        protected abstract void GetConversionData();

        protected abstract void SetInstance();

        protected abstract void GetAdvertisementId();

        private static string ReadValue(Dictionary<string, object> data, string key)
        {
            object value;
            if (data.TryGetValue(key, out value) && value != null)
            {
                return value.ToString();
            }

            return string.Empty;
        }
    }
}
