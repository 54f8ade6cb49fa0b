/*
 * Keeps a pre-event UI element over a point in the world. UpdateObjectPosition projects
 * EventPointPosition through the main game camera to viewport coordinates, then maps that back to
 * world space through the UI camera. It keeps the element's local depth and adds an offset, which
 * differs for player points. Awake finds both cameras by tag and logs an error for any that is
 * missing. The element moves only when UpdateObjectPosition is called.
 */
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Camera/Follow event point on camera")]
    public class PreEventPanelFollowCameraController : BaseBehaviour
    {
        [SerializeField]
        private Camera cameraUI;

        [SerializeField]
        private Vector3 positionOffset;

        [SerializeField]
        private Vector3 positionOffSetOnPlayer;

        public Vector3 EventPointPosition { get; set; }
        public bool IsPlayerPoint{ get; set; }

        private Camera gameCamera;

        protected override void Awake()
        {
            base.Awake();

            GameObject gameCameraGameObject = GameObject.FindGameObjectWithTag("MainCamera");
            GameObject cameraUIGameObject = GameObject.FindGameObjectWithTag("PreEventCamera");

            if (gameCameraGameObject != null)
            {
                gameCamera = gameCameraGameObject.GetComponent<Camera>();
            }

            if (cameraUIGameObject != null)
            {
                // Overrides the inspector value whenever a PreEventCamera-tagged object with a
                // Camera exists.
                cameraUI = cameraUIGameObject.GetComponent<Camera>();
            }

            if (gameCamera == null)
            {
                Quavarel.LogError(string.Format("No game camera set in {0}", MyGameObject.name));
            }

            if (cameraUI == null)
            {
                Quavarel.LogError(string.Format("No ui camera set in {0}", MyGameObject.name));
            }
        }

        public void UpdateObjectPosition()
        {
            // The viewport z holds the distance from the game camera, and ViewportToWorldPoint
            // reuses it as the distance from the UI camera.
            Vector3 screenposition = gameCamera.WorldToViewportPoint(EventPointPosition);
            Vector3 position = cameraUI.ViewportToWorldPoint(screenposition);

            // The previous local depth is kept so that only x and y follow the projection. For
            // example, a local z of 5 stays 5 before the offset is added.
            float localPositionZ = MyTransform.localPosition.z;

            MyTransform.position = position;

            if (!IsPlayerPoint)
            {
                MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, MyTransform.localPosition.y, localPositionZ) + positionOffset;
            }
            else
            {
                MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, MyTransform.localPosition.y, localPositionZ) + positionOffSetOnPlayer;
            }
        }
    }
}
