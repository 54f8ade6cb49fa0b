/*
 * Builds the waypoint path for the race intro camera and passes it, with speed, length and
 * offsets, to RaceStartCameraAnimator.Instance before starting it. StartIntro runs on demand and
 * 0.05 s after each RaceRestartEvent. It enables the raycast trigger objects, picks the spline and
 * start offset (from the track's first distance lane in FollowTrack mode, or from the inspector
 * values in CustomCurve mode), then samples waypoints along that spline. EndIntro disables the
 * triggers again and asks the animator to skip to the fade.
 */
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Cameras;
using QuaraVio.NitroChimpWT.Adapters.Spline;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;

public class RaceIntroAnimationController : MonoBehaviour
{
    private static RaceIntroAnimationController instance;

    public enum RACE_INTRO_MODE
    {
        FollowTrack,
        CustomCurve,

    }
    public RACE_INTRO_MODE mode;
    /// <summary>
    /// Copied into the animator's FollowTime.
    /// </summary>
    public float curveFollowLength = 30f;
    public float curveFollowSpeed = 45f;
    public MegaShape cameraPathCurve;
    /// <summary>
    /// Distance along the spline where sampling begins; FollowTrack mode replaces it with the
    /// lane's start offset.
    /// </summary>
    public float curveStartOffset;
    /// <summary>
    /// Spacing between samples in spline distance units; it must be positive for the sampling loop
    /// in GetWayPoints to end.
    /// </summary>
    public float waypointSeparation = 5f;
    /// <summary>
    /// Added to the spline length to set where sampling stops; the default -40 ends 40 units short
    /// of one full lap from the start offset.
    /// </summary>
    public float cuveEndOffset = -40f;
    public bool snapToTrack = true;
    public LayerMask snapToTrackLayers = 0x8100;
    /// <summary>
    /// The snap ray starts this far from the sampled spline point and casts straight down.
    /// </summary>
    public Vector3 snapToTrackRayOriginOffset = new Vector3(0, 20, 0);
    /// <summary>
    /// Added to the ray's hit point to form the snapped waypoint.
    /// </summary>
    public Vector3 snapToTrackRayHitOffset = new Vector3(0, 5, 0);


    public static RaceIntroAnimationController Instance
    {
        get { return instance; }
    }

    protected TrackController TrackController
    {
        get
        {
           
            if (trackController == null || trackController != null && trackController.IsDisposed )
            {
                if (C2gs.CanResolve<TrackController>())
                {
                    trackController = C2gs.Resolve<TrackController>();
                    if (trackController != null && trackController.IsDisposed )
                    {
                        trackController = null;
                    }
                }
                else
                {
                    trackController = null;
                }
            }
            return trackController;
        }
    }
    TrackController trackController = null;
    Vector3[] wayPoints;

    public GameObject[] raycastTriggers;


    void Awake()
    {
        instance = this;
            // Subscribed here and unsubscribed in OnDestroy, so restarts are handled only while
            // this object exists.
            C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
    }

    void OnDestroy()
    {
        C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);

        this.trackController = null;
        instance = null;
    }



    void OnRaceRestart()
    {
        // StartIntro runs 0.05 s after the restart event through the timer, not inside the
        // handler.
        C2gs.Timer.ScheduleTimeEvent(StartIntro,0.05f);
        

    }

    

    



    public void StartIntro()
    {

        if (this.raycastTriggers != null)
        {
            for (int i = 0; i < this.raycastTriggers.Length; i++)
            {
                  // Every entry must be non-null.
                  this.raycastTriggers[i].SetActive(true);
                
            }
        }
       
        switch (mode)
        {
            case RACE_INTRO_MODE.FollowTrack:
                //Get distance along the track from start line to set camera positions.
                if (this.TrackController != null)
                {
                    // Uses the track's first distance lane, and takes its start offset as well, so
                    // sampling begins at that lane's start offset.
                    List<TrackLaneBase> distLanes = this.TrackController.DistanceLanes;
                    if (distLanes != null && distLanes.Count > 0)
                    {
                        this.cameraPathCurve = distLanes[0].Spline as MegaShape;
                        this.curveStartOffset = distLanes[0].LaneStartOffset;
                        if (this.cameraPathCurve == null)
                        {
                            C2gs.LogError("Spline for animation not a megashape.");
                        }
                    }
                    else
                    {
                        C2gs.LogError("Track has no distance lane curves");
                    }
                }
                break;
            // Keeps the inspector-assigned cameraPathCurve and curveStartOffset.
            case RACE_INTRO_MODE.CustomCurve:

                break;
        }

        // The curve is set before the animator's StartIntro, because that call tweens at once from
        // the stored points.
        RaceStartCameraAnimator.Instance.SetCurve(GetWayPoints(cameraPathCurve, curveStartOffset));
        RaceStartCameraAnimator.Instance.FollowTime = curveFollowLength;
        RaceStartCameraAnimator.Instance.FollowSpeed = curveFollowSpeed;
        RaceStartCameraAnimator.Instance.cameraPositionOffset = cameraPositionOffset;
        RaceStartCameraAnimator.Instance.cameraAlignmentOffset = cameraAlignmentOffset;
        RaceStartCameraAnimator.Instance.StartIntro();
    }

    public Vector3 cameraPositionOffset;
    public Vector3 cameraAlignmentOffset;

    public void EndIntro()
    {

        if (this.raycastTriggers != null)
        {
            for (int i = 0; i < this.raycastTriggers.Length; i++)
            {
                this.raycastTriggers[i].SetActive(false);
                
            }
        }
        RaceStartCameraAnimator.Instance.SkipCameraEffects();
    }

    /// <summary>
    /// Samples the first spline from startOffset in waypointSeparation steps and stops before
    /// length + startOffset + cuveEndOffset, wrapping distances past the end back to the start.
    /// Example: length 1000, offset 100, end offset -40, spacing 5 gives distances 100 to 1055, 192
    /// points, where 1005 through 1055 map to 5 through 55.
    /// </summary>
    Vector3[] GetWayPoints(MegaShape curve, float startOffset)
    {
        List <Vector3> waypoints = new List<Vector3>();
        MegaShapeSplineProcessor processor = new MegaShapeSplineProcessor();
        float length = processor.SplineLength(cameraPathCurve);

        float mapPercent = startOffset;
        while (mapPercent < curve.splines[0].length + startOffset + cuveEndOffset)
        {
            float coordinate = mapPercent;
            // Subtracts one spline length once, so a distance just past the end maps to a point
            // near the start of the loop.
            if (coordinate > curve.splines[0].length)
            {
                coordinate -= curve.splines[0].length;
            }

            Vector3 v = processor.SplineDistanceToMapPoint(curve, coordinate);
            RaycastHit rayHit;
            if (snapToTrack)
            {
                // On a hit within the layer mask, the waypoint moves to the hit point plus the hit
                // offset; otherwise the raw spline point is kept. Example: spline point at y 2 and
                // ground at y 0 give a ray from y 22 and a waypoint at y 5.
                if (Physics.Raycast(v + snapToTrackRayOriginOffset, Vector3.down, out rayHit, Mathf.Infinity, (int)snapToTrackLayers))
                {
                    v = rayHit.point + snapToTrackRayHitOffset;
                }
            }
            waypoints.Add(v);
            mapPercent += this.waypointSeparation;
        }

        return waypoints.ToArray();
    }


}
