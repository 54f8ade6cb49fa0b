// Stand-in for the Facebook SDK for Unity's FB: app events are recorded, not sent; Graph API calls
// fail as they do offline (no network here), answering on the next frame. Nobody is signed in:
// a login asks a person who is not there, so it answers cancelled on the next frame. Only a
// test's own call (SignInForTests) signs a user in; then a login answers with that user's token.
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

        static bool initialized;

        static AccessToken testUser;

        /// <summary>For tests only: signs this user in with these permissions.</summary>
        public static void SignInForTests(string userId, params string[] permissions)
        {
            testUser = new AccessToken(userId, permissions);
            AccessToken.CurrentAccessToken = testUser;
        }

        /// <summary>For tests only: signs the user out and forgets the recorded events and requests.</summary>
        public static void ResetForTests()
        {
            testUser = null;
            AccessToken.CurrentAccessToken = null;
            initialized = false;
            LoggedAppEvents.Clear();
            ApiRequests.Clear();
        }

        public static bool IsInitialized
        {
            get { return initialized; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            initialized = true;
            if (onInitComplete != null)
            {
                NativeCallbackQueue.Post(() => onInitComplete());
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        /// <summary>Signs out; a test's user stays known, so a later login signs it in again.</summary>
        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (testUser != null)
            {
                AccessToken.CurrentAccessToken = testUser;
            }
            AccessToken token = AccessToken.CurrentAccessToken;
            if (callback != null)
            {
                ILoginResult result = new LoginResult(token);
                NativeCallbackQueue.Post(() => callback(result));
            }
        }

        /// <summary>A Graph API read: it fails as it does offline.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            ApiRequests.Add(new ApiRequest(query, method, null));
            if (callback != null)
            {
                IGraphResult result = new OfflineResult("The Graph API can't be reached: there is no network");
                NativeCallbackQueue.Post(() => callback(result));
            }
        }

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

        sealed class LoginResult : ILoginResult
        {
            internal LoginResult(AccessToken token)
            {
                AccessToken = token;
            }

            public AccessToken AccessToken { get; private set; }

            public string Error
            {
                get { return null; }
            }

            /// <summary>With nobody to sign in, the login dialog is closed without an answer.</summary>
            public bool Cancelled
            {
                get { return AccessToken == null; }
            }

            public string RawResult
            {
                get { return string.Empty; }
            }
        }

        sealed class OfflineResult : IGraphResult
        {
            public IDictionary<string, object> ResultDictionary
            {
                get { return null; }
            }

            public Texture2D Texture
            {
                get { return null; }
            }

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
