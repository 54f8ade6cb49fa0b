using System;

namespace QuaraVio.NitroChimpWT.TrimProfile
{
	/// <summary>
	/// The short form of a tournament in progress kept in the player profile and the cloud backup:
	/// the tournament, the stage reached and the points of the player and of each AI racer.
	/// </summary>
	[Serializable()]
	public class TournamentTrimProfile
	{
		/// <summary>
		/// The racer id the player has in a tournament.
		/// </summary>
		public const string LOCAL_PLAYER_ID = "localPlayer";

		public string tournamentId = string.Empty;
		public int currEvtIndex;
		public DataScore scorePlayer = new DataScore { id = LOCAL_PLAYER_ID };
		/// <summary>
		/// Null until the first stage has been saved.
		/// </summary>
		public DataScore[] scoresAi;

		/// <summary>
		/// A racer's tournament points.
		/// </summary>
		[Serializable()]
		public class DataScore
		{
			public string id;
			public int score;
		}
	}
}
