using System;
using QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// A score counted in time, kept as an offset from DateTime.MinValue (a 1:23.450 run is
	/// MinValue plus 83.45 s): a shorter time is better.
	/// </summary>
	[Serializable()]
	public class EventTimeScore : EventScore
	{
		[UnityEngine.SerializeField] private DateTime scoreTime = DateTime.MinValue;

		public DateTime ScoreTime
		{
			get { return scoreTime; }
			set { scoreTime = value; }
		}

		/// <summary>
		/// The time in the short stopwatch form "mm:ss.fff".
		/// </summary>
		public override string Score
		{
			get { return scoreTime.ConvertToShortStopWatchString(); }
		}

		public override bool IsScoreZero
		{
			get { return scoreTime == DateTime.MinValue; }
		}

		public override bool IsBetterThan(EventScore otherScore)
		{
			var otherTime = otherScore as EventTimeScore;
			if (otherTime == null)
			{
				return true;
			}

			return scoreTime < otherTime.ScoreTime;
		}
	}
}
