/*
 * Turns this trigger volume into a time attack checkpoint. On the first RaceStartEvent it resolves
 * the LevelManager. Only for a TimeAttack event does it enable the collider as a trigger and
 * announce itself with PublishTimeAttackCheckpointEvent; for other event types the collider is
 * disabled. Once enabled, any vehicle body or wheel entering publishes CheckpointCrossedEvent
 * carrying the vehicle and timeToAdd.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers.Props 
{
	[AddComponentMenu ("NitroChimpWT/Logic/Time Attack Checkpoint")]
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(Rigidbody))]
	public class TimeAttackCheckpointController : BaseBehaviour 		
	{
		#region Private Editable Variables
		[SerializeField]
		private float timeToAdd;
		#endregion

		#region Properties
		/// <summary>
		/// Time handed on in each CheckpointCrossedEvent; it is passed through unchanged here.
		/// </summary>
		public float TimeToAdd {
			get {
				return timeToAdd;
			}
			set {
				timeToAdd = value;
			}
		}
		#endregion

		#region Variables
		private LevelManager levelManager;
        private Collider myCollider;
        #endregion


        protected override void Start ()
		{
			Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RegisterCheckpoint);
			
			base.Start ();
		}

		protected override void OnDestroy ()
		{
			Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RegisterCheckpoint);

			base.OnDestroy ();
		}
		#region Private methods
		void RegisterCheckpoint ()
		{
            // Unsubscribes first, so later race starts, for example after a restart, do not run
            // this method again.
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RegisterCheckpoint);

            myCollider = GetComponent<Collider>();
            // The collider is toggled only when a LevelManager has to be resolved; a cached, live
            // one leaves the collider as it is.
            if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
            {
                levelManager = Quavarel.Resolve<LevelManager>();
                if (levelManager != null)
                {
                    if (levelManager.CurrentEvent.EventType == TrackEventType.TimeAttack)
                    {
                        ToggleCollider(true);
                        Quavarel.EventAggregator.GetEvent<PublishTimeAttackCheckpointEvent>().Publish();
                        Quavarel.Log("<color=cyan>Registered checkpoint</color>");
                    }
                    else
                    {
                        ToggleCollider(false);
                    }
                }
            }
		}

        /// <summary>
        /// Enabling the collider and making it a trigger go together, so the checkpoint detects
        /// vehicles without blocking them; false removes it from collisions altogether.
        /// </summary>
        private void ToggleCollider(bool val)
        {
            if(myCollider != null)
            {
                myCollider.enabled = val;
                myCollider.isTrigger = val;
            }
        }
		
		void OnTriggerEnter (Collider otherCollider)
		{
			// Trigger colliders entering are ignored, so only solid vehicle parts count.
			if(!otherCollider.isTrigger)
			{
				GameObject parentRigidBodyObject = null;

				// For a WheelCollider the vehicle component is looked up on the object owning its
				// attached Rigidbody; other colliders are checked on their own object.
				if(otherCollider is WheelCollider)
				{
					parentRigidBodyObject = otherCollider.attachedRigidbody.gameObject;
				}
				else
				{
					parentRigidBodyObject = otherCollider.gameObject;
				}
				
				IVehicleActionObject passedVehicle = parentRigidBodyObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
				
				if(passedVehicle != null)
				{
					Quavarel.EventAggregator.GetEvent<CheckpointCrossedEvent>().Publish(new CheckpointPassedArguments()
					                                                                {                                                                                                                                                                
					                                                                	Vehicle = passedVehicle,
					                                                                	TimeToAdd = timeToAdd
					                                                                });
				}
			}
		}
		#endregion
	}
}
