using System;
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.Core.Util.Spline;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A lane of the track: a spline the vehicles follow, its half width (radius) and the width of
    /// the sub lanes inside it. The spline is read through the ISpline processor named by
    /// ISplineTypeString, so the lane works with any spline component that has a processor.
    /// Distances along the lane are measured from the spline start; LaneStartOffset moves the
    /// origin of the waypoint distances (DistanceSpline) to another point, such as the finish line.
    /// </summary>
    [Serializable]
    public class TrackLaneBase
    {
        [SerializeField]
        private MonoBehaviour spline;

        [SerializeField]
        private string iSplineTypeString;

        [SerializeField]
        private float radius;

        [SerializeField]
        private float subLaneSeparation;

        /// <summary>
        /// Scale of the radius along the lane: time is the fraction of the lane length (0..1) and
        /// value the factor. A curve without keys leaves the radius as it is.
        /// </summary>
        [SerializeField]
        private AnimationCurve radiusScaleCurve = new AnimationCurve();

        [SerializeField]
        private float laneStartOffset;

        private ISpline splineProcessor;
        private string splineProcessorTypeString;
        private MonoBehaviour createdSpline;

        #region Properties

        /// <summary>
        /// The spline component of the lane. Setting another one makes it measured again on next
        /// use.
        /// </summary>
        public MonoBehaviour Spline
        {
            get { return spline; }
            set { spline = value; }
        }

        /// <summary>
        /// The assembly qualified name of the ISpline implementation that reads the spline.
        /// </summary>
        public string ISplineTypeString
        {
            get { return iSplineTypeString; }
            set { iSplineTypeString = value; }
        }

        /// <summary>
        /// Half the width of the lane, from its centre line to either edge.
        /// </summary>
        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// The distance between two sub lanes; a lane change moves the vehicle by this much.
        /// </summary>
        public float SubLaneSeparation
        {
            get { return subLaneSeparation; }
            set { subLaneSeparation = value; }
        }

        /// <summary>
        /// The spline distance that waypoint distances are counted from.
        /// </summary>
        public float LaneStartOffset
        {
            get { return laneStartOffset; }
            set { laneStartOffset = value; }
        }

        /// <summary>
        /// The processor named by ISplineTypeString, created on first use and again when the name
        /// changes; null when the name does not give an ISpline.
        /// </summary>
        private ISpline SplineProcessor
        {
            get
            {
                if (splineProcessor == null || splineProcessorTypeString != iSplineTypeString)
                {
                    splineProcessorTypeString = iSplineTypeString;
                    splineProcessor = CreateSplineProcessor(iSplineTypeString);
                    createdSpline = null;
                }

                return splineProcessor;
            }
        }

        /// <summary>
        /// The length of the lane along its spline; 0 without a spline or processor.
        /// </summary>
        public float Length
        {
            get
            {
                float length = 0f;
                ISpline processor = PreparedProcessor;

                if (processor != null)
                {
                    length = processor.SplineLength(spline);
                }

                return length;
            }
        }

        /// <summary>
        /// The processor after the spline has been built for it once.
        /// </summary>
        private ISpline PreparedProcessor
        {
            get
            {
                ISpline processor = SplineProcessor;

                if (processor != null && spline != null && createdSpline != spline)
                {
                    processor.CreateSpline(spline);
                    createdSpline = spline;
                }

                return spline != null ? processor : null;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The world point at the given distance along the spline.
        /// </summary>
        public Vector3 DistanceToMapPoint(float distance)
        {
            Vector3 result = Vector3.zero;
            ISpline processor = PreparedProcessor;

            if (processor != null)
            {
                result = processor.SplineDistanceToMapPoint(spline, distance);
            }

            return result;
        }

        /// <summary>
        /// The point of the lane centre line closest to the given position.
        /// </summary>
        public Vector3 GetClosestPointOnLane(Vector3 position)
        {
            Vector3 result = Vector3.zero;
            ISpline processor = PreparedProcessor;

            if (processor != null)
            {
                result = processor.GetClosestPointOnSpline(spline, position);
            }

            return result;
        }

        /// <summary>
        /// The waypoint of the lane closest to the position. The point is moved off the centre
        /// line by laneOffset: x to the right of the lane direction, y up and z along it. The
        /// waypoint carries this lane as its data and the spline it came from; DistanceSplineRaw is
        /// the distance from the spline start and DistanceSpline the distance from
        /// LaneStartOffset. Empty when the lane has no spline.
        /// </summary>
        public WayPoint GetClosestWayPoint(Vector3 position, Vector3 laneOffset)
        {
            WayPoint result = WayPoint.Empty;
            ISpline processor = PreparedProcessor;

            if (processor != null)
            {
                WayPoint splinePoint = processor.GetClosestWayPoint(spline, position);

                if (splinePoint != WayPoint.Empty)
                {
                    Vector3 direction = splinePoint.Direction;
                    Vector3 right = Vector3.Cross(Vector3.up, direction).normalized;

                    result = new WayPoint()
                    {
                        Data = this,
                        OriginalSpline = spline,
                        Index = splinePoint.Index,
                        PercenteOnSpline = splinePoint.PercenteOnSpline,
                        DistanceSplineRaw = splinePoint.DistanceSpline,
                        DistanceSpline = splinePoint.DistanceSpline - laneStartOffset,
                        Direction = direction,
                        Point = splinePoint.Point + right * laneOffset.x + Vector3.up * laneOffset.y + direction * laneOffset.z
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// The radius at the given distance along the spline, scaled by the radius scale curve.
        /// </summary>
        public float GetScaledRadius(float distance)
        {
            float scaledRadius = radius;

            if (radiusScaleCurve != null && radiusScaleCurve.length > 0)
            {
                float length = Length;
                float fraction = length > 0f ? Mathf.Clamp01(distance / length) : 0f;
                scaledRadius = radius * radiusScaleCurve.Evaluate(fraction);
            }

            return scaledRadius;
        }

        /// <summary>
        /// Moves the spline of the lane by delta, in the spline's own space.
        /// </summary>
        public void MoveLane(Vector3 delta)
        {
            ISpline processor = PreparedProcessor;

            if (processor != null)
            {
                processor.MoveLane(spline, delta);
                // The knots moved, so the spline is built and measured again on next use.
                createdSpline = null;
            }
        }

        /// <summary>
        /// Builds and measures the spline again, after it or its section has changed.
        /// </summary>
        public void UpdateLane()
        {
            createdSpline = null;
            ISpline processor = PreparedProcessor;

            if (processor == null)
            {
                Quavarel.LogWarning(string.Format("Lane without spline or spline processor '{0}'.", iSplineTypeString));
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates the ISpline named by typeString, found as Reflection.GetTypeFromCache finds a
        /// type (in any loaded assembly when the named one, such as Unity's Assembly-CSharp, is
        /// not loaded).
        /// </summary>
        private static ISpline CreateSplineProcessor(string typeString)
        {
            ISpline processor = null;

            if (!string.IsNullOrEmpty(typeString))
            {
                Type processorType = Reflection.GetTypeFromCache(typeString);

                if (processorType != null && typeof(ISpline).IsAssignableFrom(processorType) && !processorType.IsAbstract)
                {
                    processor = Activator.CreateInstance(processorType) as ISpline;
                }
                else
                {
                    Quavarel.LogError(string.Format("No spline processor of type '{0}'.", typeString));
                }
            }

            return processor;
        }

        #endregion
    }
}
