using QuaraVio.ActionProcessing;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    /// <summary>
    /// Enables the shield effect causing other vehicle collisions to not have effect on the vehicle.
    /// </summary>
    public class ShieldAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        #region Constants

        /// <summary>
        /// A full shield lasts 10 seconds unless an effect stops emitting or a hamster ball hit
        /// shortens it.
        /// </summary>
        private const float SHIELD_TIME = 10f;
                
        #endregion

        #region Constructors

        public ShieldAction()
        {
            IsActive = false;
        }

        #endregion

        #region Properties

        private float shieldTimer = 0f;
        /// <summary>
        /// Gets the shield time based on elapsed time.
        /// </summary>
        public float ShieldTimer
        {
            get
            {
                return shieldTimer;
            }
            set
            {
                shieldTimer = value;
            }
        }

        /// <summary>
        /// The shield pickup activation count.
        /// </summary>
        public int ActivationRemainingCount { get; set; }

        #endregion

        #region Fields

        private List<IVehiclePickupEffect> pickupEffects;

        #endregion

        #region Methods

        /// <summary>
        /// Performs cleanup of the object.
        /// </summary>
        public override void Dispose()
        {
            if (EntityTarget != null)
            {
                // The registration made in LoadElements is cleared so the vehicle stops referring
                // to a disposed shield.
                EntityTarget.ShieldComponent = null;
            }

            base.Dispose();
        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        public override bool LoadElements()
        {
            // Keep reference to the shield action on the entity target.
            if (EntityTarget != null)
            {
                // The vehicle keeps this action as its ShieldComponent, which lets other code
                // reach HitHamsterBall.
                EntityTarget.ShieldComponent = this;
            }

            // Find the pickup effects
            var onLoadFlag = EntityTarget.VehicleConfig != null
                        && EntityTarget.VehicleConfig.VehiclePickupEffects != null;

            if (onLoadFlag)
            {
                pickupEffects = new List<IVehiclePickupEffect>();
                IVehiclePickupEffect pickupEffect = null;
                for (int i = 0; i < EntityTarget.VehicleConfig.VehiclePickupEffects.Count; ++i)
                {
                    pickupEffect = EntityTarget.VehicleConfig.VehiclePickupEffects[i];

                    if (pickupEffect.PickupType == PickupEffectType.Shield)
                    {
                        pickupEffects.Add(pickupEffect);
                    }
                }

                // Disable effects.
                ActivateEffects(false);
            }
            else
            {
                Quavarel.LogWarning("No pickup effects configured.");
            }

            return onLoadFlag && base.LoadElements();
        }

        /// <summary>
        /// Enable the shield behaviour.
        /// </summary>
        public void EnableSubAction(SubActionFiredArgument argument)
        {
            // Each enable uses up one prepared activation, and PrepareSubAction adds one back.
            this.ActivationRemainingCount--;

            this.ShieldTimer = SHIELD_TIME;

            EntityTarget.IsShielded = true;
        }

        /// <summary>
        /// Disable the sub action behaviour.
        /// </summary>
        public void DisableSubAction(bool clearRemainingCount)
        {
            if (clearRemainingCount)
            {
                this.ActivationRemainingCount = 0;
            }

            EntityTarget.IsShielded = false;
            this.ShieldTimer = 0;
            this.IsActive = false;

            // Turn off effects.
            ActivateEffects(false);
        }

        public void DisableSubAction()
        {
            // This overload keeps the remaining count, so timing out does not discard stacked
            // shields.
            this.DisableSubAction(false);
        }

        /// <summary>
        /// Start or stop the sub action effects.
        /// </summary>
        public void ActivateEffects(bool isActiveEffect)
        {
            if (pickupEffects != null)
            {
                for (int i = 0; i < pickupEffects.Count; ++i)
                {
                    if (isActiveEffect)
                    {
                        // Turn on the effect.
                        pickupEffects[i].PlayEffect(EntityTarget);
                    }
                    else
                    {
                        // Turn off the effect.
                        if (EntityTarget.IsRacing)
                        {
                            pickupEffects[i].StopEffect(true);
                        }
                        else
                        {
                            pickupEffects[i].StopEffect(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes the action logic.
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            // Start the shield particle effect.
            this.ActivateEffects(true);
        }

        /// <summary>
        /// Perform frame based update on the action.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (this.IsActive)
            {
                this.ShieldTimer -= Time.deltaTime;

                if (ShieldTimer <= 0)
                {
                    // Disabling sets the timer to 0, so the IsActive line below also turns false.
                    this.DisableSubAction();
                }

                base.IsActive = ShieldTimer > 0;

                // Stop the effect if any pickup effect is done.
                if (pickupEffects != null && pickupEffects.Count > 0)
                {
                    for (int i = 0; i < pickupEffects.Count; ++i)
                    {
                        // If any shield effect has stopped emitting, the timer is zeroed and the
                        // next frame disables the shield.
                        if (!pickupEffects[i].Emiting)
                        {
                            ShieldTimer = 0;
                            break;
                        }
                    }
                }
            }
        }

        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            // A negative count from enables without matching prepares is clamped to 0 before
            // adding. For example, -2 becomes 1.
            if (this.ActivationRemainingCount < 0)
            {
                this.ActivationRemainingCount = 0;
            }

            this.ActivationRemainingCount++;
        }

        /// <summary>
        /// Notify that the action should be disabled after 2 seconds, because of hit on the hamster ball.
        /// </summary>
        public void HitHamsterBall()
        {
            // This only acts while the shield runs. It sets the timer to 2, which also lengthens a
            // shield that has less than 2 seconds left.
            if (this.ShieldTimer > 0)
            {
                this.ShieldTimer = 2;
            }
        }

        #endregion
    }
}
