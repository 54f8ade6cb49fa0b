using UnityEngine;

namespace QuaraVio.Core.Util
{
    /// <summary>
    /// Keeps the object facing the main camera: each frame, after everything has moved, it takes
    /// the camera's rotation, so a flat picture is seen face on from any angle. Does nothing while
    /// there is no main camera.
    /// </summary>
    public class BillboardSimple : MonoBehaviour
    {
        private void LateUpdate()
        {
            UnityEngine.Camera mainCamera = UnityEngine.Camera.main;
            if (mainCamera != null)
            {
                Transform cameraTransform = mainCamera.transform;
                transform.LookAt(transform.position + cameraTransform.rotation * Vector3.forward, cameraTransform.rotation * Vector3.up);
            }
        }
    }
}
