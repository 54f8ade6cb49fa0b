#region

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Finish line Trigger")]
    public class FinishLineTrigger : BaseBehaviour
    {
        #region Serialized fields

        /// <summary>
        /// The finish line collider.
        /// </summary>
        [SerializeField]
        private BoxCollider finishLineCollider;                         // The finish line collider.

        /// <summary>
        /// The finish line rigidbody.
        /// </summary>
        [SerializeField]
        private Rigidbody finishLineRigidbody;                          // The finish line rigidbody.
        #endregion

        #region Unity methods

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // The finish line starts disabled, so vehicles sitting on it at the start do not count
            // as finishing.
            this.finishLineCollider.enabled = false;

            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(this.RaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.RaceRestart);
        }

        /// <summary>
        /// Unsubscribes from the race events before the object is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            // A disposed instance skips unsubscribing before the base cleanup runs.
            if (this.IsDisposed == false)
            {
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(this.RaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.RaceRestart);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        void Reset()
        {
            // Set the main game object layer
            this.MyGameObject.layer = 11;

            // Check if the game object has a box collider set. If not, force the game object to have one.
            this.finishLineCollider = GetComponent<BoxCollider>();
            if (this.finishLineCollider == null)
            {
                this.finishLineCollider = MyGameObject.AddComponent<BoxCollider>();
            }

            this.finishLineCollider.isTrigger = true;
            this.finishLineCollider.enabled = false;
            // The trigger is a thin wall, 55 by 55 units and 0.5 deep, that vehicles cross along
            // Z.
            this.finishLineCollider.size = new Vector3(55f, 55f, 0.5f);

            // Check if the game object has a rigidbody set. If not, force the game object to have one.
            this.finishLineRigidbody = GetComponent<Rigidbody>();
            if (this.finishLineRigidbody == null)
            {
                this.finishLineRigidbody = MyGameObject.AddComponent<Rigidbody>();
            }

            this.finishLineRigidbody.isKinematic = true;
            this.finishLineRigidbody.useGravity = false;
        }
        #endregion

        #region Collisions

        /// <summary>
        /// Raises the trigger enter event.
        /// </summary>
        /// <param name="colliderTrigger">Collider trigger.</param>
        private void OnTriggerEnter(Collider colliderTrigger)
        {
            // Only solid colliders count, so other trigger volumes passing through are ignored.
            if (!colliderTrigger.isTrigger)
            {
                GameObject vehicle = colliderTrigger.gameObject;

                // Only colliders on layers 9, 17 and 14 are reported. Unlike DartTrigger, wheel
                // colliders are not mapped to their rigidbody, so only colliders on the object
                // that holds the vehicle component publish.
                if(vehicle.layer == Layers.Vehicle || vehicle.layer == Layers.RemoteVehicle || vehicle.layer == 14)
                {
                    IVehicleActionObject objectComponent = vehicle.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                    
                    if(objectComponent != null)
                    {                        
                        // The event fires on every entry, so a vehicle crossing again is reported
                        // again.
                        Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(objectComponent.GetInstanceID());
                    }
                }
            }
        }


        /// <summary>
        /// Activates the trigger.
        /// </summary>
        private void ActivateTrigger()
        {                        
            this.finishLineCollider.enabled = true;
        }
        #endregion

        #region Events
        /// <summary>
        /// When the race starts.
        /// </summary>
        private void RaceStart()
        {
            // Cancelling any pending activation first means a repeated start event never schedules
            // it twice.
            this.CancelInvoke("ActivateTrigger");
            
            // The line is armed 5 seconds after the race starts.
            this.Invoke("ActivateTrigger", 5f);
        }

        /// <summary>
        /// When the race is restarted.
        /// </summary>
        private void RaceRestart()
        {
            this.CancelInvoke("ActivateTrigger");
            // A restart turns the trigger off, so it stays off until the next race start.
            this.finishLineCollider.enabled = false;
        }
        #endregion  
    }
}
