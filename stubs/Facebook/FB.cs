// Stand-in for the Facebook SDK for Unity's FB: app events are not sent; Graph API calls
// fail as they do offline (no network here), answering on the next frame. Nobody is signed in:
// a login asks a person who is not there, so it answers cancelled on the next frame. Only a
// test's own call (SignInForTests) signs a user in; then a login succeeds with that user's token.
using System;
using System.Collections.Generic;
using NativeCallbacks;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        static bool initialized;

        static AccessToken testUser;

        /// <summary>For tests only: signs this user in with these permissions.</summary>
        public static void SignInForTests(string userId, params string[] permissions)
        {
            testUser = new AccessToken(userId, permissions);
            AccessToken.CurrentAccessToken = testUser;
        }

        /// <summary>For tests only: signs the user out.</summary>
        public static void ResetForTests()
        {
            testUser = null;
            AccessToken.CurrentAccessToken = null;
            initialized = false;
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
            if (callback != null)
            {
                IGraphResult result = new OfflineResult("The Graph API can't be reached: there is no network");
                NativeCallbackQueue.Post(() => callback(result));
            }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static void API(string query, HttpMethod method, Action<IResult> callback, WWWForm formData)
        {
            if (callback != null)
            {
                IResult result = new OfflineResult("The Graph API can't be reached: there is no network");
                NativeCallbackQueue.Post(() => callback(result));
            }
        }

        sealed class LoginResult : ILoginResult
        {
            readonly AccessToken token;

            internal LoginResult(AccessToken token)
            {
                this.token = token;
            }

            public string Error
            {
                get { return null; }
            }

            /// <summary>With nobody to sign in, the login dialog is closed without an answer.</summary>
            public bool Cancelled
            {
                get { return token == null; }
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
