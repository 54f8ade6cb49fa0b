// Stand-in for the Facebook SDK for Unity's FB: app events are recorded, not sent; Graph API calls
// fail as they do offline (no network here), answering on the next frame.
using System;
using System.Collections.Generic;
using NativeCallbacks;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>One app event the game logged.</summary>
        public sealed class LoggedAppEvent
        {
            internal LoggedAppEvent(string name, float? valueToSum, Dictionary<string, object> parameters)
            {
                Name = name;
                ValueToSum = valueToSum;
                Parameters = parameters;
            }

            public string Name { get; private set; }

            public float? ValueToSum { get; private set; }

            public Dictionary<string, object> Parameters { get; private set; }
        }

        /// <summary>One Graph API request the game made.</summary>
        public sealed class ApiRequest
        {
            internal ApiRequest(string query, HttpMethod method, WWWForm form)
            {
                Query = query;
                Method = method;
                Fields = form == null ? new Dictionary<string, string>() : new Dictionary<string, string>(form.Fields);
                Files = form == null ? new Dictionary<string, byte[]>() : new Dictionary<string, byte[]>(form.Files);
            }

            public string Query { get; private set; }

            public HttpMethod Method { get; private set; }

            /// <summary>The form's text fields.</summary>
            public Dictionary<string, string> Fields { get; private set; }

            /// <summary>The form's binary contents by field name.</summary>
            public Dictionary<string, byte[]> Files { get; private set; }
        }

        /// <summary>App events logged, in order.</summary>
        public static readonly List<LoggedAppEvent> LoggedAppEvents = new List<LoggedAppEvent>();

        /// <summary>Graph API requests made, in order.</summary>
        public static readonly List<ApiRequest> ApiRequests = new List<ApiRequest>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> copy = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            LoggedAppEvents.Add(new LoggedAppEvent(logEvent, valueToSum, copy));
        }

        public static void API(string query, HttpMethod method, Action<IResult> callback, WWWForm formData)
        {
            ApiRequests.Add(new ApiRequest(query, method, formData));
            if (callback != null)
            {
                IResult result = new OfflineResult("The Graph API can't be reached: there is no network");
                NativeCallbackQueue.Post(() => callback(result));
            }
        }

        sealed class OfflineResult : IResult
        {
            internal OfflineResult(string error)
            {
                Error = error;
            }

            public string Error { get; private set; }

            public bool Cancelled
            {
                get { return false; }
            }

            public string RawResult
            {
                get { return string.Empty; }
            }
        }
    }
}
