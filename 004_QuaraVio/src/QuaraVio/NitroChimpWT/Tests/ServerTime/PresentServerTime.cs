/*
 * Provides the IServerTimeInfo singleton by registering itself with Quavarel in Awake and
 * unregistering in OnDestroy unless already disposed. CurrentSystemTime returns the local clock.
 * GetCurrentServerTimeAsync starts a coroutine that requests the configured ServerTimeUrl, waits
 * frame by frame until the request finishes, reads the text of the first "utctime" XML element and
 * passes the parsed time to the callback. A failed request falls back to the local clock, while a
 * missing element or unparsable text passes DateTime.MinValue.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using QuaraVio.Core;
using QuaraVio.Contracts;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Tests.ServerTime
{
    public class PresentServerTime : BaseBehaviour, IServerTimeInfo
    {
        private GameConfigurationManager configurationManager;

        /// <summary>
        /// Resolved lazily on first use; while Quavarel cannot resolve it the field stays null and
        /// the next access tries again.
        /// </summary>
        public GameConfigurationManager ConfigurationManager
        {
            get
            {
                if(configurationManager == null && Quavarel.CanResolve<GameConfigurationManager>())
                {
                    configurationManager = Quavarel.Resolve<GameConfigurationManager>();
                }

                return configurationManager;
            }
        }


        #region Implementation of IServerTimeInfo
        public DateTime CurrentSystemTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        public void GetCurrentServerTimeAsync(Action<DateTime> actionResult)
        {
            // Runs as a coroutine on this component, so the callback fires on a later frame and
            // only while the object stays active.
            StartCoroutine(GetServerTime(actionResult));
        }

        protected override void OnDestroy()
        {
            // Skips unregistering when already disposed, then lets the base class finish its
            // teardown.
            if (!this.IsDisposed)
            {
                Quavarel.UnregisterSingleton<IServerTimeInfo>();
            }

            base.OnDestroy();
        }

        protected override void Awake()
        {
            // Registers before base.Awake so the service is resolvable as soon as this object
            // wakes.
            Quavarel.RegisterSingleton<IServerTimeInfo>(this);

            base.Awake();
        }

        private IEnumerator GetServerTime(Action<DateTime> actionResult)
        {
            if (actionResult != null)
            {
                // Needs ConfigurationManager and its CurrentConfigurationFile to be available,
                // since both are read without null checks.
                Quavarel.Log(String.Format("<color=yellow>Current server time URL: {0}</color>", ConfigurationManager.CurrentConfigurationFile.ServerTimeUrl));

                WWW serverTimeData = new WWW(ConfigurationManager.CurrentConfigurationFile.ServerTimeUrl);

                while (!serverTimeData.isDone)
                {
                    // Yields one frame per poll until the WWW request completes.
                    yield return 0;
                }
                // DateTime.MinValue is what the callback gets when no utctime element is found or
                // its text fails to parse.
                var currentTime = DateTime.MinValue;

                Quavarel.Log("<color=yellow>serverTimeData is completed.</color>");

                if (serverTimeData.error == null)
                {//success, we're online
                    string response = serverTimeData.text;

                    Quavarel.Log(String.Format("<color=yellow>Retrieved info: {0}</color>", response));

                    using (XmlReader reader = XmlReader.Create(new StringReader(response)))
                    {
                        while (reader.Read())
                        {
                            // The second Read moves from the element start onto its text node, so
                            // Value holds the time string.
                            if (reader.Name == "utctime" && reader.Read())
                            {
                                var theXmlTime = reader.Value.Trim();

                                // A time without an offset is read as UTC and, because
                                // AdjustToUniversal is not set, the result is returned converted
                                // to local time.
                                if (DateTime.TryParse(theXmlTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out currentTime))
                                {
                                    Quavarel.Log("Converted time");
                                }
                                else
                                {
                                    Quavarel.LogWarning("PresentServerTime: Failed to parse time, invalid time format");
                                }

                                // Stops at the first utctime element, whether or not its text
                                // parsed.
                                break;
                            }
                        }
                    }

                    Quavarel.Log(String.Format("<color=yellow>Current server time: {0}</color>", currentTime));
                }
                else
                {
                    Quavarel.Log(String.Format("<color=yellow>serverTimeData is null, with error: {0}</color>", serverTimeData.error));

                    // A request error means no server answer, so the local clock is used instead.
                    currentTime = CurrentSystemTime;
                }

                actionResult(currentTime);
            }
            else
            {
                // With no callback the request is never made; the coroutine logs and finishes
                // after one frame.
                Quavarel.Log("<color=yellow>ActionResult is null</color>");
                yield return 0;
            }
        }
        #endregion
    }
}
