/*
 * Runs a timed punch pickup on a vehicle. LoadElements finds the vehicle's punch effect controller
 * and the punch reference point. PrepareSubAction arms a 2.5 second timer and schedules the punch
 * visual to appear 1.25 seconds later, and EnableSubAction plays the effect and publishes a boost
 * along the steering direction. While active, ExecuteFrameUpdate counts the timer down each frame;
 * at zero, DisableSubAction stops the effect, cancels any pending display event and clears the
 * remaining count. Prepare, Disable and Dispose all share the scheduled display event and cancel
 * it before it is replaced or dropped.
 */
using QuaraVio.ActionProcessing;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    /// <summary>
    /// Enables the punch effect applying counter torque.
    /// </summary>
    public class PunchAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        #region Constants

        /// <summary>
        /// Name looked up among the entity's reference points; LoadElements fails when no transform
        /// has this name.
        /// </summary>
        private const string PUNCH_REFERENCE_POINT = "PunchPosition";
        /// <summary>
        /// Seconds the punch stays active; at 60 frames per second the countdown in
        /// ExecuteFrameUpdate takes about 150 frames.
        /// </summary>
        private const float PUNCH_TIME = 2.5f;
        /// <summary>
        /// Force placed in the boost event when the punch fires.
        /// </summary>
        private const float BOOST_STRENGTH = 22f;

        #endregion

        #region Constructors

        public PunchAction()
        {
            IsActive = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number of times the action should be activated.
        /// </summary>
        public int ActivationRemainingCount { get; set; }

        private bool alternateEffect;
        public bool AlternateEffect
        {
            get
            {
                return alternateEffect;
            }
            set
            {
                alternateEffect = value;
            }
        }
        
        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Seconds left before the punch ends. ExecuteFrameUpdate is the only method that lowers
        /// it; PrepareSubAction sets it to 2.5 and DisableSubAction sets it back to 0.
        /// </summary>
        private float punchTimer;
        /// <summary>
        /// Gets the punch time based on elapsed time.
        /// </summary>
        public float PunchTimer
        {
            get
            {
                return punchTimer;
            }
            private set
            {
                punchTimer = value;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Null when no punch-type pickup effect exists or the first one found is not a
        /// PunchEffects, and then both displaying and firing do nothing.
        /// </summary>
        private PunchEffects punchFxController;
        private Transform punchTransform;
        /// <summary>
        /// Pending delayed display, kept so it can be cancelled instead of firing after the punch
        /// has ended, been re-armed or been disposed.
        /// </summary>
        private TimeEvent punchDisplayEvent;

        #endregion

        #region Methods

        /// <summary>
        /// Disable the sub action behaviour.
        /// </summary>
        public void DisableSubAction(bool clearRemainingCount)
        {
            PunchTimer = 0f;

            this.IsActive = false;

            if (this.punchFxController != null)
            {
                this.punchFxController.StopEffect(true);
            }

            if (this.punchDisplayEvent != null)
            {
                // Cancelling and nulling the event keeps DisplayPunch from showing the punch after
                // it has been disabled.
                Quavarel.Timer.StopTimeEvent(this.punchDisplayEvent);
                this.punchDisplayEvent = null;
            }

            // With false the count is kept, so a later activation stays possible; the
            // parameterless overload passes true.
            if (clearRemainingCount)
            {
                this.ActivationRemainingCount = 0;
            }
        }

        public void DisableSubAction()
        {
            this.DisableSubAction(true);
        }

        /// <summary>
        /// Performs cleanup of the object.
        /// </summary>
        public override void Dispose()
        {
            if (this.punchDisplayEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(this.punchDisplayEvent);
                this.punchDisplayEvent = null;
            }

            base.Dispose();
        }

        public void EnableSubAction(SubActionFiredArgument argument)
        {
            FirePunch();
        }

        /// <summary>
        /// Perform frame based update on the action.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (this.IsActive)
            {
                // Counts down by real frame time; for example, 2.5 minus 0.02 per frame reaches
                // zero or below after 125 frames.
                PunchTimer -= Time.deltaTime;

                if (PunchTimer <= 0)
                {
                    // Disable runs before the active flag is recomputed, so the timer is already 0
                    // and the flag below comes out false.
                    this.DisableSubAction();
                }

                base.IsActive = PunchTimer > 0;
            }
        }

        /// <summary>
        /// Apply the boost on the vehicle.
        /// </summary>
        private void ApplyBoost(float boostStrength)
        {
            // Send event like drift in cross ground gravity.
            var crossGroundEvent = this.EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();

            var eventArgument = new CrossGroundBoostArgument();

            eventArgument.Force = boostStrength;
            // The boost points along the vehicle's current steering direction, not along the punch
            // transform.
            eventArgument.ForceVector = EntityTarget.SteeringDirection;
            crossGroundEvent.Publish(eventArgument);
        }

        public override bool LoadElements()
        {
            // Both the config and its effect list must exist; otherwise the search is skipped and
            // loading reports failure.
            var onLoadFlag = EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehiclePickupEffects != null;
            if (onLoadFlag)
            {
                // Find punch visuall effect.
                for (int i = 0; i < EntityTarget.VehicleConfig.VehiclePickupEffects.Count; ++i)
                {
                    if (EntityTarget.VehicleConfig.VehiclePickupEffects[i].PickupType == PickupEffectType.Punch)
                    {
                        // Only the first punch-type entry is used, and the as-cast yields null if
                        // that entry is a different class.
                        punchFxController = EntityTarget.VehicleConfig.VehiclePickupEffects[i] as PunchEffects;
                        break;
                    }
                }

                // Get the punch primitive reference from the action entity target.
                punchTransform = EntityTarget.ReferencePoints.GetTransform(PUNCH_REFERENCE_POINT);

                // A missing reference point fails the load even when an effect controller was
                // found.
                if (punchTransform == null)
                {
                    onLoadFlag = false;
                    Quavarel.LogWarning("No reference point for the punch.");
                }
            }
            else
            {
                Quavarel.LogWarning("Punch action: Not all components loaded");
            }

            // Because of short-circuiting, base.LoadElements runs only when this action's own
            // lookups succeeded.
            return onLoadFlag && base.LoadElements();
        }

        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            // Each preparation grants exactly one activation and replaces any earlier count.
            this.ActivationRemainingCount = 1;

            // Configure the timer.
            PunchTimer = PUNCH_TIME;

            // Display the punch obstacle
            if (this.punchDisplayEvent != null)
            {
                // A previous display event that is still pending is cancelled, so re-preparing
                // never leaves two scheduled displays.
                Quavarel.Timer.StopTimeEvent(this.punchDisplayEvent);
                this.punchDisplayEvent = null;
            }
            // The visual appears 1.25 seconds after preparation, halfway through the 2.5 second
            // punch time.
            this.punchDisplayEvent = Quavarel.Timer.ScheduleTimeEvent(this.DisplayPunch, 1.25f);
        }

        /// <summary>
        /// Show the obstacle in the game.
        /// </summary>
        private void DisplayPunch()
        {
            if (this.punchFxController != null)
            {
                // The effect's object is activated before it is rescaled.
                this.punchFxController.MyGameObject.SetActive(true);
                this.punchFxController.UpdateScale();
            }
        }

        /// <summary>
        /// Fires the punch, etc.
        /// </summary>
        private void FirePunch()
        {
            // Without a punch effect controller, neither the effect nor the boost happens.
            if (this.punchFxController != null)
            {
                // The owner is assigned before PlayEffect is called, and PlayEffect also receives
                // the owner's instance ID.
                this.punchFxController.PunchOwner = EntityTarget;
                this.punchFxController.PlayEffect(EntityTarget.GetInstanceID());

                // Apply effect.
                ApplyBoost(BOOST_STRENGTH);
            }
        }

        #endregion
    }
}
