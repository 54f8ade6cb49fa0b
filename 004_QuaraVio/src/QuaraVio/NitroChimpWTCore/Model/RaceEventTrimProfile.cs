using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// The short form of a race event profile kept in the cloud backup: the event, whether it is a
	/// tournament, the cups won, the kind of score (0 other, 1 points) and the best score as text.
	/// </summary>
	[Serializable()]
	public class RaceEventTrimProfile
	{
		public string eventId;
		public bool isTournament;
		public int cupsWon;
		public int scoreType;
		public string score;
	}
}
