using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Camera/Follow player on camera")]
    public class FollowPlayerOnCameraTrigger : BaseBehaviour
    {
        /// <summary>
        /// Speed of interpolating the position of this plane to the Game Camera.
        /// </summary>
        private float interpolateSpeed = 2f;

        /// <summary>
        /// The actual elapsed time of interpolation.
        /// </summary>
        private float interpolateTimer;

        /// <summary>
        /// The interpolation start point.
        /// </summary>
        private Vector3 interpolateStart;

        /// <summary>
        /// The track controller.
        /// </summary>
        private TrackController trackController;

        /// <summary>
        /// The UI camera.
        /// </summary>
        [SerializeField]
        private Camera cameraUI;

        /// <summary>
        /// The game camera.
        /// </summary>
        [SerializeField]
        private Camera gameCamera;

        /// <summary>
        /// Gets the track controller instance.
        /// </summary>
        /// <value>The track controller.</value>
        public TrackController TrackController
        {
            get
            {
                // A disposed cached controller is replaced, and a failed resolve leaves it null,
                // which LateUpdate checks for.
                if(trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if(Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();

                        // Double check due to Quavarel behaviour.
                        if(trackController != null && trackController.IsDisposed)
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

        /// <summary>
        /// Clears the cached track controller before the object is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            if(IsDisposed == false)
            {
                trackController = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // The serialized gameCamera is always replaced by Camera.main.
            gameCamera = Camera.main;

            if(gameCamera == null)
            {
                Quavarel.LogError(string.Format("No game camera set in {0}", MyGameObject.name));
            }

            if(cameraUI == null)
            {
                Quavarel.LogError(string.Format("No ui camera set in {0}", MyGameObject.name));
            }
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void LateUpdate()
        {
            if(this.TrackController != null && this.TrackController.PlayerVehicle != null)
            {
                if (cameraUI != null && gameCamera != null)
                {
                    // The vehicle's viewport position from the game camera is turned into a world
                    // point for the UI camera, so the element lines up with the vehicle on screen.
                    Vector3 VP = gameCamera.WorldToViewportPoint(this.TrackController.PlayerVehicle.MyTransform.position);
                    Vector3 P = this.cameraUI.ViewportToWorldPoint(VP);

                    // The local depth is saved and put back after the lerp, so the element stays
                    // on its UI plane.
                    float z = this.MyTransform.localPosition.z;

                    // The lerp restarts from the current position about every half second at speed
                    // 2. On the frame it restarts, the position does not move.
                    if (this.interpolateTimer >= 1f)
                    {
                        this.interpolateTimer = 0f;
                        interpolateStart = this.MyTransform.position;
                    }
                    else
                    {
                        this.interpolateTimer += Time.deltaTime * this.interpolateSpeed;
                        this.interpolateTimer = Mathf.Clamp(this.interpolateTimer, 0f, 1f);
                        this.MyTransform.position = Vector3.Lerp(this.interpolateStart, P, this.interpolateTimer);
                        this.MyTransform.localPosition = new Vector3(this.MyTransform.localPosition.x, this.MyTransform.localPosition.y, z);
                    }
                }
            }
        }
    }
}
