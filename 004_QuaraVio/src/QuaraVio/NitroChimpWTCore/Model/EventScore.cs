using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// A racer's score in an event: a time or a number of points. Score is the display and
	/// leaderboard text; PreScore is the text shown before the final score is added up (for
	/// example "120 + 45" on a tournament stage table).
	/// </summary>
	[Serializable()]
	public abstract class EventScore
	{
		[UnityEngine.SerializeField] private string preScore;

		public string PreScore
		{
			get { return preScore; }
			set { preScore = value; }
		}

		/// <summary>
		/// The score as text.
		/// </summary>
		public abstract string Score { get; }

		/// <summary>
		/// True while no score has been recorded (a zero time or zero points).
		/// </summary>
		public abstract bool IsScoreZero { get; }

		/// <summary>
		/// True when this score beats the other one. A missing score, or one of another kind, is
		/// always beaten.
		/// </summary>
		public abstract bool IsBetterThan(EventScore otherScore);

		public override string ToString()
		{
			return Score;
		}
	}
}
