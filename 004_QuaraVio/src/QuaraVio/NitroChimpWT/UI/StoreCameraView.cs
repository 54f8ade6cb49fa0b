/*
 * Moves the store camera smoothly between two configured transforms. Each DisplayStoreElementEvent
 * sets the target to the pre-race transform when LoadPreRaceDetail is set, or to the default
 * transform otherwise. When the target rotation differs from the current one, LateUpdate eases
 * position and rotation toward it every frame until both match.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
namespace QuaraVio.NitroChimpWT.UI
{
    [AddComponentMenu("NitroChimpWT/UI/Store Camera mover")]
    public class StoreCameraView : BaseBehaviour
    {
        [SerializeField]
        private Transform preRaceTransformTarget;
        [SerializeField]
        private Transform defaultTransformTarget;

        /// <summary>
        /// Each frame moves this fraction, speed times frame time, of the remaining gap. At 1 and
        /// 60 fps a frame covers about 1/60 of it, so the motion slows as the camera approaches.
        /// </summary>
        [SerializeField]
        private float rotationSpeed = 1;
        [SerializeField]
        private float positionSpeed = 1;

        private Vector3 targetCameraPosition;
        private Quaternion targetRotation;
        /// <summary>
        /// Gates both the position and the rotation easing in LateUpdate.
        /// </summary>
        bool enableRotation = false;
    
        // Use this for initialization
        void Start()
        {
            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(ChangeTransformToTargetValue);
        }

        protected override void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(ChangeTransformToTargetValue);
        }

        private void ChangeTransformToTargetValue(DisplayStoreElementArgument displayArguments)
        {
            this.targetRotation = displayArguments.LoadPreRaceDetail ? preRaceTransformTarget.rotation : defaultTransformTarget.rotation;
            this.targetCameraPosition = displayArguments.LoadPreRaceDetail ? preRaceTransformTarget.position : defaultTransformTarget.position;
            // Only a rotation difference starts the motion, so a new position with an unchanged
            // rotation leaves the camera where it is.
            if (targetRotation != this.MyTransform.rotation)
                enableRotation = true;
        }

        private void LateUpdate()
        {
            if (enableRotation)
            {
                this.MyTransform.position = Vector3.Lerp(MyTransform.position, targetCameraPosition, positionSpeed * Time.deltaTime);
                MyTransform.rotation = Quaternion.Slerp(MyTransform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
                // Movement stops once the rotations and the positions compare equal, which Quaternion
                // and Vector3 equality allow within a small tolerance.
                if (targetRotation == this.MyTransform.rotation && targetCameraPosition == this.MyTransform.position)
                    enableRotation = false;

            }        
        }
    }
}
