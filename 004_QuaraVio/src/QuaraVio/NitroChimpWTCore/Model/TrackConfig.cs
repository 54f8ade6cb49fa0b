using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The set up of a track section (a track or a bridge prefab): its lanes, the distance lanes
    /// the race positions are measured on, its named reference points (StartPosition,
    /// FinishLinePosition), the start slots, and the box colliders of its ground, from which the
    /// lowest point of the section is taken.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/track config")]
    public class TrackConfig : BaseBehaviour
    {
        /// <summary>
        /// Points along the lanes sampled to find the lane limits.
        /// </summary>
        private const int LANE_LIMIT_SAMPLES = 10;

        private static TrackConfig instance;

        [SerializeField]
        private List<TrackLane> lanes = new List<TrackLane>();

        [SerializeField]
        private List<TrackLaneBase> distanceLanes = new List<TrackLaneBase>();

        [SerializeField]
        private ActionObjectReferencePoint[] referencePoints = new ActionObjectReferencePoint[0];

        /// <summary>
        /// The ground colliders of the section; when none are given, the box colliders below this
        /// object are used.
        /// </summary>
        [SerializeField]
        private BoxCollider[] segmentColliders;

        /// <summary>
        /// Start slots, one per vehicle, with the lane index each vehicle starts on (in sub lane
        /// separations from the lane centre).
        /// </summary>
        public Transform[] startPositions;
        public int[] startLaneIndeces;

        private float segmentLenght;
        private float segmentLowestPoint;
        private float minLaneLimit;
        private float maxLaneLimit;

        #region Properties

        /// <summary>
        /// The config of the loaded track; the first one found in the scene when none has woken
        /// yet.
        /// </summary>
        public static TrackConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TrackConfig>();
                }

                return instance;
            }
        }

        public List<TrackLane> Lanes
        {
            get { return lanes; }
            set { lanes = value; }
        }

        public List<TrackLaneBase> DistanceLanes
        {
            get { return distanceLanes; }
            set { distanceLanes = value; }
        }

        public ActionObjectReferencePoint[] ReferencePoints
        {
            get { return referencePoints; }
            set { referencePoints = value; }
        }

        /// <summary>
        /// The length of the section along the race, from RecalculateSegmentLenght.
        /// </summary>
        public float SegmentLenght
        {
            get { return segmentLenght; }
        }

        /// <summary>
        /// The lowest point of the section's ground, from RecalculateSegmentLenght.
        /// </summary>
        public float SegmentLowestPoint
        {
            get { return segmentLowestPoint; }
        }

        /// <summary>
        /// The smallest local x of the lane edges, from UpdateLanes.
        /// </summary>
        public float MinLaneLimit
        {
            get { return minLaneLimit; }
        }

        /// <summary>
        /// The largest local x of the lane edges, from UpdateLanes.
        /// </summary>
        public float MaxLaneLimit
        {
            get { return maxLaneLimit; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Measures the section. Its length is the length of its first distance lane, which the
        /// race distance is measured on; without distance lanes it is the depth (z) of the box
        /// colliders together. The lowest point is the bottom of the box colliders, or the
        /// section's height without them. With neither, the length is 0.
        /// </summary>
        public void RecalculateSegmentLenght()
        {
            BoxCollider[] colliders = segmentColliders;

            if (colliders == null || colliders.Length == 0)
            {
                colliders = GetComponentsInChildren<BoxCollider>();
            }

            bool hasBounds = false;
            Bounds bounds = new Bounds(MyTransform.position, Vector3.zero);

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != null)
                {
                    if (hasBounds)
                    {
                        bounds.Encapsulate(colliders[i].bounds);
                    }
                    else
                    {
                        bounds = colliders[i].bounds;
                        hasBounds = true;
                    }
                }
            }

            segmentLowestPoint = hasBounds ? bounds.min.y : MyTransform.position.y;
            segmentLenght = hasBounds ? bounds.size.z : 0f;

            if (distanceLanes != null && distanceLanes.Count > 0 && distanceLanes[0] != null)
            {
                float laneLength = distanceLanes[0].Length;

                if (laneLength > 0f)
                {
                    segmentLenght = laneLength;
                }
            }
        }

        /// <summary>
        /// Builds and measures the lanes again after the section has moved, and finds the lane
        /// limits: the local x of the lane edges (centre plus or minus the scaled radius) sampled
        /// along every lane.
        /// </summary>
        public void UpdateLanes()
        {
            if (distanceLanes != null)
            {
                for (int i = 0; i < distanceLanes.Count; i++)
                {
                    if (distanceLanes[i] != null)
                    {
                        distanceLanes[i].UpdateLane();
                    }
                }
            }

            bool hasLimits = false;
            float min = 0f;
            float max = 0f;

            if (lanes != null)
            {
                for (int i = 0; i < lanes.Count; i++)
                {
                    TrackLane lane = lanes[i];

                    if (lane == null)
                    {
                        continue;
                    }

                    lane.UpdateLane();
                    float length = lane.Length;

                    if (lane.Spline == null)
                    {
                        continue;
                    }

                    for (int j = 0; j <= LANE_LIMIT_SAMPLES; j++)
                    {
                        float distance = length * j / LANE_LIMIT_SAMPLES;
                        float localX = MyTransform.InverseTransformPoint(lane.DistanceToMapPoint(distance)).x;
                        float laneRadius = lane.GetScaledRadius(distance);

                        if (!hasLimits)
                        {
                            min = localX - laneRadius;
                            max = localX + laneRadius;
                            hasLimits = true;
                        }
                        else
                        {
                            min = Mathf.Min(min, localX - laneRadius);
                            max = Mathf.Max(max, localX + laneRadius);
                        }
                    }
                }
            }

            minLaneLimit = min;
            maxLaneLimit = max;
        }

        #endregion

        #region Component lifecycle

        protected override void Awake()
        {
            base.Awake();

            instance = this;
            RecalculateSegmentLenght();
            UpdateLanes();
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }

            base.OnDestroy();
        }

        #endregion
    }
}
