/*
 * Adapts Google Play Games services, through Prime31's PlayGameServices calls and GPGManager
 * events, to the LeaderboardsManager base class. Sign-in, score submission and achievement
 * increments each subscribe a success handler and a failure handler to the matching GPGManager
 * events, then start the native call. When an event arrives, the outcome goes once to the caller's
 * result callback. The handlers are also kept in fields, and each new request replaces the
 * previous pair there. Showing leaderboards and achievements only opens the native screens.
 */
using System;
using System.Collections.Generic;
using Prime31;
using QuaraVio.NitroChimpWTCore;
using UnityEngine.SceneManagement;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Utils;
using QuaraVio.Core;
using QuaraVio.Core.SocialScoring;
using QuaraVio.Contracts.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.SocialScoring
{
	public class GooglePlayServicesAdapterAndroid : LeaderboardsManager {

		bool enableDebug = false;

		public override bool IsPlayerAuthenticated {
			get {
				return PlayGameServices.isSignedIn();
			}
		}

		Action<string> OnPlayerAuthenticatedSuccess;
		Action<string> OnPlayerAuthenticatedFailure;

		Action<string, string> OnAchievementReportFail;
		Action<string, bool> OnAchievementReportSuccess;

		Action<string, Dictionary<string, object>> OnPlayerScoreReportFinished;
		Action<string, string> OnPlayerScoreReportFailure;

		protected override bool IsInRace
		{
			get
			{
				return base.IsInRace;
			}

			set
			{
				// The assigned value is not used. The stored flag becomes true exactly when
				// MapHUDIntegration.Instance is null at the moment of assignment.
				base.IsInRace = MapHUDIntegration.Instance == null;
			}
		}

		public override string PlayerAlias
		{
			get
			{
				string username = string.Empty;
				string gServiceName = PlayGameServices.getLocalPlayerInfo().name;

				// Keeps the text before the first space, so "Ab Cd" gives "Ab". With no space, or
				// a space at index 0, the whole name is returned.
				int indexOfFirstChar = gServiceName.IndexOf(' ');
				username = indexOfFirstChar > 0 ? gServiceName.Substring(0, indexOfFirstChar) : gServiceName;

				return username;
			}
		}

		protected override string LoginAnalyticName
		 
		{
			get
			{
				return "playgames_logged_in";
			}
		}

		IDialogBox dialogBox;

		protected override IDialogBox DialogManager
		{
			get
			{
				// Resolved on first access and then cached. It stays null while no IDialogBox can
				// be resolved, and resolving is tried again on the next access.
				if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
				{
					dialogBox = Quavarel.Resolve<IDialogBox>();
				}

				return dialogBox;
			}
		}

		protected override void AuthenticateUser(bool forceAuthentication, Action<bool, string> result)
        {
			bool success = false ;
			string authenticateResult = "Failure";

			// Each handler unsubscribes its own pair from both events first, so only one result is
			// delivered per request, also when a second request is made before the first reply.
			Action<string> authenticatedSuccessHandler = null;
			Action<string> authenticatedFailureHandler = null;
			OnPlayerAuthenticatedSuccess = authenticatedSuccessHandler = (operationResult) =>
			{
				GPGManager.authenticationSucceededEvent -= authenticatedSuccessHandler;
				GPGManager.authenticationFailedEvent -= authenticatedFailureHandler;

				success = true;
				authenticateResult = operationResult;
				Quavarel.Log($"Succeeded at authenticating user to GS Service: [{operationResult}]");
                
				// Stores 0 under CancelledLoginToGS after a successful sign-in and 1 after a
				// failed one.
				PlayerPrefs.SetInt("CancelledLoginToGS", 0);
				result?.Invoke(success, authenticateResult);
			};

			OnPlayerAuthenticatedFailure = authenticatedFailureHandler = (operationResult) =>
			{
				GPGManager.authenticationSucceededEvent -= authenticatedSuccessHandler;
				GPGManager.authenticationFailedEvent -= authenticatedFailureHandler;

				success = false;
				authenticateResult = operationResult;
				Quavarel.Log($"Failed at authenticating user to GS Service: [{operationResult}]");
                
				PlayerPrefs.SetInt("CancelledLoginToGS", 1);
				result?.Invoke(success, authenticateResult);
			};

			// Subscribes through the fields, which hold the same delegates as the local handlers,
			// so each handler's own -= removes exactly this pair.
			GPGManager.authenticationSucceededEvent += OnPlayerAuthenticatedSuccess;
			GPGManager.authenticationFailedEvent += OnPlayerAuthenticatedFailure;

			// forceAuthentication shows the interactive sign-in. Otherwise a silent attempt is
			// made, which reports through the same events.
			if (forceAuthentication)
			{
				PlayGameServices.authenticate();
			}
			else
			{
				Quavarel.Log("GS Service init");	
				PlayGameServices.attemptSilentAuthentication();
			}
		}

		protected override void ReportScoreToLeaderboard(string leaderboardId, long scoreValue, Action<bool, string> result)
        {
			bool success = false;
			string operationResult = "Failure";

			// Declared before they are assigned so that each lambda can unsubscribe both. The
			// handlers react to the next submit event of either kind, whatever leaderboard that
			// event names.
			Action<string, Dictionary<string, object>> scoreFinishedHandler = null;
			Action<string, string> scoreFailureHandler = null;
			OnPlayerScoreReportFinished = scoreFinishedHandler = (succeededLeaderboardID, retrievedScoreSubmitData) =>
			{
				GPGManager.submitScoreSucceededEvent -= scoreFinishedHandler;
				GPGManager.submitScoreFailedEvent -= scoreFailureHandler;

				Quavarel.Log($"Printing retireved data from score submit success");

			if (enableDebug || Debug.isDebugBuild)
				{
					Prime31.Utils.logObject(retrievedScoreSubmitData);
				}
        
				success = true;
				// The success result carries the requested leaderboardId, not
				// succeededLeaderboardID from the event.
				operationResult = leaderboardId;
				result?.Invoke(success, operationResult);
			};

			OnPlayerScoreReportFailure = scoreFailureHandler = (failedLeaderboardID, errorMsg) =>
			{
				GPGManager.submitScoreSucceededEvent -= scoreFinishedHandler;
				GPGManager.submitScoreFailedEvent -= scoreFailureHandler;

			success = false;
			// For example, ID x with error y gives the text: Leaderboard w/ ID [x], error [y].
			operationResult = $"Leaderboard w/ ID [{failedLeaderboardID}], error [{errorMsg}]";
			result?.Invoke(success, operationResult);
			};
        
			GPGManager.submitScoreFailedEvent += OnPlayerScoreReportFailure;
			GPGManager.submitScoreSucceededEvent += OnPlayerScoreReportFinished;
        
			PlayGameServices.submitScore(leaderboardId, scoreValue, string.Empty);
		}

		protected override void ShowNativeLeaderboard(string leaderboardId, Action<bool, string> result)
        {
			bool success = true;
			string operationResult = "No response expeceted";
			PlayGameServices.showLeaderboard(leaderboardId);

			// The result is reported at once as a success, as showing the leaderboard gives no
			// completion signal (a failure would put the retry dialog over the leaderboard).
			result?.Invoke(success, operationResult);
		}

		protected override void ReportAchievementToService(string achievementId, float progressPercentage, Action<bool, string> result)
        {
			string message = "Success";
            bool completed = false;

			// Progress is rounded to a whole number: 0.4 gives 0 and sends nothing, while 2.6
			// gives 3.
			int value = Mathf.RoundToInt(progressPercentage);
			Quavarel.Log($"Attempting to report achievement [{achievementId}] with progress [{progressPercentage}] / rounded [{value}]");

			if (value > 0)
			{
				Action<string, string> achievementFailHandler = null;
				Action<string, bool> achievementSuccessHandler = null;
				OnAchievementReportFail = achievementFailHandler = (achievement, errorMessage) =>
				{
					GPGManager.incrementAchievementFailedEvent -= achievementFailHandler;
					GPGManager.incrementAchievementSucceededEvent -= achievementSuccessHandler;

					message = errorMessage;
					Quavarel.Log($"Failed reporting achievement [{achievement}]: {message}");
					// A failure reports false together with the service's error message.
					result?.Invoke(completed, message);
				};

				OnAchievementReportSuccess = achievementSuccessHandler = (achievement, success) =>
				{
					GPGManager.incrementAchievementFailedEvent -= achievementFailHandler;
					GPGManager.incrementAchievementSucceededEvent -= achievementSuccessHandler;
                    
					Quavarel.Log($"Succeeded reporting achievement [{achievement}]");
					// completed takes the flag from the event, while message stays "Success".
					completed = success;
					result?.Invoke(completed, message);
				};

				GPGManager.incrementAchievementFailedEvent += OnAchievementReportFail;
				GPGManager.incrementAchievementSucceededEvent += OnAchievementReportSuccess;
                
				PlayGameServices.incrementAchievement(achievementId, value);
			}
			else
			{
				// When progress rounds to 0 or below, the caller gets false with the message
				// "Success" and no service call is made.
				result?.Invoke(completed, message);
			}
		}

		protected override void ShowNativeAchievemts()
        {
			PlayGameServices.showAchievements();
		}
	}
}
