using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// A score counted in points (stunt and tournament events): more points are better.
	/// </summary>
	[Serializable()]
	public class EventPointsScore : EventScore
	{
		[UnityEngine.SerializeField] private float pointsScore;

		public float PointsScore
		{
			get { return pointsScore; }
			set { pointsScore = value; }
		}

		/// <summary>
		/// The points in full precision, so the text parses back to the same value.
		/// </summary>
		public override string Score
		{
			get { return pointsScore.ToString(); }
		}

		public override bool IsScoreZero
		{
			get { return pointsScore <= 0f; }
		}

		public override bool IsBetterThan(EventScore otherScore)
		{
			var otherPoints = otherScore as EventPointsScore;
			if (otherPoints == null)
			{
				return true;
			}

			return pointsScore > otherPoints.PointsScore;
		}
	}
}
