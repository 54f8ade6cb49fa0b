using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The radar marker of a rival shown on the HUD while the rival is off screen. It shows the
    /// rival's head and, for a while, an alert icon. Each LateUpdate it is placed on the HUD camera
    /// at the rival's screen x (taken from the main camera, mirrored when the rival is behind the
    /// camera), at the bottom edge when the rival is behind the player and at the top edge when it
    /// is ahead. It works once RadarInit has run with both cameras and the player set.
    /// </summary>
    public class RadarTarget : MonoBehaviour
    {
        /// <summary>
        /// The rival the marker points at.
        /// </summary>
        public Transform targetTransform;

        /// <summary>
        /// One head per character, in head index order.
        /// </summary>
        public GameObject[] heads = new GameObject[0];

        /// <summary>
        /// The alert icons, in alert index order.
        /// </summary>
        public GameObject[] alertIcons = new GameObject[0];

        /// <summary>
        /// Seconds an alert icon stays on.
        /// </summary>
        public float alertIconTime = 2f;

        /// <summary>
        /// Distance of the marker from the screen edges, as a fraction of the screen.
        /// </summary>
        public float screenMargin = 0.08f;

        /// <summary>
        /// Distance of the marker in front of the HUD camera.
        /// </summary>
        public float hudDepth = 10f;

        private Camera hudCamera;
        private Transform hudCameraTransform;
        private Camera mainCamera;
        private Transform playerTransform;
        private bool initialized;

        public void SetHeadIndex(int index)
        {
            for (int i = 0; i < heads.Length; i++)
            {
                if (heads[i] != null)
                {
                    heads[i].SetActive(i == index);
                }
            }
        }

        public void SetHUDCamera(Camera camera)
        {
            hudCamera = camera;
        }

        public void SetHudCameraTransform(Transform cameraTransform)
        {
            hudCameraTransform = cameraTransform;
        }

        public void SetCameraMain(Camera camera)
        {
            mainCamera = camera;
        }

        public void SetPlayerTransform(Transform player)
        {
            playerTransform = player;
        }

        /// <summary>
        /// Starts placing the marker, with no alert icon on. Without both cameras and the player
        /// the marker is not placed.
        /// </summary>
        public void RadarInit()
        {
            initialized = hudCamera != null && mainCamera != null && playerTransform != null;
            ClearAlertIcon();
        }

        /// <summary>
        /// Shows the alert icon of the given index for alertIconTime seconds.
        /// </summary>
        public void SetAlertIcon(int index)
        {
            for (int i = 0; i < alertIcons.Length; i++)
            {
                if (alertIcons[i] != null)
                {
                    alertIcons[i].SetActive(i == index);
                }
            }

            CancelInvoke("ClearAlertIcon");
            Invoke("ClearAlertIcon", alertIconTime);
        }

        public void HideTarget()
        {
            gameObject.SetActive(false);
        }

        private void ClearAlertIcon()
        {
            for (int i = 0; i < alertIcons.Length; i++)
            {
                if (alertIcons[i] != null)
                {
                    alertIcons[i].SetActive(false);
                }
            }
        }

        private void LateUpdate()
        {
            if (!initialized || targetTransform == null)
            {
                return;
            }

            Vector3 viewportPoint = mainCamera.WorldToViewportPoint(targetTransform.position);

            if (viewportPoint.z < 0f)
            {
                viewportPoint.x = 1f - viewportPoint.x;
            }

            bool isBehindPlayer = playerTransform.InverseTransformPoint(targetTransform.position).z < 0f;
            float x = Mathf.Clamp(viewportPoint.x, screenMargin, 1f - screenMargin);
            float y = isBehindPlayer ? screenMargin : 1f - screenMargin;

            transform.position = hudCamera.ViewportToWorldPoint(new Vector3(x, y, hudDepth));

            if (hudCameraTransform != null)
            {
                transform.rotation = hudCameraTransform.rotation;
            }
        }
    }
}
