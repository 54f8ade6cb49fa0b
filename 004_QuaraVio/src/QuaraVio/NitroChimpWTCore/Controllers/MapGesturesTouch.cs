/*
 * Touch handler for one map point. Hover and exit are forwarded as events carrying the point, and
 * a tap is forwarded only when the point may be entered. The point comes from the inspector or, in
 * Awake, from the nearest NitroMapPoint up the parent chain. Start makes sure a camera child
 * exists and gives its transform to the point. The MapViewModel singleton's IsMoving flag blocks
 * taps while the map is in motion.
 */
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;



namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Touch behaviour for a map point. Publishes hover, exit and tap events for the point
    /// and provides the camera reference used by the point.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Map/Map Gesture Touch")]
    public class MapGesturesTouch : BaseBehaviour, IGesturesTouch
    {
        #region Members

        [SerializeField]
        NitroMapPoint point;
        MapPointTouch pointTouch;

        [SerializeField]
        private Camera pointCamera;

        private bool inputIsActive;

        #endregion

        #region Properties

        public NitroMapPoint Point
        {
            get
            {
                return point;
            }
            // The assigned value is not stored; setting the property only fills an empty field
            // from the parents.
            set
            {

                if (point == null)
                {
                    point = GetComponentInParent<NitroMapPoint>();
                }
            }
        }

        public MapPointTouch PointTouch
        {
            // Looks the component up again on every read, so one tap can query it up to four
            // times.
            get
            {
                return pointTouch = GetComponent<MapPointTouch>();
            }
        }

        public Camera PointCamera
        {
            get
            {
                return pointCamera;
            }
        }

        public MapViewModel MapViewModelInstance
        {
            get
            {
                return MapViewModel.Instance;
            }
        }

        #endregion

        #region Methods

        public void OnFingerHover()
        {
            Quavarel.EventAggregator.GetEvent<FingerHoverPointEvent>().Publish(Point);
        }

        public void OnFingerExit()
        {
            Quavarel.EventAggregator.GetEvent<FingerExitPointEvent>().Publish(Point);
        }

        /// <summary>
        /// Publishes TouchPointEvent when the map is not moving, both the point and its
        /// MapPointTouch exist, and the point is unlocked or passes the adjacency check. For
        /// example, a Locked point with no adjacent match is ignored, while any non-Locked point is
        /// published without running the check.
        /// </summary>
        public void OnFingerTap()
        {
            if (MapViewModelInstance != null && !MapViewModelInstance.IsMoving)
            {
                if (Point == null)
                {
                    Debug.Log("&&&&&&&&&&&&&&&&&&&&&Point is null on finger tap");
                }
                else
                {
                    Debug.Log("&&&&&&&&&&&&&&&&&&&&&Touched point with name = " + Point.name);
                }

                if (PointTouch == null)
                {
                    Quavarel.Log("-->> point touch es null");
                }
                else
                {
                    Quavarel.Log("-->> point es adjacent? " + PointTouch.CheckAdjacentPointsNoTouch(Point));
                }

                if (Point != null && PointTouch != null)
                {
                    if (Point.state != MapPointState.Locked || PointTouch.CheckAdjacentPointsNoTouch(Point) == true)
                    {
                        Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Publish(Point);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a child camera at the local origin that clears only depth and stays disabled;
        /// Start relies on this so PointCamera is not null afterwards.
        /// </summary>
        [ContextMenu("Create store camera")]
        public void CreateStoreCamera()
        {
            if (pointCamera == null)
            {
                var cameraGo = new GameObject("StoreCameraReference");
                cameraGo.transform.parent = MyTransform;
                cameraGo.transform.localPosition = Vector3.zero;
                pointCamera = cameraGo.AddComponent(typeof(Camera)) as Camera;
                pointCamera.clearFlags = CameraClearFlags.Depth;
                pointCamera.enabled = false;
            }
        }

        #endregion

        #region MonoBehaviourFunctions

        protected override void Awake()
        {
            if (point == null)
            {
                point = GetComponentInParent<NitroMapPoint>();
            }
        }

        protected override void Start()
        {
            if (PointCamera == null)
            {
                CreateStoreCamera();
            }

            // Only PointCamera's transform is handed over; the step above has already made sure
            // the camera exists.
            if (Point != null)
            {
                Point.PointCameraTransform = PointCamera.transform;
            }
        }

        #endregion

    }
}
