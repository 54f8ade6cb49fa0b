using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Cameras
{
    /// <summary>
    /// The map camera: one finger dragged over the screen pans it over the map, inside the map's
    /// limits, and the map code moves it to points. While the component is disabled (the gestures
    /// are paused) dragging does nothing, but moves asked for by code still run.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Camera/Map camera pan")]
    public class CameraMapPan : BaseBehaviour
    {
        #region Fields

        /// <summary>
        /// World units the camera moves per screen pixel dragged.
        /// </summary>
        [SerializeField]
        private float panSpeed = 0.05f;

        /// <summary>
        /// Added to a point's position to get the camera position that shows the point.
        /// </summary>
        [SerializeField]
        private Vector3 moveCameraToPointOffset;

        /// <summary>
        /// Seconds a move to a point takes.
        /// </summary>
        [SerializeField]
        private float moveTime = 0.5f;

        [SerializeField]
        private bool useLimits;

        /// <summary>
        /// Lowest x and z the camera may reach.
        /// </summary>
        [SerializeField]
        private Vector2 minLimit;

        /// <summary>
        /// Highest x and z the camera may reach.
        /// </summary>
        [SerializeField]
        private Vector2 maxLimit;

        [SerializeField]
        private MapAvatarController mapAvatarController;

        private Coroutine moveRoutine;

        #endregion

        #region Properties

        public Vector3 MoveCameraToPointOffset
        {
            get
            {
                return moveCameraToPointOffset;
            }
        }

        /// <summary>
        /// The avatar on the map: the one set in the inspector, else the registered one.
        /// </summary>
        public MapAvatarController MapAvatarcontroller
        {
            get
            {
                if (mapAvatarController == null && Quavarel.CanResolve<MapAvatarController>())
                {
                    mapAvatarController = Quavarel.Resolve<MapAvatarController>();
                }

                return mapAvatarController;
            }
        }

        public bool IsMoving
        {
            get
            {
                return moveRoutine != null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the camera to the position (inside the limits); MapCameraMoveFinishedEvent is
        /// published when it gets there.
        /// </summary>
        public void MoveToPoint(Vector3 position)
        {
            StartMove(ClampToLimits(position), true);
        }

        /// <summary>
        /// Moves the camera so that it shows the target, keeping its height;
        /// MapCameraPositionReachedEvent is published when it gets there.
        /// </summary>
        public void CalculateNewCameraPosition(Transform target)
        {
            if (target == null)
            {
                return;
            }

            Vector3 position = target.position + moveCameraToPointOffset;
            position.y = MyTransform.position.y;

            StartMove(ClampToLimits(position), false);
        }

        private void StartMove(Vector3 position, bool moveToPoint)
        {
            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
                moveRoutine = null;
            }

            if (!MyGameObject.activeInHierarchy || moveTime <= 0f)
            {
                MyTransform.position = position;
                PublishArrival(moveToPoint);
                return;
            }

            moveRoutine = StartCoroutine(Move(position, moveToPoint));
        }

        private IEnumerator Move(Vector3 position, bool moveToPoint)
        {
            Vector3 start = MyTransform.position;
            float elapsed = 0f;

            while (elapsed < moveTime)
            {
                yield return null;

                elapsed += Time.deltaTime;
                // Eases out: fast at first, slowing down at the point.
                float t = Mathf.Clamp01(elapsed / moveTime);
                MyTransform.position = Vector3.Lerp(start, position, 1f - (1f - t) * (1f - t));
            }

            MyTransform.position = position;
            moveRoutine = null;
            PublishArrival(moveToPoint);
        }

        private void PublishArrival(bool moveToPoint)
        {
            if (moveToPoint)
            {
                Quavarel.EventAggregator.GetEvent<MapCameraMoveFinishedEvent>().Publish();
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<MapCameraPositionReachedEvent>().Publish();
            }
        }

        private Vector3 ClampToLimits(Vector3 position)
        {
            if (useLimits)
            {
                position.x = Mathf.Clamp(position.x, minLimit.x, maxLimit.x);
                position.z = Mathf.Clamp(position.z, minLimit.y, maxLimit.y);
            }

            return position;
        }

        private void Update()
        {
            // A drag pans only with one finger and never while the camera is being moved to a
            // point.
            if (Input.touchCount != 1 || moveRoutine != null)
            {
                return;
            }

            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Moved)
            {
                Vector2 delta = touch.deltaPosition;
                // Dragging to the right shows what lies to the left, so the camera moves against
                // the finger.
                Vector3 position = MyTransform.position - new Vector3(delta.x, 0f, delta.y) * panSpeed;
                MyTransform.position = ClampToLimits(position);
            }
        }

        protected override void OnDestroy()
        {
            mapAvatarController = null;
            base.OnDestroy();
        }

        #endregion
    }
}
