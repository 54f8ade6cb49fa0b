/*
 * Implements ISpline queries on a MegaShape component passed in as a MonoBehaviour. Every method
 * casts its argument to MegaShape and returns a zero or empty value, or does nothing, when the
 * cast fails. GetClosestWayPoint is the core search: the closest-point and lane-distance queries
 * reduce to it, and distances are mapped to and from the normalized position along spline 0.
 */
using System;

namespace QuaraVio.NitroChimpWT.Adapters.Spline
{
	using QuaraVio.Core;
	using QuaraVio.Core.Util;
	using UnityEngine;
	using QuaraVio.Core.Util.Spline;

	public class MegaShapeSplineProcessor: ISpline
	{
		public const string FULL_TYPE_NAME = "QuaraVio.NitroChimpWT.Adapters.Spline.MegaShapeSplineProcessor, Assembly-CSharp";
		
		public virtual void CreateSpline(MonoBehaviour spline)
		{
			MegaShape megaShape = spline as MegaShape;
			if (megaShape != null)
			{
				// Builds the shape first, then computes each spline's length, so the length-based
				// queries below see current values.
				megaShape.MakeShape();
				 if (megaShape.splines.Count > -1)
				{
					 for(int i = 0; i < megaShape.splines.Count; i++)
					{
						megaShape.splines[i].CalcLength(10);
					}
				}
			}
		}
	
		public virtual Vector3 GetClosestPointOnSpline(MonoBehaviour spline, Vector3 point)
		{
			return GetClosestWayPoint(spline, point).Point;
		
		}

		public virtual WayPoint GetClosestWayPoint(MonoBehaviour spline, Vector3 position)
		{
			WayPoint result = WayPoint.Empty;
			MegaShape megaShape = spline as MegaShape;
			
			if(megaShape != null)
			{
				int index = -1;
				Vector3 closest = Vector3.zero;
				float normalDistance = 0f;
				// The returned fraction along the curve is used below both as PercenteOnSpline and
				// to derive distances.
				Vector3 closestPoint = megaShape.FindNearestPointWorld(position, 1, out index, out closest, out normalDistance);
				
				result = new WayPoint()
				{
					Data = this,
					Point = closestPoint,
					Index = index,
					PercenteOnSpline = normalDistance,
				};
				// Distance along the curve: a fraction of 0.4 on a curve 100 long gives 40.
				result.DistanceSpline = normalDistance * megaShape.GetCurveLength(0);

				// Direction towards a point a little further along the spline
				float splineCurveLength = megaShape.GetCurveLength(0);
				// Direction samples a point 5 units further on: with 0.4 on 100 units that is 45 /
				// 100 = 0.45; a zero-length curve keeps the fraction unchanged.
				float aheadDistance = splineCurveLength * normalDistance + 5f;
				float aheadNormalizedDistance = normalDistance;
				if (splineCurveLength > 0f)
				{
					aheadNormalizedDistance = aheadDistance / splineCurveLength;
				}
				Vector3 aheadPoint = megaShape.transform.TransformPoint(megaShape.InterpCurve3D(0, aheadNormalizedDistance, megaShape.normalizedInterp));
				result.Direction = Vector3.Normalize(aheadPoint - closestPoint);
			}
			return result;
		}
					
		
		public virtual float MapPointToLaneDistance(MonoBehaviour spline, Vector3 position)
		{
			return GetClosestWayPoint(spline, position).DistanceSpline;
		}

		public virtual Vector3 SplineDistanceToMapPoint(MonoBehaviour spline, float distance)
		{
			Vector3 result = Vector3.zero;

			MegaShape megaShape = spline as MegaShape;

			if (megaShape != null)
			{
				// An empty spline list logs an error and returns Vector3.zero.
				if (megaShape.splines.Count == 0)
				{
					Quavarel.LogError("No splines to use.");
				}
				else
				{
					// Get spline total length, Map distance range to spline knots index
					float splineCurveLength = megaShape.GetCurveLength (0);
					float normalizedDistance = 0f;
					
					// A zero-length curve maps every distance to fraction 0, the curve's start;
					// otherwise 30 on a curve 120 long gives 0.25.
					if (splineCurveLength > 0f)
					{
						normalizedDistance = distance / splineCurveLength;
					}
					
					result = megaShape.transform.TransformPoint (megaShape.InterpCurve3D(0, normalizedDistance, megaShape.normalizedInterp));
				}
			}

			return result;
		}
		
		public virtual float SplineLength(MonoBehaviour spline)
		{
			float result = 0f;
			MegaShape megaShape = spline as MegaShape;
			
			if (megaShape != null && megaShape.splines.Count > -1)
			{
				result = megaShape.GetCurveLength (0);
			}
			
			return result;
		}
		
		public virtual void MoveLane(MonoBehaviour spline, Vector3 delta)
		{
			MegaShape megaShape = spline as MegaShape;
			
			if (megaShape != null)
			{
				megaShape.MoveSpline(delta);
			}
		}
		
		/// <summary>
		/// Flattens spline 0 only, zeroing y on knot positions and tangents, then recalculates its
		/// length.
		/// </summary>
		public virtual void FlattenSpline(MonoBehaviour spline)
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
