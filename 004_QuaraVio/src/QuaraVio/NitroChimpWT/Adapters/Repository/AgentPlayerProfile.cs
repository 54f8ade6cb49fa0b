/*
 * Fetches player profile rows through the AzureQuery custom API inherited from AgentAzureBase.
 * GetAIProfiles posts a MultiplayerFriendsRequest to "MultiplayerFriends" and returns the profile
 * rows. GetControlGroupDebugAsync posts a UserIdRequest to "GetControlGroupDebug" and reduces the
 * first row to two ints. After a server call each answers from a zero-delay Quavarel.Timer event.
 * GetAIProfiles answers an empty list synchronously when the query, the network or the racer count
 * rules out a call. GetControlGroupDebugAsync answers 0, 0 synchronously for an empty user id.
 */
namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using System;
    using System.Collections.Generic;

    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
    using Bitrave.Azure;
    using UnityEngine;
    using QuaraVio.NitroChimpWTCore.Model.Bitrave.Azure;
    using QuaraVio.NitroChimpWTCore.Model;

    public class AgentPlayerProfile : AgentAzureBase, IAgentPlayerProfileAsync
    {
        private PlayerProfileMapper profileMapper;

        public AgentPlayerProfile()
        {

        }

        public void GetAIProfiles(string userId, List<string> friends, int totalRacers, Action<List<PlayerProfileTable>> actionResult)
        {
            List<PlayerProfileTable> profileList = new List<PlayerProfileTable>();

            // A totalRacers of 0 or less skips the server and returns the empty list
            // synchronously. A null AzureQuery or no reachability does the same.
            if (this.AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable && totalRacers > 0)
            {
                // friends is turned into an array, so it must be non-null; totalRacers goes to the
                // server as Racers.
                var request = new MultiplayerFriendsRequest()
                {
                    UserId = userId,
                    Racers = totalRacers,
                    FacebookIds = friends.ToArray()
                };

                this.AzureQuery.ApiCall<PlayerProfileTable, MultiplayerFriendsRequest>(request, "MultiplayerFriends", (response) =>
                {
                    QuaraVio.Core.Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            // The callback always runs; an error answers with an empty list.
                            if (string.IsNullOrEmpty(response.Error))
                            {
                                profileList = response.ResponseData;
                            }

                            if (actionResult != null)
                            {
                                actionResult.Invoke(profileList);
                            }
                        }, 0f);
                });
            }
            else
            {
                if (actionResult != null)
                {
                    actionResult.Invoke(profileList);
                }
            }
        }

        public void GetControlGroupDebugAsync(string userId, Action<int, int> actionResult)
        {
            // Both values default to 0 and stay 0 on an error answer or an empty row list.
            int controlGroup = 0;
            int debugEnable = 0;

            var facebookId = userId;

            if (!string.IsNullOrEmpty(facebookId))
            {
                Quavarel.Log(string.Format("Query control group with id {0}", facebookId));

                if (this.AzureQuery != null)
                {
                    var request = new UserIdRequest()
                    {
                        UserId = facebookId
                    };

                    this.AzureQuery.ApiCall<PlayerProfileTable, UserIdRequest>(request, "GetControlGroupDebug", (response) =>
                    {
                        QuaraVio.Core.Quavarel.Timer.ScheduleTimeEvent(
                            () =>
                            {
                                if (string.IsNullOrEmpty(response.Error))
                                {
                                    List<PlayerProfileTable> playerList = response.ResponseData;
                                    // Only the first row is read. For example, a first row with
                                    // ControlGroup 2 and DebugEnable 1 calls back with (2, 1),
                                    // whatever later rows hold.
                                    if (playerList.Count > 0)
                                    {
                                        controlGroup = playerList[0].ControlGroup;
                                        debugEnable = playerList[0].DebugEnable;
                                    }
                                }
                                else
                                {
                                    Quavarel.LogWarning("Azure warning " + response.Error);
                                }

                                if (actionResult != null)
                                {
                                    actionResult.Invoke(controlGroup, debugEnable);
                                }
                            }, 0f);
                    });
                }
            }
            else
            {
                // An empty or null userId makes no server call and answers (0, 0) synchronously.
                if (actionResult != null)
                {
                    actionResult.Invoke(controlGroup, debugEnable);
                }
            }
        }
    }
}
