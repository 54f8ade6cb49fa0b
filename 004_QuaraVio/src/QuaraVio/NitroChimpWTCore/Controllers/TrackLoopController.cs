/*
 * Runs a looping race track: it builds and caches evenly spaced ground points along the first
 * configured lane, answers waypoint lookups by fraction of a lap from that cache, and crashes any
 * vehicle that falls below the track's lowest point. Awake registers the component as the static
 * Instance and fills the three parallel caches only when they are empty, so caches baked from the
 * editor menu are reused. Each Update checks the tracked vehicles and the player vehicle for
 * falling. Distance lanes are cloned from the track config and aligned so their start offset sits
 * at the finish line.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using QuaraVio.ActionProcessing;
    using QuaraVio.Core;
    using QuaraVio.Core.Interfaces;
    using QuaraVio.Core.Util;
    using QuaraVio.NitroChimpWTCore.Events;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Lookup helpers for lanes and the waypoints that refer to them.
    /// </summary>
    public static class TrackLaneCollectionExtension
    {
        [Obsolete("Very expensive, do not use", true)]
        public static float DistanceInLane(this WayPoint waypoint, Vector3 position)
        {
            float retVal = 0;
            if (waypoint != WayPoint.Empty)
            {
                TrackLaneBase trackLane = waypoint.GetLane();
            }
            return retVal;
        }
        /// <summary>
        /// Direct way to get the lane a waypoint is on without checking for nil.
        /// </summary>
        public static TrackLaneBase GetLane(this WayPoint waypoint)
        {
            // Uses an "as" cast, so it gives null when the waypoint's Data is not a TrackLaneBase.
            return waypoint.Data as TrackLaneBase;
        }

        /// <summary>
        /// Returns the lane closest to a point or null of none are found
        /// </summary>
        public static TTrackLane GetClosestLane<TTrackLane>(this List<TTrackLane> lanes, Vector3 location)
            where TTrackLane : TrackLaneBase
        {
            // Linear scan: each non-null lane projects the location onto itself and the lane whose
            // projected point is nearest wins.
            TTrackLane retVal = null;
            float aDistance = float.MaxValue;
            float tot = 0;
            Vector3 distance = Vector3.zero;
            if (lanes != null)
            {
                for (int x = 0; x < lanes.Count; x++)
                {
                    if (lanes[x] != null)
                    {
                        TTrackLane lane = lanes[x];

                        distance = lane.GetClosestPointOnLane(location);

                        tot = Vector3.Distance(distance, location);
                        // Strict less-than keeps the earlier lane on a tie; a null, empty or
                        // all-null list returns null.
                        if (tot < aDistance)
                        {
                            aDistance = tot;
                            retVal = lanes[x];
                        }
                    }
                }
            }
            return retVal;
        }

        public static TTrackLane GetClosestLane<TTrackLane>(this List<TTrackLane> lanes, Transform location)
            where TTrackLane : TrackLaneBase
        {
            // Same search using the transform's world position.
            return GetClosestLane(lanes, location.position);
        }
    }

    [AddComponentMenu("NitroChimpWT/Logic/track loop controller")]
    public class TrackLoopController : TrackController
    {        
        // caches all the world positions and distances for a waypoint
        // distance is indexed from percent offset from start of track
        public Vector3[] wayPointPositionCache;
        /// <summary>
        /// Spline distance of each cached point, at the same index as wayPointPositionCache.
        /// </summary>
        public float[] wayPointDistanceCache;
        /// <summary>
        /// Distance divided by lane length, so values run from 0 at the start to 1 at the end of
        /// the lane.
        /// </summary>
        public float[] wayPointDistancePercentCache;

        // Determines the distance between the waypoints
        public float wayPointSeparation = 1;

        private int waypointCount;

        /// <summary>
        /// Set by the last Awake and cleared to null by OnDestroy.
        /// </summary>
        private static TrackLoopController instance;

        private List<TrackLane> adjustedTrackLanes;

        public static TrackLoopController Instance
        {
            get
            {
                return instance;
            }
        }

        public override bool IsLoop
        {
            // Always true for this controller.
            get { return true; }
        }

        public TrackConfig TrackConfig
        {
            get
            {
                // Looked up in the scene on first access and cached in the inherited field
                // afterwards.
                if (trackConfig == null)
                {
                    trackConfig = FindObjectOfType<TrackConfig>();
                }
                return trackConfig;
            }
        }

        protected virtual void CheckFloatingPlayers()
        {
            if (TrackVehicles != null)
            {
                if (TrackVehicles.Count > 1)
                {
                    // Starts at index 1, so the first entry of TrackVehicles is not checked here.
                    for (int x = 1; x < TrackVehicles.Count; x++)
                    {
                        RepositionFloatingPlayer(TrackVehicles[x], TrackVehicles[x].MyTransform.parent == BridgeTransform);
                    }
                }
            }
        }

        protected void Awake()
        {
            base.Awake();
            
            instance = this;

            // Only rebuilds when no cache was serialized or it was cleared, avoiding the per-point
            // raycasts at load.
            if (wayPointPositionCache == null || wayPointPositionCache.Length == 0)
            {

                // this can be optimized by doing the calculation at the track optimization step for each game, if the waywpoints are static
                CalculateWayPoints();
            }
        }

        protected void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
        }


        public override List<TrackLane> GetLanesVehicle(IVehicleActionObject vehicleFilter)
        {
            List<TrackLane> retVal = null;

            // Every non-null vehicle gets the same config lane list; a null vehicle or missing
            // config gives null.
            if (vehicleFilter != null)
            {
                if (TrackConfig != null)
                {
                    retVal = TrackConfig.Lanes;
                }
            }

            return retVal;
        }

        protected override void CompleteDistanceLanes()
        {
            if (DistanceLanes == null)
            {
                DistanceLanes = new List<TrackLaneBase>();
            }

            if (TrackConfig != null && TrackInfo != null)
            {
           
                // The list is rebuilt from scratch each time, so repeated calls do not pile up
                // lanes.
                DistanceLanes.Clear();

                List<TrackLaneBase> configDistanceLanes = TrackConfig.DistanceLanes;

                TrackLaneBase tmpLane = null;

                MonoBehaviour tmp = null;

                var totalDistance = BridgeLength + TrackLength;
                for (int i = 0; i < configDistanceLanes.Count; i++)
                {
                    // Clones the config spline at the same position and rotation and parents it
                    // under this controller.
                    tmp = Instantiate(configDistanceLanes[i].Spline, configDistanceLanes[i].Spline.gameObject.transform.position, configDistanceLanes[i].Spline.gameObject.transform.rotation);

                    if (tmp != null)
                    {
                        tmp.transform.parent = MyTransform;

                        tmpLane = new TrackLaneBase
                        {
                            Radius = configDistanceLanes[i].Radius,
                            Spline = tmp,
                            ISplineTypeString = configDistanceLanes[i].ISplineTypeString
                        };
                    }

                    // The spline distance of the point nearest the finish line becomes the lane's
                    // start offset.
                    WayPoint wp = tmpLane.GetClosestWayPoint(finishLinePosition.position, Vector3.zero);

                    tmpLane.LaneStartOffset = wp.DistanceSpline;

                    DistanceLanes.Add(tmpLane);

                    // Copies the offset into the config lane at the same index, so
                    // TrackConfig.Lanes must have at least as many entries as the distance lanes,
                    // in matching order.
                    TrackConfig.Lanes[i].LaneStartOffset = tmpLane.LaneStartOffset;
                }
              
                Quavarel.Log(string.Format("Number of distance lanes {0}", DistanceLanes.Count));
            }
        }

        protected override void LoadTrackPositionSections()
        {
            // Assume that we never have to do this step on a loop track, because it is symmetrical.
        }

        /// <summary>
        /// Empty and does not call the base implementation, so no track positioning runs here.
        /// </summary>
        protected override void PositionTrack()
        {
        }

        protected override void RepositionFloatingPlayer(IVehicleActionObject vehicle, bool isOnBridge)
        {
            Vector3 playerVehicleNewPos = vehicle.MyTransform.position;

            // Only the height is checked; a vehicle below TrackLowestPoint first has its particles
            // stopped through its own event aggregator and is then crashed with the track as the
            // cause.
            if (playerVehicleNewPos.y < TrackLowestPoint)
            {
                Quavarel.LogWarning(string.Format("Emergency crash. y: {0:N3}", vehicle.MyTransform.position.y));
                vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();
                CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Track);
            }
        }

        protected override void Update()
        {
            CheckFloatingPlayers();

            if (PlayerVehicle != null)
            {
                RepositionFloatingPlayer(PlayerVehicle, PlayerVehicle.MyTransform.parent == BridgeTransform);

            }
        }

        [ContextMenu("Calculate WayPoints")]
        public void CalculateWayPoints()
        {
            var cachePoint = new List<float>();
            var cachePercent = new List<float>();
            var cachedWayPoints = new List<Vector3>();

            // Only the first config lane is sampled.
            var trackLane = TrackConfig.Lanes[0];
            float currentPoint = 0;

            // Samples from 0 up to the lane length inclusive; a length of 10 with separation 1
            // gives 11 points at 0, 1, …, 10.
            while (currentPoint <= trackLane.Length)
            {
                
                Vector3 labelPos = trackLane.DistanceToMapPoint(currentPoint);

                // Casts straight down from 20 units above the lane point onto layer 8 so each
                // cached point sits on the ground surface.
                Vector3 heightCheckPos = labelPos + Vector3.up * 20f;
                Vector3 pointerForward = Vector3.down;

                Ray distCheckRay = new Ray(heightCheckPos, pointerForward);
                
                RaycastHit info;
                Physics.Raycast(distCheckRay, out info, float.PositiveInfinity, 1 << 8);
                
                labelPos = info.point;

                cachePoint.Add(currentPoint);
                cachePercent.Add(currentPoint/trackLane.Length);
                cachedWayPoints.Add(labelPos);

                currentPoint += wayPointSeparation;
            }

            wayPointDistanceCache = cachePoint.ToArray();
            wayPointDistancePercentCache = cachePercent.ToArray();
            wayPointPositionCache = cachedWayPoints.ToArray();
	    }

        [ContextMenu("Clear waypoint cache")]
        public void ClearWaypointCache()
        {
            // Nulling the caches makes the next Awake rebuild them.
            wayPointDistanceCache = null;
            wayPointDistancePercentCache = null;
            wayPointPositionCache = null;
        }

        public WayPoint GetWaypointAtDistancePercent(float distancePercent)
        {
            // A value just past the end wraps once, so 1.25 is treated as 0.25.
            if (distancePercent > 1)
            {
                distancePercent -= 1;
            }

            // Maps the fraction onto the cache index range and rounds up: with 101 cached points,
            // 0.253 gives 25.3, so index 26 is used.
            var spot = (wayPointPositionCache.Length - 1f) * distancePercent;
            var spotA = Mathf.CeilToInt(spot);
            spotA = (spotA > wayPointPositionCache.Length) ? (wayPointPositionCache.Length - spotA) : spotA;

            // Builds the waypoint from the three parallel caches at the same index.
            WayPoint nearestPoint = default(WayPoint);
            nearestPoint.Point = wayPointPositionCache[spotA];
            nearestPoint.DistanceSpline = wayPointDistanceCache[spotA];
            nearestPoint.PercenteOnSpline = wayPointDistancePercentCache[spotA];

            return nearestPoint;
        }

        private void OnDrawGizmosSelected()
        {
            if (wayPointPositionCache != null)
            {
                Gizmos.color = Color.yellow;
                for (int i = 0; i < wayPointPositionCache.Length; i++)
                {
                    // Draws each cached point as a yellow wire sphere of radius 0.5 when the
                    // object is selected in the editor.
                    Gizmos.DrawWireSphere(wayPointPositionCache[i], .5f);
                }
            }
        }
    }
}
