/*
 * Saves and reads event leaderboard rows through the Azure custom API, which is reached via the
 * AzureQuery inherited from AgentAzureBase. A save builds a LeaderboardItem and posts it to
 * "InsertLeaderboard". Its PartitionKey is the event id and its RowKey is the current profile's
 * FacebookId. A read posts a LeaderboardRequest to "GetLeaderboards" and hands the returned rows
 * to the caller. The profile, social and notification services come lazily from the Quavarel
 * container through the properties, so each may stay null until that type is registered.
 */
namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using System;
    using System.Collections.Generic;
    using Bitrave.Azure;
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
    using QuaraVio.Core.Interfaces;
    using QuaraVio.NitroChimpWTCore.Controllers;
    using UnityEngine;
    using QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure;
    using QuaraVio.NitroChimpWTCore.Model;

    /// <summary>
    /// Leaderboard adapter over the Azure custom API. Every server answer is passed to the caller
    /// through Quavarel.Timer with a zero delay rather than straight from the network callback.
    /// </summary>
    public class AgentLeaderboard : AgentAzureBase, ILeaderboard
    {
        /// <summary>
        /// Cached services; each stays null until its property first resolves it.
        /// </summary>
        private ProfileManager profileManager;
        private ISocial facebook;
        private PushUserNotification userNotification;

        public AgentLeaderboard()
        {

        }

        protected PushUserNotification UserNotification
        {
            get
            {
                // Resolves only when the cache is empty and Quavarel can resolve the type.
                // Otherwise it returns null and tries again on the next read.
                if (this.userNotification == null && Quavarel.CanResolve<PushUserNotification>())
                {
                    this.userNotification = Quavarel.Resolve<PushUserNotification>();
                }
                
                return this.userNotification;
            }
        }

        public ProfileManager ProfileManager
        {
            get
            {
                if (this.profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    this.profileManager = Quavarel.Resolve<ProfileManager>();
                }

                return this.profileManager;
            }
        }

        protected ISocial Facebook
        {
            get
            {
                if (this.facebook == null && Quavarel.CanResolve<ISocial>())
                {
                    this.facebook = Quavarel.Resolve<ISocial>();
                }

                return this.facebook;
            }
        }

        public void SaveLeaderboardAsync(string eventId, string totalScore, DateTime totalTime, Action<bool> actionResult)
        {
            // When PausePanelIntegration.wonWithCheat is set, nothing is built or sent and the
            // method returns at once.
            if (PausePanelIntegration.wonWithCheat)
            {
                return;
            }

            // The racer name comes from the social account first. It falls back to the current
            // profile name when the service is missing or its UserName is empty. ProfileManager
            // must resolve here, because CurrentPlayerProfile is read without a null check.
            string strName = string.Empty;

            if (this.Facebook != null)
            {
                strName = this.Facebook.UserName;
            }

            if (string.IsNullOrEmpty(strName))
            {
                strName = this.ProfileManager.CurrentPlayerProfile.Name;
            }

            // Ticks counts 100-nanosecond steps, so a totalTime of DateTime.MinValue plus 90
            // seconds is stored as 900,000,000.
            var leaderItem = new LeaderboardItem()
            {
                PartitionKey = eventId,
                RowKey = this.ProfileManager.CurrentPlayerProfile.FacebookId,
                RacerName = strName,
                TotalScore = totalScore,
                TotalTimeTicks = totalTime.Ticks
            };

            // The insert goes out only when there is a query object, the profile has a non-empty
            // FacebookId to use as RowKey, and the network is reachable in some way. In every
            // other case the method reports false synchronously, before it returns.
            if (this.AzureQuery != null && !string.IsNullOrEmpty(leaderItem.RowKey)
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<LeaderboardItem, LeaderboardItem>(leaderItem, "InsertLeaderboard", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            // A non-null response with no Error counts as success.
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }

                            Debug.Log("--> InsertLeaderboard");

                            if (actionResult != null)
                            {
                                actionResult.Invoke(result);
                            }
                        }, 0f);
                });
            }
            else
            {
                Quavarel.LogWarning("Azure initialization is null or RowKey is null.");

                if (actionResult != null)
                {
                    actionResult.Invoke(false);
                }
            }
        }

        public void GetLeaderboardsAsync(string eventId, TrackEventType eventType, List<string> friends, int limit, Action<List<LeaderboardItem>> actionResult)
        {
            // Starts empty, so each path that calls back without server data hands over an empty
            // list rather than null.
            List<LeaderboardItem> leaderboardList = new List<LeaderboardItem>();

            if (!string.IsNullOrEmpty(eventId))
            {
                if (this.AzureQuery != null)
                {
                    // friends is copied with ToArray, so the caller must pass a non-null list.
                    var request = new LeaderboardRequest()
                    {
                        EventId = eventId,
                        EventType = eventType,
                        FacebookIds = friends.ToArray(),
                        Limit = limit
                    };

                    this.AzureQuery.ApiCall<LeaderboardItem, LeaderboardRequest>(request, "GetLeaderboards", (response) =>
                    {
                        Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            if (string.IsNullOrEmpty(response.Error))
                            {
                                // On an empty Error the empty list is replaced by the server's
                                // ResponseData exactly as returned; on an error the caller still
                                // gets the empty list.
                                leaderboardList = response.ResponseData;
                            }
                            else
                            {
                                Quavarel.LogWarning("Azure warning " + response.Error);
                            }

                            if (actionResult != null)
                            {
                                actionResult.Invoke(leaderboardList);
                            }
                        }, 0f);
                    });
                }
            }
            else
            {
                // An empty or null eventId skips the server and answers synchronously with the
                // empty list.
                if (actionResult != null)
                {
                    actionResult.Invoke(leaderboardList);
                }
            }
        }
    }
}
