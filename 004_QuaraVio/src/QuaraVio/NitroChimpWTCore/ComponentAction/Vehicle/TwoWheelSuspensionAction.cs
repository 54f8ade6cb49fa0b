/*
 * Moves a two-wheeled vehicle's wheel meshes to follow the ground under each wheel collider.
 * ExecuteFrameUpdate runs UpdateWheelCollider for both wheels only above MIN_SPEED_SUSPENSION.
 * SetSuspensionPosition casts a ray down from the collider centre on LayerCollider and places the
 * mesh at the contact point, raised by the radius plus half the suspension travel and capped at
 * full extension. When the wheel is airborne, or the vehicle is not racing, the mesh sits at the
 * collider centre.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class TwoWheelSuspensionAction : GroundDetectorAction
    {
        private const float MIN_SPEED_SUSPENSION = 5f;
        private RaycastHit hit;
        public TwoWheelSuspensionAction()
        {
        }

        public override bool LoadElements()
        {
            return base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            // Strictly greater, so at exactly 5 or when reversing nothing is updated.
            if (EntityTarget.CurrentSpeed > MIN_SPEED_SUSPENSION)
            {
                UpdateWheelCollider(FrontWheelCollider, true);
                UpdateWheelCollider(BackWheelCollider, true);
            }
        }

        private void SetSuspensionPosition(WheelCollider correspondingCollider, Transform wheelColliderTransform, Transform meshTransform)
        {
            Vector3 position = wheelColliderTransform.TransformPoint(correspondingCollider.center);
            if (correspondingCollider.isGrounded && EntityTarget.IsRacing)
            {
                Vector3 finalPos;
                Vector3 colliderUp = wheelColliderTransform.up;

                // Example: suspension 0.4 and radius 0.3 give a 0.7 ray. A hit at height 0 puts
                // the mesh at 0.3 + 0.2 = 0.5, unless that is above centre plus 0.4.
                if (Physics.Raycast(position, (-colliderUp), out hit, correspondingCollider.suspensionDistance + correspondingCollider.radius, LayerCollider.value))
                {
                    finalPos = hit.point + colliderUp * correspondingCollider.radius + (colliderUp * (correspondingCollider.suspensionDistance * 0.5f));
                    Vector3 limitPos = position + colliderUp * correspondingCollider.suspensionDistance;
                    if (finalPos.y > limitPos.y)
                    {
                        finalPos = limitPos;
                    }
                }
                else
                {

                    // Grounded but no hit: the mesh rests half the suspension travel below the
                    // centre.
                    finalPos = (position - (colliderUp * (correspondingCollider.suspensionDistance * 0.5f)));
                }
                meshTransform.position = finalPos;
            }
            else
            {
                meshTransform.position = position;
            }
        }
    }
}
