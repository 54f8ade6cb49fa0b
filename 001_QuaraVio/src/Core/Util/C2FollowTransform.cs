/*
 * Moves this object's transform to track another transform every frame, calling Follow from either
 * Update or LateUpdate depending on useLateUpdate. Follow places the object at the target's
 * position plus offset, turning the offset with the target's yaw when RotateWithTarget is set. It
 * can ease toward that point with Lerp or with per-axis SmoothDamp. It then either copies the
 * target's rotation with rotationOffset added or turns to look at the target. FollowImmediate,
 * SnapToPosition and RotateToFollowTarget place the object once, without smoothing. A position
 * containing NaN is logged with C2gs.LogWarning and not applied.
 */
using UnityEngine;

namespace QuaraVio.Core.Util
{
    [AddComponentMenu("C2/Animation/C2 Follow transform")]
    public class C2FollowTransform : MonoBehaviour
    {
        [SerializeField]
        private bool alignWithTransform;

        /// <summary>
        /// Filled in Awake, and refilled on demand by MyTransform, so access before Awake still
        /// finds the transform.
        /// </summary>
        private Transform myTransform;

        [SerializeField]
        private Vector3 offset;
        [SerializeField]
        private bool rotateWithTarget;

        [SerializeField]
        private bool smoothFollow;

        [SerializeField]
        private bool smoothRotation;

        [SerializeField]
        private float smoothTransitionTime;

        [SerializeField]
        private float positionSmoothSpeed;

        [SerializeField]
        private bool newSmoothMethod;

        [SerializeField]
        private Transform transformFollow;

        [SerializeField]
        private bool useLateUpdate;

        [SerializeField]
        private Vector3 rotationOffset = Vector3.zero;
        [SerializeField]
        private float rotationDamping = 1f;

        private Vector3 smoothPosition = Vector3.zero;
        /// <summary>
        /// Holds SmoothDamp's per-axis velocity between frames. It is reset to zero after a NaN
        /// result so the next damp starts from rest.
        /// </summary>
        private Vector3 smoothVelocity = Vector3.zero;

        public Vector3 PositionOffset
        {
            get { return offset; }
            set { offset = value; }
        }

        public bool RotateWithTarget
        {
            get { return rotateWithTarget; }
            set { rotateWithTarget = value; }
        }

        public float RotationDamping
        {
            get { return rotationDamping; }
            set { rotationDamping = value; }
        }

        public bool SmoothRotation
        {
            get { return smoothRotation; }
            set { smoothRotation = value; }
        }

        public Transform TransformFollow
        {
            get { return transformFollow; }
            set { transformFollow = value; }
        }

