/*
 * Sends a first-place push to friends once the player tops an event's friend leaderboard. Services
 * come from the Quavarel container through lazy properties; each property caches its service once
 * it resolves and returns null until it can. SendPushNotification does its work only while
 * CanSendPush is true and only outside the editor. It reads the signed-in player's friends, adds
 * the player, fetches the event leaderboard for those ids, and starts the PushNotification
 * coroutine for everyone ranked below the player. The component registers itself as a singleton in
 * Awake and unregisters in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT
{
    public class PushUserNotification : MonoBehaviour
    {
        PushControl pushControl = new PushControl();

        public ProfileManager ProfileManager
        {
            get
            {
                // Tries the container again on each access until the manager resolves, then keeps
                // returning the cached instance.
                if (profileManager == null && Core.Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Core.Quavarel.Resolve<ProfileManager>();
                }

                return profileManager;
            }
        }

        protected ISocial Social
        {
            get
            {
                if (social == null && Core.Quavarel.CanResolve<ISocial>())
                {
                    social = Core.Quavarel.Resolve<ISocial>();
                }

                return social;
            }
        }

        protected ILeaderboard AgentLeaderboard
        {
            get
            {
                if (leaderboard == null && Core.Quavarel.CanResolve<ILeaderboard>())
                {
                    leaderboard = Core.Quavarel.Resolve<ILeaderboard>();
                }

                return leaderboard;
            }
        }

        public ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                if (levelLoaderCache == null && Core.Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    levelLoaderCache = Core.Quavarel.Resolve<ILevelLoaderCache>();
                }

                return levelLoaderCache;
            }
        }

        /// <summary>
        /// Returns null when no level loader cache resolves.
        /// </summary>
        public RaceEvent CurrentEvent
        {
            get
            {
                RaceEvent currentEvent = null;

                if (LevelLoaderCache != null)
                {
                    currentEvent = LevelLoaderCache.CurrentEvent;
                }

                return currentEvent;
            }
        }

        /// <summary>
        /// Set true in Start and false after the first send attempt, so later calls do nothing
        /// until a caller sets it true again.
        /// </summary>
        public bool CanSendPush { get; set; }

        private ILeaderboard leaderboard;
        private ISocial social;
        private ProfileManager profileManager;

        private ILevelLoaderCache levelLoaderCache;

        void Start()
        {
            CanSendPush = true;
        }

        public void SendPushNotification(string eventId) {
			
            if (CanSendPush && (Application.isEditor == false) ) {
                TrackEventType eventType = CurrentEvent.EventType;
				
                // Requests limit - 1 friends so that, with the player added, at most 10 ids go to
                // a leaderboard query that is also capped at 10.
                int limit = 10;
				
                if (Social != null && Social.IsLoggedIn == true) {

                    Social.GetFriendsAsync((limit - 1), delegate(List<string> friendsId) {
					
                        string myFacebookId = ProfileManager.CurrentPlayerProfile.FacebookId;
					
                        if (friendsId.Contains(myFacebookId) == false) {					
                            friendsId.Add(myFacebookId);
                        }
                        if (AgentLeaderboard != null) {
                            AgentLeaderboard.GetLeaderboardsAsync(eventId, eventType, friendsId, limit, delegate(List<LeaderboardItem> serverScores) {
                                                
                                // Pushes go out only when the player holds row 0 and at least one
                                // other entry is on the board. For example, rows [me, A, B] start
                                // coroutines for A and B.
                                if (serverScores.Count >= 2) {
                                    if (serverScores [0].RowKey == myFacebookId) {
										
                                        for (int i = 1; i < serverScores.Count; i++) {
                                            // The string form of StartCoroutine reaches this
                                            // private method by name and passes it one argument.
                                            StartCoroutine("PushNotification", serverScores[i].RowKey);
                                        }
                                    }
                                }
                            });
                        }
                    });
                }
                // Cleared even when the player is not logged in and nothing is sent; the async
                // callbacks can still run afterwards.
                CanSendPush = false;
            }
        }
		
        private IEnumerator PushNotification(string facebookId)
        {
            WWWForm form = new WWWForm();
            form.AddField("fb_id", facebookId);
			
			
            string currentUserName = this.ProfileManager.CurrentPlayerProfile.Name;
			
            // When a social service is present, its user name replaces the profile name.
            if (this.Social != null)
            {
                currentUserName = this.Social.UserName;
            }
			
            form.AddField ("user_name", currentUserName);
            // Waits one frame before sending the request.
            yield return null;
			
            string url = "http://www.push-service.example/nitrowt/notification/first_place.php";
			
            WWW download = new WWW(url, form);
            yield return download;
			
            if(!string.IsNullOrEmpty(download.error))
            {
                Core.Quavarel.Log(download.error);
            } 
            else 
            {
                Core.Quavarel.Log("Finished push notification");
            }
            // Saves the push control as JSON whether or not the request failed.
            PlayerPrefs.SetString("C2.PushControl", fastJSON.JSON.Instance.ToJSON(pushControl));
        }
		
        private void Awake()
        {
            Core.Quavarel.RegisterSingleton(this);
        }
		
        private void OnDestroy()
        {
            Core.Quavarel.UnregisterSingleton<PushUserNotification>();
        }
    }

}
