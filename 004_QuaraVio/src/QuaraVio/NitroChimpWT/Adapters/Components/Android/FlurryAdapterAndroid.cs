/*
 * Sends analytics events to Flurry behind the COPPA check in CoppaView. Building an instance
 * starts a session at once, picking the debug or release key from
 * SerializedDataManager.DebugEnabled. LogAnalytic then sends each message either as a plain event
 * or, when a parameter collection is given, as an event with parameters. Log and LogException only
 * pass through to the base class.
 */
using System.Collections.Generic;
using Prime31;
using QuaraVio;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.Core;
using QuaraVio.Core.Trace;
using QuaraVio.Contracts.Trace;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Android
{
    class FlurryAdapterAndroid : C2Trace
	{
		protected string AppIDReleaseAndroid {  get { return appIDReleaseAndroid; } set { appIDReleaseAndroid = value;} }
		bool flurryStarted = false;
		int sessionRefreshTime = 10;
		/// <summary>
		/// One dictionary is reused for every event with parameters and is filled by the base
		/// converter each time.
		/// </summary>
		Dictionary<string, string> eventParameters = new Dictionary<string, string>();
		string appIDReleaseAndroid = "YOUR_FLURRY_RELEASE_API_KEY";
		string appIDDebugAndroid = "YOUR_FLURRY_DEBUG_API_KEY";
		public FlurryAdapterAndroid(){
			StartFlurry(SerializedDataManager.DebugEnabled);
		}

		public void StartFlurry(bool isDebugSession)
		{
			// CoppaAuthorized is true before the COPPA scene has started, so a session built that
			// early begins whatever age is stored.
			if (!flurryStarted && CoppaView.CoppaAuthorized) {

				Debug.Log($"building with id { (!isDebugSession ? appIDReleaseAndroid : appIDDebugAndroid) }");

				// The debug key is used only for a debug session that has a non-empty debug key;
				// every other case uses the release key.
				string appID = isDebugSession && !string.IsNullOrEmpty(appIDDebugAndroid) ? appIDDebugAndroid : appIDReleaseAndroid;

				// 10 seconds become 10000 ms. That is how long the app may be in the background
				// and still continue the same session.
				FlurryAnalytics.setContinueSessionMillis((long)sessionRefreshTime * 1000);
				FlurryAnalytics.startSession(appID, true);
			}
		}

		public void SetUserID(string userID)
		{
			FlurryAnalytics.setUserID(userID);
		}

		public override void Log(TraceLevel traceLevel, object message, UnityEngine.Object context)
		{
			base.Log(traceLevel, message, context);
		}

		public override void LogAnalytic(System.String message, TraceContextParameterCollection context)
		{
			if (CoppaView.CoppaAuthorized)
			{
				if (context == null)
				{
					LogEvent(message);
				}
				else
				{
					LogEventWithParameters(message, context);
				}
			}
		}

		public override void LogException(System.Exception exception, UnityEngine.Object context)
		{
			base.LogException(exception, context);
		}

		void LogEvent(string eventName)
		{
			FlurryAnalytics.logEvent(eventName, false);
		}

		void LogEventWithParameters(string eventName, TraceContextParameterCollection parameters)
		{
			// When the conversion returns false, no event is sent and an error is logged instead.
			bool success = base.ConvertParameterCollectionToDictionary(parameters, eventParameters);

			if (success)
			{
				FlurryAnalytics.logEvent(eventName, eventParameters, false);
			}
			else
			{
				Quavarel.LogError("Can't report to Flurry: Parameter collection is not initialized");
			}
		}
	}
}
