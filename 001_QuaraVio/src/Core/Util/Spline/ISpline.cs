/*
 * Spline operations that each take the spline as a MonoBehaviour. They build it, find the closest
 * point or WayPoint, convert between positions and distance along it, measure its length, shift it
 * by a delta and flatten it.
 */
using UnityEngine;

namespace QuaraVio.Core.Util.Spline
{
    public interface ISpline
    {
        void CreateSpline(MonoBehaviour spline);
        Vector3 GetClosestPointOnSpline(MonoBehaviour spline, Vector3 point);
        WayPoint GetClosestWayPoint(MonoBehaviour spline, Vector3 position);
        float MapPointToLaneDistance(MonoBehaviour spline, Vector3 position);
        Vector3 SplineDistanceToMapPoint(MonoBehaviour spline, float distance);
        float SplineLength(MonoBehaviour spline);
        void MoveLane(MonoBehaviour spline, Vector3 delta);
        void FlattenSpline(MonoBehaviour spline);
    }

}
