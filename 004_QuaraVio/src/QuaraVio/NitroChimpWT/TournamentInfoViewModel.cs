/*
 * Lets an operator view and edit the pro tournament's id and date range. Start fetches the
 * tournament info record through the repository agent, keeps the first one in ServerInfo and fills
 * the three input fields from it. SaveTournamentInfo builds a fresh record from ServerInfo's keys
 * and daily fields plus the parsed field texts, then saves it asynchronously. The save therefore
 * relies on an earlier fetch; before one completes, the defaults of a new TournamentInfoItem are
 * copied instead.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using System;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWTCore.Model;


namespace QuaraVio.NitroChimpWT
{
public class TournamentInfoViewModel : BaseBehaviour
{
		#region Fields

		public InputField tournIdText;
		public InputField dateStartText;
		public InputField dateEndText;

		/// <summary>
		/// Repository agent shared by the fetch and the save; it is created together with the
		/// component.
		/// </summary>
		private QuaraVio.NitroChimpWT.Adapters.Repository.AgentTournament AgentTournament = new QuaraVio.NitroChimpWT.Adapters.Repository.AgentTournament ();
		/// <summary>
		/// Holds the last record fetched from the server; it starts as an empty item so CloneInfo
		/// can still copy from it before any fetch completes.
		/// </summary>
		private TournamentInfoItem serverInfo = new TournamentInfoItem ();


		#endregion

		public TournamentInfoItem ServerInfo
		{
			get { return serverInfo; }
			set { serverInfo = value; }
		}



		public void Start ()
		{
			GetServerInfo ();
		}

		public void SaveTournamentInfo ()
		{
			SaveTournamentInfo (null);
		}

		public void SaveTournamentInfo (Action<bool> actionResult)
		{
			if (AgentTournament != null) {
				TournamentInfoItem item = new TournamentInfoItem ();
				// Copying the keys first makes the save address the same row that was fetched, and
				// keeps the daily fields unchanged.
				CloneInfo (item);
				item.TournamentIdPro = tournIdText.text;
				// Parsing uses the current culture, matching the "d" format used when the fields
				// were filled; text that cannot be parsed throws here, before anything is sent.
				item.DateProStartTicks = Convert.ToDateTime (dateStartText.text).Date.Ticks;
				// The end is stored as the last second of the chosen day: midnight plus one day
				// minus one second gives 23:59:59 of that same day.
				item.DateProEndTicks = Convert.ToDateTime (dateEndText.text).Date.AddDays (1).AddSeconds (-1).Ticks;
				AgentTournament.SaveTournamentInfoAsync (item,
					complete => {
						// The reply can arrive after the component is gone; in that case neither
						// the log nor the caller's callback runs.
						if (!IsDisposed) {
							if (complete) {
								Quavarel.Log ("--> Save Torurnament info");
							}
							if (actionResult != null) {
								actionResult (complete);
							}
						}
					});
			}

		}

		public void GetServerInfo ()
		{
			GetServerInfo (null);
		}

		public void GetServerInfo (Action actionResult)
		{
			if (AgentTournament != null) {
				AgentTournament.GetTournamentInfoAsync (
					info => {
						if (!IsDisposed) {
							// Only the first record is used; a null or empty reply leaves the
							// fields as they were, but actionResult still runs.
							if (info != null && info.Count > 0) {
								ServerInfo = info [0];

								QuaraVio.Core.Quavarel.Log (string.Format ("--> Info - TournamentIdDaily: {0}, TournamentIdPro: {1}, DateDaily: {2}, DateProStart: {3}, DateProEnd: {4}",
									ServerInfo.TournamentIdDaily,
									ServerInfo.TournamentIdPro,
									ServerInfo.DateDaily.ToString (),
									ServerInfo.DateProStart.ToString (),
									ServerInfo.DateProEnd.ToString ()));

								tournIdText.text = ServerInfo.TournamentIdPro;
								// Dates are shown in the current culture's short date format, which
								// SaveTournamentInfo parses back with the current culture.
								dateStartText.text = ServerInfo.DateProStart.ToString ("d");
								dateEndText.text = ServerInfo.DateProEnd.ToString ("d");
							}
							if (actionResult != null) {
								actionResult ();
							}
						}
					});
			}
		}

		private void CloneInfo (TournamentInfoItem tournamentItem)
		{
			tournamentItem.PartitionKey = ServerInfo.PartitionKey;
			tournamentItem.RowKey = ServerInfo.RowKey;
			tournamentItem.TournamentIdDaily = ServerInfo.TournamentIdDaily;
			tournamentItem.DateDailyTicks = ServerInfo.DateDailyTicks;
		}

}
}
