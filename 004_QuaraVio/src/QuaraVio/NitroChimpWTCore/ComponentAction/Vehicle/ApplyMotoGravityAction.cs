/*
 * Shapes a bike's vertical motion each physics step while it is airborne and not kinematic; it
 * does nothing when either wheel is grounded. Within 7 units of the ground and falling faster than
 * 40, it pushes up at 180 to slow the descent. Higher up or while rising, it adds downward
 * acceleration of GravityMultiplier times 0.65, scaled by AirDownForceMultiplier when
 * SROptions.Current exists. While falling, this extra pull applies only below a speed of 60.
 * Example: GravityMultiplier 20 gives 13, or 26 with a multiplier of 2.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class ApplyMotoGravityAction : EntityActionFixedTimeAction<IVehicleActionObject>
    {
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        public override void ExecuteFixedTimeUpdate()
        {
            if (!EntityTarget.MyRigidbody.isKinematic)
            {
                if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    return;
                }

                float verticalVelocity = Mathf.Abs(EntityTarget.MyRigidbody.velocity.y);

                // Falls near the ground at speed 40 or less get no force at all here.
                if (EntityTarget.DistanceToGround < 7 && EntityTarget.MyRigidbody.velocity.y < 0f)
                {
                    float force = 180f;

                    if (verticalVelocity > 40f)
                    {
                        EntityTarget.MyRigidbody.AddForce(Vector3.up * force, ForceMode.Acceleration);
                    }
                }
                else
                {
                    float gravityForce = EntityTarget.GravityMultiplier * .65f;
                    if (SROptions.Current != null)
                    {
                        gravityForce *= SROptions.Current.AirDownForceMultiplier;
                    }

                    if (EntityTarget.MyRigidbody.velocity.y > 0f)
                    {
                        EntityTarget.MyRigidbody.AddForce(Vector3.down * gravityForce, ForceMode.Acceleration);
                    }
                    else if (verticalVelocity < 60f)
                    {
                        EntityTarget.MyRigidbody.AddForce(Vector3.down * gravityForce, ForceMode.Acceleration);
                    }
                }
            }
        }
    }
}