        protected Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = transform;
                }
                return myTransform;
            }
        }

        public void RotateToFollowTarget()
        {
            if (TransformFollow != null)
            {
                // This value is only used for the NaN check. The position actually applied is
                // recomputed below with the offset rotated by the target's yaw.
                Vector3 pos = TransformFollow.position + offset;

                if (float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z))
                {
                    C2gs.LogWarning($"Not a valid position to follow {pos}");
                    return;
                }


                // Only the target's yaw is used, so the offset turns around the vertical axis but
                // ignores pitch and roll. For example, offset (0,2,-5) at yaw 90 becomes (-5,2,0).
                float wantedRotationAngle = transformFollow.eulerAngles.y;
                Quaternion rotation = Quaternion.Euler(0, wantedRotationAngle, 0);
                pos = TransformFollow.position + rotation*offset;
                MyTransform.position = pos;
                // Aims at the target itself, not at the offset point.
                MyTransform.LookAt(transformFollow.transform.position);
            }
        }

        public void SnapToPosition()
        {
            if (TransformFollow != null)
            {
                // Unlike Follow, this adds the offset without rotating it.
                MyTransform.position = transformFollow.position + offset;
                if (alignWithTransform)
                {
                    MyTransform.rotation = transformFollow.rotation;
                }
            }
        }

        // Use this for initialization
        void Awake()
        {
            myTransform = transform;
        }

        [ContextMenu("Copy offset from local position")]
        void CopyLocalPositionOffset()
        {
            // Takes the local position as the offset, which Follow then adds to the target's world
            // position.
            offset = MyTransform.localPosition;
        }


        [ContextMenu("Snap now")]
        public void Follow()
        {
            if (TransformFollow)
            {
                Vector3 pos = transformFollow.position + offset;
                if (RotateWithTarget)
                {
                    float wantedRotationAngle = transformFollow.transform.eulerAngles.y;
                    Quaternion rotation = Quaternion.Euler(0, wantedRotationAngle, 0);
                    pos = transformFollow.transform.position + rotation*offset;
                }

                // While timeScale is 0, smoothing is skipped, and the else branch also leaves the
                // position unchanged.
                if (smoothFollow && Time.timeScale > 0)
                {
                    if (newSmoothMethod)
                    {
                        // Moves a fraction speed × deltaTime of the remaining gap each frame. For
                        // example, speed 5 at 0.02 s per frame closes 10% of the gap. Lerp clamps
                        // values above 1, which snaps straight to the goal.
                        smoothPosition = Vector3.Lerp(MyTransform.position, pos, positionSmoothSpeed*Time.deltaTime);
                    }
                    else
                    {
                        // Each axis keeps its own velocity in smoothVelocity, carried over by ref
                        // from frame to frame. smoothTransitionTime sets roughly how long the
                        // approach takes.
                        smoothPosition.x = Mathf.SmoothDamp(MyTransform.position.x, pos.x, ref smoothVelocity.x, smoothTransitionTime);
                        smoothPosition.y = Mathf.SmoothDamp(MyTransform.position.y, pos.y, ref smoothVelocity.y, smoothTransitionTime);
                        smoothPosition.z = Mathf.SmoothDamp(MyTransform.position.z, pos.z, ref smoothVelocity.z, smoothTransitionTime);
                    }

                    // If the smoothed result is NaN, it falls back to the raw goal when that is
                    // valid. The velocity is cleared either way so the NaN does not carry into
                    // later frames.
                    if (float.IsNaN(smoothPosition.x) || float.IsNaN(smoothPosition.y) || float.IsNaN(smoothPosition.z))
                    {
                        if (float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z))
                        {
                            C2gs.LogWarning($"Not a valid position to follow {pos}");
                        }
                        else MyTransform.position = pos;
                        smoothVelocity = Vector3.zero;
                    }
                    else
                    {
                        MyTransform.position = smoothPosition;
                    }
                }
                else
                {
                    if (Time.timeScale > 0)
                    {
                        if (float.IsNaN(pos.x) || float.IsNaN(pos.y) || float.IsNaN(pos.z))
                        {
                            C2gs.LogWarning($"Not a valid position to follow {pos}");
                        }
                        else MyTransform.position = pos;
                    }
                }

                if (alignWithTransform)
                {
                    // Multiplying on the right applies rotationOffset in the target's local frame.
                    // When RotateWithTarget is also set, the look-at step below overrides this
                    // rotation.
                    MyTransform.rotation = transformFollow.rotation*Quaternion.Euler(rotationOffset);
                }

                if (RotateWithTarget)
                {
                    if (SmoothRotation)
                    {
                        // RotateTowards turns at most RotationDamping degrees per second. For
                        // example, 90 at 60 fps gives 1.5 degrees per frame.
                        float step = RotationDamping*Time.deltaTime;
                        Quaternion lookAtRotation = Quaternion.LookRotation(transformFollow.transform.position - MyTransform.position);
                        MyTransform.rotation = Quaternion.RotateTowards(MyTransform.rotation, lookAtRotation, step);
                    }
                    else
                    {
                        MyTransform.LookAt(transformFollow.transform.position);
                    }
                }
            }
        }

        [ContextMenu("Snap Immediate")]
        public void FollowImmediate()
        {
            if (TransformFollow)
            {
                Vector3 pos = transformFollow.position + offset;
                if (RotateWithTarget)
                {
                    float wantedRotationAngle = transformFollow.transform.eulerAngles.y;
                    Quaternion rotation = Quaternion.Euler(0, wantedRotationAngle, 0);
                    pos = transformFollow.transform.position + rotation*offset;
                }

                // No smoothing, rotation or NaN check is done here.
                MyTransform.position = pos;
            }
        }

        void Follow2()
        {
            if (!TransformFollow)
            {
                return;
            }

            Vector3 goalPos = TransformFollow.position + offset;
            Vector3 nextPos = goalPos;
            // A speed of zero or less means no easing, so the object jumps straight to goalPos.
            if (positionSmoothSpeed > 0)
            {
                nextPos = Vector3.Lerp(MyTransform.position, goalPos, positionSmoothSpeed*Time.deltaTime);
            }

            MyTransform.position = nextPos;

            if (alignWithTransform)
            {
                MyTransform.rotation = transformFollow.rotation;
            }
        }

        /// <summary>
        /// Exactly one of LateUpdate and Update calls Follow each frame. Following in LateUpdate
        /// runs after other scripts' Update, so a target moved there is tracked in the same frame.
        /// </summary>
        void LateUpdate()
        {
            if (useLateUpdate)
            {
                Follow();
            }
        }

        void Update()
        {
            if (!useLateUpdate)
            {
                Follow();
            }
        }
    }
}
