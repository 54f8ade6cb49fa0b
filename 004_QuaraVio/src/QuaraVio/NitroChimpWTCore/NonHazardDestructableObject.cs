/*
 * Destructible scenery that reuses the hazard trigger. A trigger contact plays the destroy effect
 * and turns gravity on. If resetPosition is set, the object returns after respawnTime to the local
 * pose recorded in Start and plays the respawn effect. Start, Reset and RestoreHazard replace the
 * base versions without calling them, so their base logic does not run here.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Controllers;

    public class NonHazardDestructableObject : HazardCollisionTrigger
    {
        public Vector3 OriginalPosition { get; set; }
        [SerializeField]
        private bool resetPosition;
        private Quaternion originalRotation;

        protected override void Start()
        {
            // The local pose is captured once at start; ResetPosition returns to it.
            OriginalPosition = MyTransform.localPosition;
            originalRotation = MyTransform.localRotation;
        }

        private void ResetPosition()
        {
            if (MyGameObject != null)
            {
                // The body is left non-kinematic without gravity and with both velocities cleared,
                // so it stays at the start pose until it is hit again.
                MyRigidbody.isKinematic = false;
                MyRigidbody.useGravity = false;
                MyTransform.localPosition = OriginalPosition;
                MyTransform.localRotation = originalRotation;
                MyRigidbody.velocity = Vector3.zero;
                MyRigidbody.angularVelocity = Vector3.zero;

                if (respawnEffect != null)
                {
                    respawnEffect.StopEffect();
                    respawnEffect.PlayEffect();
                }
            }
        }

        /// <summary>
        /// Only trigger colliders set this off, which is the reverse of the oil trigger's check.
        /// </summary>
        protected override void OnTriggerEnter(Collider triggerCollider)
        {
            if (triggerCollider.isTrigger)
            {
                if (destroyEffect != null)
                {
                    destroyEffect.StopEffect();
                    destroyEffect.PlayIntro();
                }

                MyRigidbody.useGravity = true;

                // Without resetPosition, the object stays wherever physics leaves it.
                if (resetPosition)
                {
                    Invoke("ResetPosition", respawnTime);
                }
            }
        }

        protected override void Reset()
        {
        }

        protected override void RestoreHazard()
        {
        }

        private void SetGravity()
        {
            MyRigidbody.useGravity = true;
        }

        private void SetKinematic()
        {
            MyRigidbody.isKinematic = true;
            MyRigidbody.useGravity = false;
        }
    }
}
