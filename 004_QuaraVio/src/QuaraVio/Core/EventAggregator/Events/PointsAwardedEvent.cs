/*
 * Defines the points-awarded event and its payload: a viewport position, the point count, a label
 * flag and an emission quantity.
 */
namespace QuaraVio.Core.EventAggregator.Events
{
	using UnityEngine;
	using QuaraVio.Core;
	using QuaraVio.Core.EventAggregator;

	/// <summary>
	/// Points awarded event arguments.
	/// </summary>
	public class PointsAwardedEventArguments
	{
		public Vector3 sourceViewportPosition;

		public int points;

		public bool showPoints;

		/// <summary>
		/// Both this initializer and the constructor's default use -1, so leaving out the emmision
		/// argument stores -1.
		/// </summary>
		public int emissionQuantity = -1;

		public PointsAwardedEventArguments (Vector3 viewportPos, int pointsAwarded, int emmision = -1, bool showPointsLabel = true)
		{
			sourceViewportPosition = viewportPos;
			points = pointsAwarded;
			emissionQuantity = emmision;
			showPoints = showPointsLabel;
		}
	}

	/// <summary>
	/// Points awarded event.
	/// </summary>
	public class PointsAwardedEvent : CompositeUnityBaseEvent<PointsAwardedEventArguments> {}
}
