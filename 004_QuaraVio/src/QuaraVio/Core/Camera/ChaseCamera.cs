using UnityEngine;

namespace QuaraVio.Core.Camera
{
    /// <summary>
    /// Keeps this object behind its target: every LateUpdate it moves to the target's position
    /// plus TargetOffset turned by the target's heading (yaw), and turns to look at the target.
    /// The turn is smoothed by RotationDamping (higher turns faster; 0 or less turns at once) and
    /// the move by the position damping set in the inspector the same way.
    /// </summary>
    [AddComponentMenu("QuaraVio/Camera/Chase camera")]
    public class ChaseCamera : MonoBehaviour
    {
        [SerializeField]
        private Transform target;

        [SerializeField]
        private Vector3 targetOffset = new Vector3(0f, 3f, -8f);

        [SerializeField]
        private float rotationDamping = 5f;

        [SerializeField]
        private float positionDamping;

        public Transform Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// Where the camera sits from the target, in the target's heading: x to its right, y up,
        /// z forward (negative is behind).
        /// </summary>
        public Vector3 TargetOffset
        {
            get { return targetOffset; }
            set { targetOffset = value; }
        }

        public float RotationDamping
        {
            get { return rotationDamping; }
            set { rotationDamping = value; }
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            Quaternion heading = Quaternion.Euler(0f, target.eulerAngles.y, 0f);
            Vector3 wantedPosition = target.position + heading * targetOffset;

            if (positionDamping > 0f)
            {
                transform.position = Vector3.Lerp(transform.position, wantedPosition, Mathf.Clamp01(positionDamping * Time.deltaTime));
            }
            else
            {
                transform.position = wantedPosition;
            }

            Vector3 lookDirection = target.position - transform.position;

            if (lookDirection.sqrMagnitude > 0f)
            {
                Quaternion wantedRotation = Quaternion.LookRotation(lookDirection, Vector3.up);

                if (rotationDamping > 0f)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Mathf.Clamp01(rotationDamping * Time.deltaTime));
                }
                else
                {
                    transform.rotation = wantedRotation;
                }
            }
        }
    }
}
