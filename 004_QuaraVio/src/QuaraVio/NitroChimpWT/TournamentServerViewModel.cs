/*
 * Tracks the player's tournament state from three sources: the server reward record (TournServer),
 * the tournament schedule (TournInfo) and the local player profile's active tournaments and
 * scores. Services are resolved lazily through Quavarel and cached once found. GetTournInfo stores
 * the server time together with the realtimeSinceStartup at which it arrived. Counter,
 * CounterDaily, CounterPro and RewardServer estimate the current server time by adding the
 * realtime that has passed since then, so GetTournInfo should complete before they are used.
 * Reward eligibility comes from comparing the last reward dates in TournServer with the server
 * date.
 */
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT.TrimProfile;
using QuaraVio.NitroChimpWTCore.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;


namespace QuaraVio.NitroChimpWT
{
	public class TournamentServerViewModel : BaseBehaviour
	{
		#region Fields

		/// <summary>
		/// Realtime at which TournInfo last arrived, used as the anchor for estimating server time.
		/// It stays 0 until then, so elapsed time counts from application start.
		/// </summary>
		private float myInfoSinceStartup;

		private ISocial social;
		private ProfileManager profileManager;
		private IDialogBox dialogBox;
		private ITournament tournament;

		private List<MentorStudentListItem> listResults = new List<MentorStudentListItem> ();

		private TournamentServerItem tournServer = new TournamentServerItem ();
		private TournamentInfoItem tournInfo = new TournamentInfoItem ();

		#endregion
		#region Properties

		/// <summary>
		/// The Daily* and Pro* countdown parts, in text and numeric form, are filled only by
		/// CounterDaily and CounterPro.
		/// </summary>
		public string DailyHours { get; set; }

		public int DailyHoursInt { get; set; }

		public string DailyMinutes { get; set; }

		public int DailyMinutesInt { get; set; }

		public string DailySeconds { get; set; }

		public int DailySecondsInt { get; set; }

		public string ProDays { get; set; }

		public int ProDaysInt { get; set; }

		public string ProHours { get; set; }

		public int ProHoursInt { get; set; }

		public string ProMinutes { get; set; }

		public int ProMinutesInt { get; set; }

		public string ProSeconds { get; set; }

		public int ProSecondsInt { get; set; }

		/// <summary>
		/// Player score first, then AI scores, sorted highest first; the list is empty when no
		/// ProfileManager can be resolved.
		/// </summary>
		public List<TournamentTrimProfile.DataScore> TournamentScores
		{
			get {
				List<TournamentTrimProfile.DataScore> result = new List<TournamentTrimProfile.DataScore> ();
				if (ProfileManager != null) {
					result = TournScoresBase (ProfileManager.CurrentPlayerProfile.Tournament);
					result = result.OrderByDescending (o => o.score).ToList ();
				}
				return result;
			}
		}

