/*
 * Each query is answered from the cached fields when it can be, and otherwise by a Graph request
 * whose callback updates the cache and then calls the caller back. Logins asked for before FB.Init
 * finishes are queued in pendingUntilInitialized and replayed by OnInitComplete in the order they
 * were added. Other queries with no cached value and no login answer at once with null or an empty
 * list. OnLoggedIn runs after an interactive login and also when init finds a kept session: it
 * takes the user id from the access token, publishes the login event and then asks Graph for the
 * name. Logout drops every cached value, so the next user starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using QuaraVio.Core;
using QuaraVio.Core.Facebook.Events;
using QuaraVio.Core.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters
{
    /// <summary>
    /// The game's social service (ISocial) over the Facebook SDK: login, the player's name and
    /// picture, the friends who play and their names and pictures. It is created at start-up,
    /// outlives scene loads and registers itself as the ISocial singleton. A successful login
    /// publishes FacebookLoginEvent. Graph answers arrive later; a failed one leaves the value as it
    /// was and answers the caller with an empty value.
    /// </summary>
    public class FacebookAdapter : MonoBehaviour, ISocial
    {
        #region Constants

        /// <summary>
        /// PublishPermission searches the token's permissions for this one, and a publish login
        /// asks for it alone.
        /// </summary>
        private const string PUBLISH_PERMISSION = "publish_actions";

        private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

        /// <summary>
        /// PictureQuery puts this into both width and height, so every picture is asked for as a
        /// 128 by 128 square.
        /// </summary>
        private const int PICTURE_SIZE = 128;

        #endregion

        #region Fields

        private string userId;
        private string userName;
        private Texture userPicture;
        /// <summary>
        /// This list is replaced, not cleared, on a successful friends read and on logout, so a
        /// list already handed out never changes afterwards.
        /// </summary>
        private List<string> friends = new List<string>();

        /// <summary>
        /// Both caches are keyed by Facebook id. Names come from friend lists and from single name
        /// reads; pictures come only from GetPictureFriendAsync.
        /// </summary>
        private readonly Dictionary<string, Texture> friendPictures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, string> friendNames = new Dictionary<string, string>();

        /// <summary>
        /// Requests waiting for the SDK to finish initialising.
        /// </summary>
        private readonly List<Action> pendingUntilInitialized = new List<Action>();

        #endregion

        #region Properties

        public bool IsLoggedIn
        {
            // Both conditions must hold, so this is false until FB.Init has completed, whatever
            // the SDK would report.
            get { return FB.IsInitialized && FB.IsLoggedIn; }
        }

        public bool PublishPermission
        {
            get
            {
                // The permission list is only walked when there is a login and a token that has
                // permissions.
                if (!IsLoggedIn || AccessToken.CurrentAccessToken == null || AccessToken.CurrentAccessToken.Permissions == null)
                {
                    return false;
                }

                foreach (string permission in AccessToken.CurrentAccessToken.Permissions)
                {
                    if (permission == PUBLISH_PERMISSION)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The signed-in user's Facebook id; empty while nobody is signed in.
        /// </summary>
        public string UserId
        {
            get
            {
                // When no id is stored, the id is taken from the token of a logged-in user and
                // then kept; an id set through the setter is returned as it is.
                if (string.IsNullOrEmpty(userId) && IsLoggedIn && AccessToken.CurrentAccessToken != null)
                {
                    userId = AccessToken.CurrentAccessToken.UserId;
                }

                return userId ?? string.Empty;
            }
            set
            {
                userId = value;
            }
        }

        /// <summary>
        /// The signed-in user's name once the Graph API has given it; empty until then.
        /// </summary>
        public string UserName
        {
            get { return userName ?? string.Empty; }
        }

        public Texture UserPicture
        {
            get { return userPicture; }
        }

        /// <summary>
        /// Ids of the friends who play, as last read.
        /// </summary>
        public List<string> Friends
        {
            get { return friends; }
        }

        #endregion

        #region ISocial

        public void LoginAsync(Action<bool> actionResult)
        {
            Login(READ_PERMISSIONS, false, actionResult);
        }

        public void LoginPublishAsync(Action<bool> actionResult)
        {
            // The publish login's answer is true only if the new token holds the publish
            // permission.
            Login(new[] { PUBLISH_PERMISSION }, true, actionResult);
        }

        public void Logout()
        {
            // FB.LogOut needs an initialised SDK, but the cached user and friend data are dropped
            // either way.
            if (FB.IsInitialized)
            {
                FB.LogOut();
            }

            userId = null;
            userName = null;
            userPicture = null;
            friends = new List<string>();
            CleanPictureFriendsCache();
            friendNames.Clear();
        }

        public void GetPictureAsync(Action<Texture> actionResult)
        {
            // A cached picture is answered even without a login; only Logout clears it.
            if (userPicture != null)
            {
                Answer(actionResult, userPicture);
                return;
            }

            if (!IsLoggedIn)
            {
                Answer<Texture>(actionResult, null);
                return;
            }

            // To get here userPicture must be null, so a failed read answers null and leaves
            // nothing cached.
            FB.API(PictureQuery("me"), HttpMethod.GET, result =>
            {
                if (HasAnswer(result) && result.Texture != null)
                {
                    userPicture = result.Texture;
                }

                Answer(actionResult, userPicture);
            });
        }

        /// <summary>
        /// Reads the ids of at most limit friends who play; the caller gets the list read, or an
        /// empty list when it cannot be read.
        /// </summary>
        public void GetFriendsAsync(int limit, Action<List<string>> actionResult)
        {
            if (!IsLoggedIn)
            {
                Answer(actionResult, new List<string>());
                return;
            }

            // The limit goes into the query as given.
            FB.API(string.Format("/me/friends?fields=id,name&limit={0}", limit), HttpMethod.GET, result =>
            {
                List<string> read = new List<string>();

                // An unreadable answer leaves friends unchanged and answers an empty list. An
                // answer that has no data list replaces friends with an empty list.
                if (HasAnswer(result) && result.ResultDictionary != null)
                {
                    object data;

                    if (result.ResultDictionary.TryGetValue("data", out data) && data is IList)
                    {
                        foreach (object entry in (IList)data)
                        {
                            IDictionary<string, object> friend = entry as IDictionary<string, object>;

                            if (friend == null)
                            {
                                continue;
                            }

                            string id = ReadString(friend, "id");

                            // Entries without an id are skipped. A missing or null name keeps any
                            // name cached earlier for that id.
                            if (!string.IsNullOrEmpty(id))
                            {
                                read.Add(id);

                                string name = ReadString(friend, "name");

                                if (name != null)
                                {
                                    friendNames[id] = name;
                                }
                            }
                        }
                    }

                    friends = read;
                }

                Answer(actionResult, read);
            });
        }

        public void GetPictureFriendAsync(string id, Action<Texture> actionResult)
        {
            Texture picture;

            // Only a non-null cached picture counts, and an empty id skips the cache.
            if (!string.IsNullOrEmpty(id) && friendPictures.TryGetValue(id, out picture) && picture != null)
            {
                Answer(actionResult, picture);
                return;
            }

            if (!IsLoggedIn || string.IsNullOrEmpty(id))
            {
                Answer<Texture>(actionResult, null);
                return;
            }

            FB.API(PictureQuery(id), HttpMethod.GET, result =>
            {
                Texture read = null;

                if (HasAnswer(result) && result.Texture != null)
                {
                    read = result.Texture;
                    // Failed reads are not cached, so the next call for the same id asks Graph
                    // again.
                    friendPictures[id] = read;
                }

                Answer(actionResult, read);
            });
        }

        public void GetFriendNameAsync(string id, Action<string> actionResult)
        {
            string name;

            // This cache may already hold the name from an earlier friends read.
            if (!string.IsNullOrEmpty(id) && friendNames.TryGetValue(id, out name))
            {
                Answer(actionResult, name);
                return;
            }

            if (!IsLoggedIn || string.IsNullOrEmpty(id))
            {
                Answer<string>(actionResult, null);
                return;
            }

            FB.API(string.Format("/{0}?fields=name", id), HttpMethod.GET, result =>
            {
                string read = null;

                if (HasAnswer(result) && result.ResultDictionary != null)
                {
                    read = ReadString(result.ResultDictionary, "name");

                    if (read != null)
                    {
                        friendNames[id] = read;
                    }
                }

                Answer(actionResult, read);
            });
        }

        public void CleanPictureFriendsCache()
        {
            friendPictures.Clear();
        }

        #endregion

        #region Methods

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // The adapter registers in Awake, so ISocial can be resolved before the SDK is
            // initialised.
            Quavarel.RegisterSingleton<ISocial>(this);

            // FB.Init is asked for only while the SDK is not initialised; its completion replays
            // the queued logins.
            if (!FB.IsInitialized)
            {
                FB.Init(OnInitComplete);
            }
        }

        private void OnDestroy()
        {
            // Queued logins are dropped with the component.
            pendingUntilInitialized.Clear();

            // Only the registration that points at this instance is removed, so destroying another
            // adapter leaves the current one registered.
            if (Quavarel.CanResolve<ISocial>() && ReferenceEquals(Quavarel.GetSingleton<ISocial>(), this))
            {
                Quavarel.UnregisterSingleton<ISocial>();
            }
        }

        private void OnInitComplete()
        {
            // A session kept from the last run counts as a login.
            if (IsLoggedIn)
            {
                OnLoggedIn();
            }

            // The queue is copied and cleared before running it, so anything a replayed action
            // adds goes to the fresh list and is not run in this pass.
            List<Action> pending = new List<Action>(pendingUntilInitialized);
            pendingUntilInitialized.Clear();

            for (int i = 0; i < pending.Count; i++)
            {
                pending[i]();
            }
        }

        private void Login(IEnumerable<string> permissions, bool publish, Action<bool> actionResult)
        {
            if (!FB.IsInitialized)
            {
                // The closure keeps the original arguments, so the replay repeats the same login.
                pendingUntilInitialized.Add(() => Login(permissions, publish, actionResult));
                return;
            }

            FacebookDelegate<ILoginResult> onLogin = result =>
            {
                // Success needs no error, no cancel and the SDK reporting a login.
                bool success = result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;

                if (success)
                {
                    OnLoggedIn();
                }
                else
                {
                    // A null result is logged as cancelled.
                    Quavarel.LogWarning(string.Format("Facebook login did not complete: {0}", result == null || result.Cancelled ? "cancelled" : result.Error));
                }

                // A publish login answers whether publishing is now allowed.
                Answer(actionResult, publish ? success && PublishPermission : success);
            };

            if (publish)
            {
                FB.LogInWithPublishPermissions(permissions, onLogin);
            }
            else
            {
                FB.LogInWithReadPermissions(permissions, onLogin);
            }
        }

        private void OnLoggedIn()
        {
            // The id is overwritten from the token at each login, and becomes null when there is
            // no token.
            userId = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null;

            // The event is published before the name request returns, so listeners can still see
            // an empty UserName.
            Quavarel.EventAggregator.GetEvent<FacebookLoginEvent>().Publish();

            // A failed read or a missing name leaves userName as it was.
            FB.API("/me?fields=id,name", HttpMethod.GET, result =>
            {
                if (HasAnswer(result) && result.ResultDictionary != null)
                {
                    string name = ReadString(result.ResultDictionary, "name");

                    if (name != null)
                    {
                        userName = name;
                    }
                }
            });
        }

        private static string PictureQuery(string id)
        {
            // PictureQuery("me") gives "/me/picture?type=square&width=128&height=128".
            return string.Format("/{0}/picture?type=square&width={1}&height={1}", id, PICTURE_SIZE);
        }

        private static bool HasAnswer(IResult result)
        {
            // A cancel counts as no answer without a log line; an error is logged.
            if (result == null || result.Cancelled)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                Quavarel.LogWarning("Facebook request failed: " + result.Error);
                return false;
            }

            return true;
        }

        private static string ReadString(IDictionary<string, object> values, string key)
        {
            object value;

            // Values are turned into text with ToString. A missing key or null value gives null,
            // which callers use as the sign to keep what they had.
            return values != null && values.TryGetValue(key, out value) && value != null ? value.ToString() : null;
        }

        private static void Answer<T>(Action<T> actionResult, T value)
        {
            // A null callback is allowed and the value is simply dropped.
            if (actionResult != null)
            {
                actionResult(value);
            }
        }

        #endregion
    }
}
