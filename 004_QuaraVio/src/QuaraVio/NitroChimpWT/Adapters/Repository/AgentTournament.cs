/*
 * Saves and loads tournament records and tournament info records through the inherited AzureQuery
 * client, and reports each result through a callback. Every method first checks that AzureQuery is
 * set and the device has some network reachability; the two tournament methods also need a
 * resolved social service. If a check fails, the callback runs at once with false or an empty
 * list, and no request is sent. API responses are passed through Quavarel.Timer with zero delay,
 * and the callback runs from there. The profile manager and the social service are looked up in
 * Quavarel on first use and kept.
 */
using Bitrave.Azure;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	public class AgentTournament : AgentAzureBase, ITournament
	{
		private ProfileManager profileManager;

		private QuaraVio.Core.Interfaces.ISocial facebook;

		public AgentTournament()
		{
		}

		public ProfileManager ProfileManager
		{
			get
			{
				// The service is resolved only once it is registered. Until then the field stays
				// null, and each later access tries again.
				if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
				{
					profileManager = Quavarel.Resolve<ProfileManager>();
				}
				return profileManager;
			}
		}

		protected QuaraVio.Core.Interfaces.ISocial Facebook
		{
			get
			{
				if (facebook == null && Quavarel.CanResolve<QuaraVio.Core.Interfaces.ISocial>())
				{
					facebook = Quavarel.Resolve<QuaraVio.Core.Interfaces.ISocial>();
				}
				return facebook;
			}
		}

		public void SaveTournamentAsync(TournamentServerItem tournamentItem, Action<bool> actionResult)
		{
			// Reading Facebook here may be the first thing that resolves the social service. If
			// any check fails, no request is made and the callback gets false immediately.
			if (AzureQuery != null && Facebook != null && Application.internetReachability != NetworkReachability.NotReachable)
			{
				AzureQuery.ApiCall<TournamentServerItem, TournamentServerItem>(tournamentItem, "InsertTournament", delegate(AzureResponse<List<TournamentServerItem>> response)
				{
					// A zero-delay timer event moves the result handling out of the API callback
					// and onto the timer.
					Quavarel.Timer.ScheduleTimeEvent(delegate
					{
						// Success means a response object arrived and carries no error.
						bool succeeded = response != null && string.IsNullOrEmpty(response.Error);
						if (!succeeded)
						{
							Quavarel.LogError("The data was not updated.");
						}
						Debug.Log("--> InsertTournament");
						if (actionResult != null)
						{
							actionResult(succeeded);
						}
					}, 0f);
				});
			}
			else
			{
				Quavarel.LogWarning("Azure initialization is null or RowKey is null.");
				if (actionResult != null)
				{
					actionResult(false);
				}
			}
		}

		public void GetTournamentAsync(Action<List<TournamentServerItem>> actionResult)
		{
			// The list is created before any request. Both the failed-precondition path and the
			// error-response path therefore hand this empty list to the callback.
			List<TournamentServerItem> tournamentList = new List<TournamentServerItem>();
			if (AzureQuery != null && Facebook != null && Application.internetReachability != NetworkReachability.NotReachable)
			{
				// The request sends the social service's UserId as its parameter.
				UserIdRequest parametr = new UserIdRequest
				{
					UserId = Facebook.UserId
				};
				AzureQuery.ApiCall<TournamentServerItem, UserIdRequest>(parametr, "GetTournament", delegate(AzureResponse<List<TournamentServerItem>> response)
				{
					Quavarel.Timer.ScheduleTimeEvent(delegate
					{
						// When the response has error text, the warning is logged and the empty
						// list is kept. Otherwise the server's ResponseData replaces it as the
						// result.
						if (!string.IsNullOrEmpty(response.Error))
						{
							Quavarel.LogWarning("Azure warning " + response.Error);
						}
						else
						{
							tournamentList = response.ResponseData;
						}
						if (actionResult != null)
						{
							actionResult(tournamentList);
						}
					}, 0f);
				});
			}
			else if (actionResult != null)
			{
				actionResult(tournamentList);
			}
		}

		public void SaveTournamentInfoAsync(TournamentInfoItem infoItem, Action<bool> actionResult)
		{
			// Unlike SaveTournamentAsync, this call does not depend on the social service being
			// resolved.
			if (AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable)
			{
				AzureQuery.ApiCall<TournamentInfoItem, TournamentInfoItem>(infoItem, "InsertTournamentInfo", delegate(AzureResponse<List<TournamentInfoItem>> response)
				{
					Quavarel.Timer.ScheduleTimeEvent(delegate
					{
						// Success means a response arrived with empty or null error text. Any
						// other outcome is logged and reported as false.
						bool succeeded = response != null && string.IsNullOrEmpty(response.Error);
						if (!succeeded)
						{
							Quavarel.LogError("The data was not updated.");
						}
						Debug.Log("--> InsertTournament");
						if (actionResult != null)
						{
							actionResult(succeeded);
						}
					}, 0f);
				});
			}
			else
			{
				Quavarel.LogWarning("Azure initialization is null or RowKey is null.");
				if (actionResult != null)
				{
					actionResult(false);
				}
			}
		}

		public void GetTournamentInfoAsync(Action<List<TournamentInfoItem>> actionResult)
		{
			List<TournamentInfoItem> infoList = new List<TournamentInfoItem>();
			if (AzureQuery != null && Application.internetReachability != NetworkReachability.NotReachable)
			{
				// The request is sent with no UserId assigned, and the social service is not
				// consulted.
				UserIdRequest parametr = new UserIdRequest();
				AzureQuery.ApiCall<TournamentInfoItem, UserIdRequest>(parametr, "GetTournamentInfo", delegate(AzureResponse<List<TournamentInfoItem>> response)
				{
					Quavarel.Timer.ScheduleTimeEvent(delegate
					{
						if (!string.IsNullOrEmpty(response.Error))
						{
							Debug.LogWarning("Azure warning " + response.Error);
						}
						else
						{
							// On success the callback receives the server's ResponseData list
							// itself in place of the initial empty list.
							infoList = response.ResponseData;
						}
						if (actionResult != null)
						{
							actionResult(infoList);
						}
					}, 0f);
				});
			}
			else if (actionResult != null)
			{
				actionResult(infoList);
			}
		}
	}
}
