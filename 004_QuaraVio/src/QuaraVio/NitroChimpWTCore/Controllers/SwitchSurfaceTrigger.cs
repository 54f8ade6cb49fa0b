/*
 * Tells a vehicle when it enters or leaves a surface area. On trigger enter and exit it finds the
 * vehicle object behind a non-trigger collider, including wheel colliders, and reads its
 * IVehicleActionObject. It then publishes a SwitchSurface event on that vehicle's own event
 * aggregator, carrying this area's surface type and whether the vehicle is leaving. Objects
 * without that interface are ignored.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Vehicle surface trigger")]
    public class SwitchSurfaceTrigger : BaseBehaviour
    {
        [SerializeField]
        private SurfaceType surfaceType;

        #region Properties

        public SurfaceType SurfaceType
        {
            get { return this.surfaceType; }
            set { this.surfaceType = value; }
        }

        #endregion

        #region Trigger methods

        private void OnTriggerEnter(Collider triggerCollider)
        {
            // Trigger colliders entering this volume are skipped, so only solid vehicle parts
            // count.
            if (!triggerCollider.isTrigger)
            {
                GameObject go = null;
                if(triggerCollider is WheelCollider)
                {
                    go = triggerCollider.attachedRigidbody.gameObject;
                }else{
                    go = triggerCollider.gameObject;
                }
                // The component is null for non-vehicle objects, and SendSurfaceMessage then does
                // nothing.
                IVehicleActionObject vehicle = go.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                this.SendSurfaceMessage(vehicle, false);
            }
        }

		private void OnTriggerExit(Collider triggerCollider)
		{
			if (!triggerCollider.isTrigger)
			{
                GameObject go = null;
                if(triggerCollider is WheelCollider)
                {
                    go = triggerCollider.attachedRigidbody.gameObject;
                }else{
                    go = triggerCollider.gameObject;
                }
                IVehicleActionObject vehicle = go.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
				// Exit sends the same surface with IsOnExit true, so the receiver can tell
				// entering from leaving.
				this.SendSurfaceMessage(vehicle, true);
			}
		}

        #endregion

        #region Class methods

        /// <summary>
        /// This method sends a message. If we want to add some information they should be here.
        /// </summary>
        /// <param name="vehicle">Vehicle.</param>
        /// <param name="isExitinig">Whether the vehicle is leaving the surface.</param>
        private void SendSurfaceMessage(IVehicleActionObject vehicle, bool isExitinig)
        {
            if (vehicle != null)
            {
                SwitchSurfaceArguments arguments = new SwitchSurfaceArguments()
                {
                    Surface = this.surfaceType,
                    IsOnExit = isExitinig
                };

                // Publishes on the vehicle's own aggregator rather than a global one, so only that
                // vehicle receives the surface change.
                vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SwitchSurface>().Publish(arguments);
            }
        }

        #endregion

        /// <summary>
        /// Unity editor reset: a trigger collider and a kinematic, gravity-free rigidbody are
        /// needed for OnTriggerEnter and OnTriggerExit to fire.
        /// </summary>
        protected virtual void Reset()
		{
			gameObject.layer = 16;
			var col = GetComponent<Collider>();
			if (col == null)
			{
				col = MyGameObject.AddComponent<BoxCollider>();
			}
			if (col != null)
			{
				col.isTrigger = true;
			}

			var rb = GetComponent<Rigidbody>();
			if (rb == null)
			{
				rb = MyGameObject.AddComponent<Rigidbody>();
			}
			if (rb != null)
			{
				rb.useGravity = false;
				rb.isKinematic = true;
			}
		}
    }
}
