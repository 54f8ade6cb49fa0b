/*
 * Spline processor for ComplexLane components that reuses the MegaShape logic of its base class.
 * Closest-point and lane-distance queries take a ComplexLane, unwrap its LaneSpline and pass that
 * to the base nearest-waypoint search; the remaining methods work directly on a MegaShape.
 */
using QuaraVio.Core;
using QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWT.Adapters.Spline
{
	using UnityEngine;
	using Core.Util.Spline;

	/// <summary>
	/// This implementation of spline that works with mega shape.
	/// </summary>
	public class ComplexLaneProcessor : MegaShapeSplineProcessor
	{
		/// <summary>
		/// Hides the base constant so access through this type gives its own assembly-qualified
		/// name.
		/// </summary>
		public new const string FULL_TYPE_NAME = "QuaraVio.NitroChimpWT.Adapters.Spline.ComplexLaneProcessor, Assembly-CSharp";

		public override Vector3 GetClosestPointOnSpline(MonoBehaviour spline, Vector3 point)
		{
			// Anything that is not a ComplexLane yields Vector3.zero rather than a search on the
			// object itself.
			Vector3 result = Vector3.zero;

			ComplexLane complexLane = spline as ComplexLane;

			if (complexLane != null)
			{
				result = GetClosestWayPoint (complexLane.LaneSpline, point).Point;
			}

			return result;
		}

		public override WayPoint GetClosestWayPoint(MonoBehaviour spline, Vector3 position)
		{
			return base.GetClosestWayPoint (spline, position);
		}
					
		public override float MapPointToLaneDistance(MonoBehaviour spline, Vector3 position)
		{
			ComplexLane complexLane = spline as ComplexLane;
			// Unlike GetClosestPointOnSpline, a non-ComplexLane argument is searched directly
			// instead of yielding zero.
			return GetClosestWayPoint(complexLane != null ? complexLane.LaneSpline : spline, position).DistanceSpline;
		}

		/// <summary>
		/// Declared without override, so calls through the base type or ISpline run the base
		/// version; the body matches it: on a curve 200 long, distance 50 maps to fraction 0.25 of
		/// spline 0.
		/// </summary>
		public Vector3 SplineDistanceToMapPoint(MonoBehaviour spline, float distance)
		{
			Vector3 result = Vector3.zero;

			MegaShape megaShape = spline as MegaShape;

			if (megaShape != null)
			{
				if (megaShape.splines.Count == 0)
				{
					Quavarel.LogError("No splines to use.");
				}
				else
				{
					// Get spline total length, Map distance range to spline knots index
					float splineCurveLength = megaShape.GetCurveLength (0);
					float normalizedDistance = 0f;
					
					if (splineCurveLength > 0f)
					{
						normalizedDistance = distance / splineCurveLength;
					}
				
					result = megaShape.transform.TransformPoint (megaShape.InterpCurve3D(0, normalizedDistance, megaShape.normalizedInterp));
				}
			}

			return result;
		}

		public float SplineLength(MonoBehaviour spline)
		{
			float result = 0f;
			MegaShape megaShape = spline as MegaShape;

			if (megaShape != null && megaShape.splines.Count > -1)
			{
				result = megaShape.GetCurveLength (0);
			}

			return result;
		}

		public void MoveLane(MonoBehaviour spline, Vector3 delta)
		{
			MegaShape megaShape = spline as MegaShape;

			if (megaShape != null)
			{
				megaShape.MoveSpline(delta);
			}
		}
		
		/// <summary>
		/// Only the first spline's knots are flattened, positions and both tangent handles getting
		/// y = 0; the length is then recalculated because flattening can change it.
		/// </summary>
		public void FlattenSpline(MonoBehaviour spline)
		{
			MegaShape megaShape = spline as MegaShape;
			
			if (megaShape != null && megaShape.splines.Count > 0)
			{
				for(int i = 0; i < megaShape.splines[0].knots.Count; i++)
				{
					megaShape.splines[0].knots[i].p.y = 0;
					megaShape.splines[0].knots[i].invec.y = 0;
					megaShape.splines[0].knots[i].outvec.y = 0;
				}
				
				megaShape.splines[0].CalcLength();
			}
		}
	}
}
