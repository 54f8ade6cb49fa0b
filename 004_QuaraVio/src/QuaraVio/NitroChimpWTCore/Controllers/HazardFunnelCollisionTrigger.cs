/*
 * A hazard that pushes vehicles sideways instead of crashing them. Entering or staying in its
 * trigger applies a velocity change along correctionForceDirection, scaled by a tenth of the
 * vehicle's current speed, and the hazard stays active on every track.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Hazard funnel Trigger")]
    public class HazardFunnelCollisionTrigger : HazardCollisionTrigger
    {
        [SerializeField] private Vector3 correctionForceDirection = Vector3.right;
        /// <summary>
        /// Runs every physics step while overlapping, so the push accumulates. Example: speed 30
        /// adds 3 units of velocity per step.
        /// </summary>
        protected void OnTriggerStay(Collider triggerCollider)
        {
            var crasher = triggerCollider.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
            if (crasher != null)
            {
                MoveVehicle(crasher, crasher.CurrentSpeed / 10f);
            }
        }

        /// <summary>
        /// Replaces the base crash and explosion logic entirely; only non-trigger colliders are
        /// pushed.
        /// </summary>
        protected override void OnTriggerEnter(Collider triggerCollider)
        {
            if (!triggerCollider.isTrigger)
            {
                var crasher = triggerCollider.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                if (crasher != null)
                {
                    var correction = crasher.CurrentSpeed / 10;
                    MoveVehicle(crasher, correction);
                }
            }
        }

        protected void MoveVehicle(IVehicleActionObject vehicle, float correction)
        {
            if (vehicle != null)
            {
                vehicle.MyRigidbody.AddForce(correctionForceDirection * correction, ForceMode.VelocityChange);
            }
        }

        /// <summary>
        /// Ignores the track configuration, so the object is never deactivated in Start.
        /// </summary>
        protected override bool CheckTrackConfiguration()
        {
            return true;
        }

    }
}
