/*
 * Sends mentor/student relation updates and queries through the AzureQuery custom API inherited
 * from AgentAzureBase. Every method first requires four things: the social service resolves, it
 * reports a logged-in user, AzureQuery is set, and the network is reachable. If any check fails,
 * the method calls back at once with a default: false, an empty list, DateTime.UtcNow or 0. Write
 * methods post a MentorStudentItem to an Insert… API and reduce the answer to a bool. Read methods
 * post a UserIdRequest or MentorStudentRequest and pass back either the rows or a value from the
 * first row, through a zero-delay Quavarel.Timer event.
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

    public class AgentMentorStudent : AgentAzureBase, IMentorStudent
    {
        /// <summary>
        /// Cached services, filled lazily by the properties below.
        /// </summary>
        private ProfileManager profileManager;
        private ISocial facebook;

        public AgentMentorStudent()
        {

        }

        public ProfileManager ProfileManager
        {
            get
            {
                // Resolves only when the cache is empty and Quavarel can resolve the type. It
                // returns null otherwise and retries on the next read.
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

        /// <summary>
        /// Posts the item unchanged to "InsertMenStuStatus". The callback gets true only for a
        /// non-null response with an empty Error. It gets false both on a failed answer and when
        /// the precondition check fails.
        /// </summary>
        public void ChangeStatusAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            // The conditions are evaluated left to right, so IsLoggedIn is read only after the
            // social service has resolved.
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertMenStuStatus", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            // Success means a response object came back with no Error.
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }

                            if (actionResult != null)
                            {
                                actionResult.Invoke(result);
                            }
                        }, 0f);
                });
            }
            else
            {
                // This branch answers synchronously, before the method returns, while the server
                // path answers later from the timer.
                Quavarel.LogWarning("Azure initialization is null or RowKey is null.");

                if (actionResult != null)
                {
                    actionResult.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Same flow and success rule as ChangeStatusAsync, against "InsertMenStuGraduate".
        /// </summary>
        public void GraduateAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertMenStuGraduate", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }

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

        /// <summary>
        /// Same flow against "InsertGift". After the answer it logs the request's GiftType whether
        /// or not the insert succeeded.
        /// </summary>
        public void SendGiftAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertGift", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }
                            
                            // request is captured by the closure, so GiftType is read when the
                            // timer event runs, after the server answered, not when the call was
                            // made.
                            Quavarel.Log("--> Send Gift: " + request.GiftType);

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

        /// <summary>
        /// Sends the whole item to the update API; the result is true for a non-null response
        /// without an error.
        /// </summary>
        public void MenStuUpdateAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertMenStuUpdate", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }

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

        /// <summary>
        /// Asks "GetMyInfo" for the rows of the logged-in user. The user is identified by the
        /// social UserId, not by a parameter.
        /// </summary>
        public void GetMyInfoAsync(Action<List<MentorStudentItem>> actionResult)
        {
            // Starts empty, so a failed check and an error answer both hand back an empty list
            // rather than null.
            List<MentorStudentItem> result = new List<MentorStudentItem>();

            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                var request = new UserIdRequest()
                {
                    UserId = this.Facebook.UserId
                };

                this.AzureQuery.ApiCall<MentorStudentItem, UserIdRequest>(request, "GetMyInfo", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                    () =>
                    {
                        // On an empty Error the list becomes ResponseData as returned. Otherwise
                        // the warning is logged and the empty list is kept.
                        if (string.IsNullOrEmpty(response.Error))
                        {
                            result = response.ResponseData;
                        }
                        else
                        {
                            Quavarel.LogWarning("Azure warning " + response.Error);
                        }

                        if (actionResult != null)
                        {
                            actionResult.Invoke(result);
                        }
                    }, 0f);
                });
            }
            else
            {
                if (actionResult != null)
                {
                    actionResult.Invoke(result);
                }
            }
        }

        /// <summary>
        /// Answers with one DateTime, taken from the DateResult of the first row of a
        /// "GetRelLastConn" call whose request carries the logged-in social UserId.
        /// </summary>
        public void GetRelLastConnAsync(string facebookId, Action<DateTime> actionResult)
        {
            // This default is captured when the method is called, not when the answer arrives. It
            // is what the callback gets when the check fails, when the answer has an error, or
            // when ResponseData is empty.
            DateTime result = DateTime.UtcNow;

            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                var request = new UserIdRequest()
                {
                    UserId = this.Facebook.UserId
                };

                this.AzureQuery.ApiCall<LongRequest, UserIdRequest>(request, "GetRelLastConn", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                    () =>
                    {
                        if (string.IsNullOrEmpty(response.Error))
                        {
                            // Only the first row is read; any further rows are ignored.
                            if (response.ResponseData.Count > 0)
                            {
                                result = response.ResponseData[0].DateResult;
                            }
                        }
                        else
                        {
                            Quavarel.LogWarning("Azure warning " + response.Error);
                        }

                        if (actionResult != null)
                        {
                            actionResult.Invoke(result);
                        }
                    }, 0f);
                });
            }
            else
            {
                if (actionResult != null)
                {
                    actionResult.Invoke(result);
                }
            }
        }

        /// <summary>
        /// Builds a MentorStudentRequest from the logged-in user's id, the friend ids, the limit
        /// and the status, and passes back the rows from "GetMenStuList".
        /// </summary>
        public void GetMenStuListAsync(List<string> friends, int limit, int status, Action<List<MentorStudentItem>> actionResult)
        {
            List<MentorStudentItem> mentors = new List<MentorStudentItem>();

            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                // friends.ToArray() needs a non-null list; limit and status are sent exactly as
                // given.
                var request = new MentorStudentRequest()
                {
                    FacebookId = this.Facebook.UserId,
                    FacebookIdFriends = friends.ToArray(),
                    Limit = limit,
                    Status = status,
                };

                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentRequest>(request, "GetMenStuList", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                    () =>
                    {
                        // Because an error answer still calls back with the empty list, an empty
                        // result can mean either that there are no rows or that the call failed.
                        if (string.IsNullOrEmpty(response.Error))
                        {
                            mentors = response.ResponseData;
                        }
                        else
                        {
                            Quavarel.LogWarning("Azure warning " + response.Error);
                        }

                        if (actionResult != null)
                        {
                            actionResult.Invoke(mentors);
                        }
                    }, 0f);
                });
            }
            else
            {
                if (actionResult != null)
                {
                    actionResult.Invoke(mentors);
                }
            }
        }

        /// <summary>
        /// Posts to "InsertMenStuRelated" and reports true only when the first returned row names a
        /// related id.
        /// </summary>
        public void AcceptMenStuAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertMenStuRelated", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            // result is overwritten by the branches below whenever the response is
                            // not null and carries no error.
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }
                            else if (response.ResponseData.Count > 0 && !string.IsNullOrEmpty(response.ResponseData[0].FbIdRelated))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }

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

        /// <summary>
        /// Same flow and the same FbIdRelated success rule as AcceptMenStuAsync, against
        /// "InsertMenStuMentorXp".
        /// </summary>
        public void MentorXpAsync(MentorStudentItem request, Action<bool> actionResult)
        {
            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<MentorStudentItem, MentorStudentItem>(request, "InsertMenStuMentorXp", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                        () =>
                        {
                            bool result = response != null && string.IsNullOrEmpty(response.Error);

                            if (!result)
                            {
                                Quavarel.LogError("The data was not updated.");
                            }
                            else if (response.ResponseData.Count > 0 && !string.IsNullOrEmpty(response.ResponseData[0].FbIdRelated))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }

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

        /// <summary>
        /// Returns the Result of the first row of "GetUserLevel" for the given facebookId, or 0.
        /// </summary>
        public void GetUserLevelAsync(string facebookId, Action<int> actionResult)
        {
            int result = 0;

            // The request uses the facebookId argument rather than the logged-in id, but the
            // logged-in check still decides whether the call is made.
            var request = new UserIdRequest()
            {
                UserId = facebookId
            };

            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<IntRequest, UserIdRequest>(request, "GetUserLevel", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                    () =>
                    {
                        if (string.IsNullOrEmpty(response.Error))
                        {
                            // An answer with no rows keeps the default 0, the same value sent when
                            // the call is skipped, so a 0 cannot be told apart from a missing
                            // level.
                            if (response.ResponseData.Count > 0)
                            {
                                result = response.ResponseData[0].Result;
                            }
                        }
                        else
                        {
                            Quavarel.LogWarning("Azure warning " + response.Error);
                        }

                        if (actionResult != null)
                        {
                            actionResult.Invoke(result);
                        }
                    }, 0f);
                });
            }
            else
            {
                // Logged as an error, and the callback then receives 0 synchronously.
                Quavarel.LogError("Azure initialization is null.");

                if (actionResult != null)
                {
                    actionResult.Invoke(result);
                }
            }
        }

        /// <summary>
        /// Same flow as GetUserLevelAsync, against "GetGraduatedCount". It also reports 0 when the
        /// call is skipped, fails or returns no rows.
        /// </summary>
        public void GetGraduatedCountAsync(string facebookId, Action<int> actionResult)
        {
            int result = 0;

            var request = new UserIdRequest()
            {
                UserId = facebookId
            };

            if (this.Facebook != null && this.Facebook.IsLoggedIn && this.AzureQuery != null
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.AzureQuery.ApiCall<IntRequest, UserIdRequest>(request, "GetGraduatedCount", (response) =>
                {
                    Quavarel.Timer.ScheduleTimeEvent(
                    () =>
                    {
                        if (string.IsNullOrEmpty(response.Error))
                        {
                            if (response.ResponseData.Count > 0)
                            {
                                result = response.ResponseData[0].Result;
                            }
                        }
                        else
                        {
                            Quavarel.LogWarning("Azure warning " + response.Error);
                        }

                        if (actionResult != null)
                        {
                            actionResult.Invoke(result);
                        }
                    }, 0f);
                });
            }
            else
            {
                Quavarel.LogError("Azure initialization is null.");

                if (actionResult != null)
                {
                    actionResult.Invoke(result);
                }
            }
        }
    }
}