		public List<TournamentTrimProfile.DataScore> TournamentProScores
		{
			get {
				List<TournamentTrimProfile.DataScore> result = new List<TournamentTrimProfile.DataScore> ();
				if (ProfileManager != null) {
					result = TournScoresBase (ProfileManager.CurrentPlayerProfile.TournamentPro);
					result = result.OrderByDescending (o => o.score).ToList ();
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the dialog box.
		/// </summary>
		/// <value>The dialog box.</value>
		public IDialogBox DialogBox
		{
			get {
				// A resolved dialog box that is already disposed is dropped, so the next get tries
				// to resolve it again.
				if (dialogBox == null && Quavarel.CanResolve<IDialogBox> ()) {
					dialogBox = Quavarel.Resolve<IDialogBox> ();
					if (dialogBox != null && dialogBox.IsDisposed)
						dialogBox = null;
				}
				return dialogBox;
			}
		}

		public TournamentServerItem TournServer
		{
			get { return tournServer; }
			set { tournServer = value; }
		}

		public TournamentInfoItem TournInfo
		{
			get { return tournInfo; }
			set { tournInfo = value; }
		}

		public IList<MentorStudentListItem> ListResults
		{
			get { return listResults; }
		}

		public bool IsLoggedIn
		{
			get { return Social != null && Social.IsLoggedIn; }
		}

		#endregion

		#region Service properties
		protected ProfileManager ProfileManager
		{
			get {
				// Stays null while the service is not registered, so each later access retries the
				// resolve.
				if (profileManager == null && Quavarel.CanResolve<ProfileManager> ()) {
					profileManager = Quavarel.Resolve<ProfileManager> ();
				}

				return profileManager;
			}
		}

		protected ISocial Social
		{
			get {
				if (social == null && Quavarel.CanResolve<ISocial> ()) {
					social = Quavarel.Resolve<ISocial> ();
				}

				return social;
			}
		}

		protected ITournament AgentTournament
		{
			get {
				if (tournament == null && Quavarel.CanResolve<ITournament> ()) {
					tournament = Quavarel.Resolve<ITournament> ();
				}
				return tournament;
			}
		}
		#endregion


		#region Life cycle

		/// <summary>
		/// Clears the badge on every tournament item whose id matches the active daily tournament
		/// id; each guard has to pass before the loop runs.
		/// </summary>
		public void Reward (int reward)
		{
			if (ProfileManager != null && ProfileManager.CurrentPlayerProfile.TournamentItems != null && ProfileManager.CurrentPlayerProfile.Tournament != null &&
				ProfileManager.CurrentPlayerProfile.TournamentItems.items != null && ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length > 0) {
				for (int i = 0; i < ProfileManager.CurrentPlayerProfile.TournamentItems.items.Length; i++) {
					if (ProfileManager.CurrentPlayerProfile.TournamentItems.items [i].id == ProfileManager.CurrentPlayerProfile.Tournament.tournamentId) {
						ProfileManager.CurrentPlayerProfile.TournamentItems.items [i].badge = false;
					}
				}
			}
		}

		public void RewardServer (int reward, Action<bool> actionResult)
		{
			if (AgentTournament != null && Social != null) {
				// The copy keeps both reward timestamps from TournServer; the partition and row
				// keys are then replaced by "0" and the user's id.
				TournamentServerItem tournamentItem = new TournamentServerItem ();
				CloneMyInfo (tournamentItem);
				tournamentItem.PartitionKey = "0";
				tournamentItem.RowKey = Social.UserId;
				tournamentItem.RewardType = reward;


				AgentTournament.SaveTournamentAsync (tournamentItem, complete => {
					if (!IsDisposed) {
						if (complete) {
							// Estimated server "now" in ticks, at 10,000,000 ticks per second: a
							// server time T plus 90.5 s of realtime gives T + 905,000,000.
							long epochSinceStartUp = TournInfo.DateServerTicks + (long)((Time.realtimeSinceStartup - myInfoSinceStartup) * 10000000); 

							// Type 0 stamps the daily reward and type 1 the pro reward; any other
							// value updates neither local field.
							switch (tournamentItem.RewardType)
							{
							case 0:
								TournServer.DateRewardTournamentTicks = epochSinceStartUp;
								break;
							case 1:
								TournServer.DateRewardTournamentProTicks = epochSinceStartUp;
								break;
							}
							Quavarel.Log ("--> RewardServer");
						}
						if (actionResult != null) {
							actionResult (complete);
						}
					}
				});
			}
		}

		public void GetTournServer (Action actionResult)
		{
			//Get my info
			if (AgentTournament != null) {
				AgentTournament.GetTournamentAsync (
					info => {
						if (!IsDisposed) {
							// Only the first record is kept; a null or empty reply leaves
							// TournServer unchanged while actionResult still runs.
							if (info != null && info.Count>0) {
								TournServer = info [0];

								QuaraVio.Core.Quavarel.Log (string.Format ("--> Info - , DateRewardTournament: {0}, DateRewardTournamentPro: {1}",
									TournServer.DateRewardTournament.ToString (),									
									TournServer.DateRewardTournamentPro.ToString ()));

							}
							if (actionResult != null) {
								actionResult ();
							}
						}
					});
			}
		}

		public void GetTournInfo (Action actionResult)
		{
			if (AgentTournament != null) {
				AgentTournament.GetTournamentInfoAsync (
					info => {
						if (!IsDisposed) {
							if (info != null && info.Count > 0) {
								TournInfo = info [0];
								QuaraVio.Core.Quavarel.Log (string.Format ("--> Server - DateServer: {0}, TournamentIdDaily: {1}, TournamentIdPro: {2}, DateDaily: {3}, DateProStart: {4}, DateProEnd: {5}",
									TournInfo.DateServer.ToString (),
									TournInfo.TournamentIdDaily,
									TournInfo.TournamentIdPro,
									TournInfo.DateDaily.ToString (),
									TournInfo.DateProStart.ToString (),
									TournInfo.DateProEnd.ToString ()));

								// Taken together with TournInfo so Counter can add the realtime
								// elapsed since this server time.
								myInfoSinceStartup = Time.realtimeSinceStartup;
							}
							if (actionResult != null) {
								actionResult ();
							}
						}
					});
			}
		}
		#endregion
		#region Unity callbacks

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start ()
		{
			// Registered as a singleton so other code can resolve this view model through Quavarel.
			Quavarel.RegisterSingleton<TournamentServerViewModel> (this);

			// Facebook events subscriptions
			Quavarel.EventAggregator.GetEvent<QuaraVio.Core.Facebook.Events.FacebookLoginEvent> ().Subscribe (OnFacebookLogin);

			base.Start ();
		}

		#endregion

		#region Eventhandlers

		protected void OnFacebookLogin ()
		{
		}

		protected override void OnDestroy ()
		{
			// Removes the subscription that Start made.
			Quavarel.EventAggregator.GetEvent<QuaraVio.Core.Facebook.Events.FacebookLoginEvent> ().Unsubscribe (OnFacebookLogin);
			base.OnDestroy ();
		}
		#endregion

		/// <summary>
		/// True only when the last daily reward falls on a different day than the server date and
		/// some time is still left before the next server midnight.
		/// </summary>
		public bool CanGetRewardDaily ()
		{
			bool result = false;
			DateTime serverDate = TournServer.DateRewardTournament;
			if (serverDate.Date != TournInfo.DateServer.Date) {
				// The target is the next server midnight; Counter stops one second before it.
				float seconds = Counter (TournInfo.DateServer.AddDays (1).Date);
				if (seconds > 0) {
					result = true;
				}
			}
			return result;
		}

		public void CounterDaily ()
		{
			float seconds = Counter (TournInfo.DateServer.AddDays (1).Date);

			TimeSpan interval = SecondsToTimeSpan (seconds);
			DailyHours = interval.Hours.ToString ();
			DailyMinutes = interval.Minutes.ToString ();
			DailySeconds = interval.Seconds.ToString ();

			DailyHoursInt = interval.Hours;
			DailyMinutesInt = interval.Minutes;
			DailySecondsInt = interval.Seconds;
		}

		/// <summary>
		/// Seconds from the estimated server "now" until one second before dtEnd. With DateServer
		/// at 22:00:00, dtEnd at the next midnight and 600 s elapsed, this gives 7199 − 600 = 6599.
		/// </summary>
		public float Counter (DateTime dtEnd)
		{
			//different of seconds
			return (float)(dtEnd.AddSeconds (-1) - TournInfo.DateServer).TotalSeconds - (Time.realtimeSinceStartup - myInfoSinceStartup);
		}

		private TimeSpan SecondsToTimeSpan (float secs)
		{
			// The cast truncates fractional ticks; a negative count gives a negative span, and all
			// its parts come out negative.
			return new TimeSpan ((long)(10000000 * secs));
		}

		public void CounterPro ()
		{
			// If DateProEnd is 23:59:59 of its day, AddDays(1).Date is the following midnight, so
			// the countdown ends at 23:59:59 of the end day.
			float seconds = Counter (TournInfo.DateProEnd.AddDays (1).Date);

			TimeSpan interval = SecondsToTimeSpan (seconds);
			// Unlike the daily countdown, Days is kept here because the pro period can span
			// several days.
			ProDays = interval.Days.ToString ();
			ProHours = interval.Hours.ToString ();
			ProMinutes = interval.Minutes.ToString ();
			ProSeconds = interval.Seconds.ToString ();

			ProDaysInt = interval.Days;
			ProHoursInt = interval.Hours;
			ProMinutesInt = interval.Minutes;
			ProSecondsInt = interval.Seconds;
		}

		/// <summary>
		/// Copies the keys and both reward timestamps, so a save changes only the fields the caller
		/// overwrites afterwards.
		/// </summary>
		private void CloneMyInfo (TournamentServerItem tournamentItem)
		{
			tournamentItem.PartitionKey = TournServer.PartitionKey;
			tournamentItem.RowKey = TournServer.RowKey;
			tournamentItem.DateRewardTournamentTicks = TournServer.DateRewardTournamentTicks;
			tournamentItem.DateRewardTournamentProTicks = TournServer.DateRewardTournamentProTicks;
		}

		/// <summary>
		/// Only a changed id replaces the daily profile entry, with a new one holding that id and
		/// event index 0, and then saves the profile; passing the same id changes nothing.
		/// </summary>
		public void SaveTournIdActive (string tournamentId)
		{
			if (ProfileManager != null) {
				string tournId = ProfileManager.CurrentPlayerProfile.Tournament.tournamentId;
				if (tournId != tournamentId) {
					TournamentTrimProfile tournTrimProfile = new TournamentTrimProfile {
						tournamentId = tournamentId,
						currEvtIndex = 0
					};
					ProfileManager.CurrentPlayerProfile.Tournament = tournTrimProfile;
					ProfileManager.SaveCurrentPlayerProfile ();
				}
			}
		}

		public void SaveTournProIdActive (string tournamentProId)
		{
			if (ProfileManager != null) {
				string tournProId = ProfileManager.CurrentPlayerProfile.TournamentPro.tournamentId;
				if (tournProId != tournamentProId) {
					TournamentTrimProfile tournTrimProfile = new TournamentTrimProfile {
						tournamentId = tournamentProId,
						currEvtIndex = 0
					};
					ProfileManager.CurrentPlayerProfile.TournamentPro = tournTrimProfile;
					ProfileManager.SaveCurrentPlayerProfile ();
				}
			}
		}

		/// <summary>
		/// Returns the active daily tournament id, or an empty string when no ProfileManager can be
		/// resolved.
		/// </summary>
		public string TournanemtIdActive ()
		{
			if (ProfileManager != null) {
				return ProfileManager.CurrentPlayerProfile.Tournament.tournamentId;
			} else {
				return string.Empty;
			}
		}

		public string TournanemtProIdActive ()
		{
			if (ProfileManager != null) {
				return ProfileManager.CurrentPlayerProfile.TournamentPro.tournamentId;
			} else {
				return string.Empty;
			}
		}

		public int TournamentEventIndex ()
		{
			if (ProfileManager != null) {
				return ProfileManager.CurrentPlayerProfile.Tournament.currEvtIndex;
			} else {
				return 0;
			}
		}

		public int TournamentProEventIndex ()
		{
			if (ProfileManager != null) {
				return ProfileManager.CurrentPlayerProfile.TournamentPro.currEvtIndex;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// The daily id counts as current only until a reward has been recorded on the server's
		/// current day; after that it returns an empty string.
		/// </summary>
		public string CurrentTournamentDaily ()
		{
			if (TournInfo.DateServer.Date != TournServer.DateRewardTournament.Date) {
				return TournInfo.TournamentIdDaily;
			}
			return string.Empty;
		}

		public string CurrentTournamentPro ()
		{
			// The comparisons are strict, so a server time exactly at the start or the end returns
			// an empty string.
			if (TournInfo.DateServer > TournInfo.DateProStart &&
				TournInfo.DateServer < TournInfo.DateProEnd) {
				return TournInfo.TournamentIdPro;
			}
			return string.Empty;
		}

		/// <summary>
		/// The player score is added first, then each AI score in array order; a null player score
		/// or a null or empty AI array adds nothing, and the callers do the sorting.
		/// </summary>
		private List<TournamentTrimProfile.DataScore> TournScoresBase (TournamentTrimProfile tournTrim)
		{
			List<TournamentTrimProfile.DataScore> listScores = new List<TournamentTrimProfile.DataScore> ();
			if (ProfileManager != null) {
				
				if (tournTrim.scorePlayer!=null)
					listScores.Add(tournTrim.scorePlayer);
				
				if (tournTrim.scoresAi != null && tournTrim.scoresAi.Length > 0) {
					for (int i = 0; i < tournTrim.scoresAi.Length; i++) {
						listScores.Add (tournTrim.scoresAi [i]);
					}
				}

			}

			return listScores;
		}


	}
}
