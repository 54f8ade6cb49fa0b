/*
 * Works out each frame of a race whether the vehicle is grounded, how far it is above the ground,
 * its pitch and whether it is falling, and stores these on the entity for other actions.
 * FlipAction uses them: it reads the grounded flags, DistanceToGround, GroundDetected and
 * GroundHitInfo. From the same data it drives landing effects, camera shake, accessory effects,
 * jump effects and the jumped and landed events. Within ExecuteFrameUpdate the order matters:
 * colliders first, then grounded flags, then distance, then effects that read both. Crash,
 * race-finish and restart events turn the updates off or reset the flags.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core.Interfaces;
using System;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class GroundDetectorAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntityFixedTimeAction
    {
        #region constants

        
        public const float DISTANCE_TO_FALL_HARD = 8f;

        public const float DISTANCE_TO_FALL_SOFT = 0;

        public const float DISTANCE_TO_FALL = 2f;

        public const float DISTANCE_TO_FALL_AID = 3;
        

        public const float PUSH_FORCE_SOFT = 6000;
        public const float PUSH_FORCE_HARD = 6000;

        public const string FRONT_WHEEL_REFERENCE_POINT = "FrontWheelPosition";
        public const string BACK_WHEEL_REFERENCE_POINT = "BackWheelPosition";
        public const string CHARACTER_POSITION = "CharacterPosition";

        #endregion


        private RaycastHit groundRaycastHit;

        /// <summary>
        /// Only layers 8 and 15 count as ground for the downward raycast.
        /// </summary>
        private LayerMask layerCollider = (1 << 8) | (1 << 15);

        private readonly Vector3 groundRaycastDirection = Vector3.down;

        private WheelCollider frontWheelCollider;
        private WheelCollider backWheelCollider;

        private Transform frontWheelTransform;
        private Transform backWheelTransform;

        private Transform frontWheelMeshTransform;
        private Transform characterPositionTransform;
        private Transform backWheelMeshTransform;

        /// <summary>
        /// Set on touchdown and cleared at takeoff by UpdateLandingAid, so VehicleLandedEvent is
        /// published once per return to the ground.
        /// </summary>
        private bool vehicleLanded = false;

        private float vehicleSpeedCache;

        /// <summary>
        /// One shared instance, reused for every shake. Magnitude and time are set again before
        /// each publish, and VehicleId is set in LoadElements.
        /// </summary>
        private QuaraVio.NitroChimpWTCore.Events.GameCameraShakeArguments gameCameraShakeArguments = new QuaraVio.NitroChimpWTCore.Events.GameCameraShakeArguments()
        {
            EffectTime = 0.2f
        };

        private GameCameraShakeEvent cameraShakeEvent;

        private VehicleLandedEvent vehicleLandedEvent;
        #region Properties

        public override bool IsDisposable { get { return true; } }

        /// <summary>
        /// Set while falling and used up on the next touchdown, where it picks the soft or hard
        /// effects.
        /// </summary>
        public bool TriggerLandingEffect { get; set; }
        public bool TriggerHardLandingEffect { get; set; }
        public bool IsVehicleDestroyed { get; set; }
        /// <summary>
        /// Set once per jump when the vehicle falls more than DISTANCE_TO_FALL_AID above the
        /// ground; cleared when a wheel touches down.
        /// </summary>
        public bool TriggerLandingAid { get; set; }
        #endregion

        #region private properties

        protected WheelCollider FrontWheelCollider
        {
            get
            {
                return frontWheelCollider;
            }
        }

        protected WheelCollider BackWheelCollider
        {
            get
            {
                return backWheelCollider;
            }
        }

        protected Transform FrontWheelTransform
        {
            get
            {
                return frontWheelTransform;
            }
        }

        protected Transform BackWheelTransform
        {
            get
            {
                return backWheelTransform;
            }
        }

        protected Transform FrontWheelMeshTransform
        {
            get
            {
                return frontWheelMeshTransform;
            }
        }

        protected Transform BackWheelMeshTransform
        {
            get
            {
                return backWheelMeshTransform;
            }
        }

        protected LayerMask LayerCollider
        {
            get
            {
                return layerCollider;
            }
        }

        public RaycastHit GroundRaycastHit
        {
            get
            {
                return groundRaycastHit;
            }
        }

        protected bool VehicleDestroyed
        {
            get;
            set;
        }
        #endregion
        #region QuaraVio.ActionProcessing.EntityActionFrameTimeAction<IVehicleActionObject> overrides

        public override void Dispose()
        {
            // The Disposed check stops the unsubscribes from running a second time if Dispose is
            // called again.
            if (!Disposed)
            {
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);

                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(EndRace);

                frontWheelCollider = null;
                frontWheelTransform = null;
                frontWheelMeshTransform = null;
                backWheelCollider = null;
                backWheelTransform = null;
                frontWheelMeshTransform = null;
                characterPositionTransform = null;
                gameCameraShakeArguments = null;

            }
            base.Dispose();
        }

        public override bool LoadElements()
        {
            bool returnValue = false;

            // Only the first back wheel and the first front wheel are used for grounding.
            if (EntityTarget.VehicleConfig.BackWheels.Length > 0)
            {
                backWheelCollider = EntityTarget.VehicleConfig.BackWheels[0];
                backWheelTransform = backWheelCollider.GetComponent<Transform>();
            }

            if (EntityTarget.VehicleConfig.FrontWheels.Length > 0)
            {
                frontWheelCollider = EntityTarget.VehicleConfig.FrontWheels[0];
                frontWheelTransform = frontWheelCollider.GetComponent<Transform>();
            }

            // Loading succeeds only if both colliders exist. Otherwise the warning below is logged
            // and the race subscriptions are skipped.
            returnValue = backWheelCollider != null && frontWheelCollider != null;

            if (returnValue)
            {
                // The colliders stay disabled until ExecuteFrameUpdate enables them on the first
                // racing frame.
                frontWheelCollider.enabled = false;//colider inicialmente desligado
                backWheelCollider.enabled = false;
                
                // Zero spring and damper, so the wheel colliders give no suspension bounce.
                JointSpring billPowerBounces = default(JointSpring);
                billPowerBounces.spring = 0;
                billPowerBounces.damper = 0;

                frontWheelCollider.suspensionSpring = billPowerBounces;
                backWheelCollider.suspensionSpring = billPowerBounces;

                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(EndRace);
            }
            else
            {
                Quavarel.LogWarning("No wheel colliders found.");
            }

            frontWheelMeshTransform = EntityTarget.ReferencePoints.GetTransform(FRONT_WHEEL_REFERENCE_POINT);
            backWheelMeshTransform = EntityTarget.ReferencePoints.GetTransform(BACK_WHEEL_REFERENCE_POINT);
            characterPositionTransform = EntityTarget.ReferencePoints.GetTransform(CHARACTER_POSITION);

            if (frontWheelMeshTransform == null)
            {
                Quavarel.LogWarning("Front wheel transform missing.");
            }

            if (backWheelMeshTransform == null)
            {
                Quavarel.LogWarning("Back wheel transform missing.");
            }

            if (characterPositionTransform == null)
            {
                Quavarel.LogWarning("Character transform missing.");
            }
            else
            {
                // Crash and restore handlers are subscribed only when the character reference
                // point exists.
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);
            }

            // Tags every shake published from this action with the vehicle's instance id.
            gameCameraShakeArguments.VehicleId = EntityTarget.GetInstanceID();
            cameraShakeEvent = Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>();

            vehicleLandedEvent = EntityCache.ActionObjectEventAggregator.GetEvent<VehicleLandedEvent>();

            return returnValue && base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            // All updates run only while racing. The wheel colliders must have been loaded,
            // because they are used without null checks.
            if (EntityTarget.IsRacing)
            {
                // Passing true enables each collider on the first racing frame. After that the
                // states match and the call does nothing.
                UpdateWheelCollider(FrontWheelCollider, true);
                UpdateWheelCollider(BackWheelCollider, true);

                UpdateGroundVariables();

                // While the vehicle is crashed, the pending effects are dropped and the distance
                // and effects are left alone until RestoreVehicle clears the flag.
                if (IsVehicleDestroyed)
                {
                    TriggerLandingEffect = false;
                    TriggerHardLandingEffect = false;
                    TriggerLandingAid = false;
                }
                else
                {
                    UpdateDistanceToGroundAngles();

                    if (EntityTarget.IsRacing)
                    {
                        if (EntityTarget.DriverCharacter.IsVisible)
                        {
                            UpdateLandingEffects();
                        }

                        UpdateLandingAid();
                    }
                }
            }
        }

        public void ExecuteFixedTimeUpdate()
        {
        }
        #endregion

        #region private methods
        protected void UpdateWheelCollider(WheelCollider wheelCollider, bool wheelGrounded)
        {
            // Writes enabled only when the state differs, so an unchanged collider is not toggled.
            if (wheelGrounded != wheelCollider.enabled)
            {
                wheelCollider.enabled = wheelGrounded;
            }
        }

        private void RaceFinished(RaceFinishedEventArguments args)
        {
            // Ignores the arguments; finishing a race resets the same state as a restart.
            EndRace();
        }

        private void EndRace()
        {
            TriggerLandingEffect = false;
            TriggerHardLandingEffect = false;
            TriggerLandingAid = false;
            IsVehicleDestroyed = false;

            // Stops any jump effect still playing from a jump that was in progress.
            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleJumpEffects.Count; i++)
            {
                EntityTarget.VehicleConfig.VehicleJumpEffects[i].StopEffect();
            }
        }

        private void UpdateGroundVariables()
        {
            // These flags come straight from WheelCollider.isGrounded. Every later step in the
            // frame reads them.
            EntityTarget.BackWheelGrounded = backWheelCollider.isGrounded;

            EntityTarget.FrontWheelGrounded = frontWheelCollider.isGrounded;
        }

        private void UpdateDistanceToGroundAngles()
        {
            Vector3 forwardDirection = EntityTarget.MyTransform.forward;

            Vector3 clampedForward = forwardDirection;
            clampedForward.y = 0;

            // Pitch is the angle between forward and its horizontal projection, in the range 0 to
            // 90. A nose 30 degrees up or down gives 30.
            EntityTarget.AngleVehicle = Vector3.Angle(clampedForward, forwardDirection);

            if (!EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded)
            {
                Vector3 vehicleMyPosition = EntityTarget.MyTransform.position;

                // Casts straight down from the vehicle's origin with no length limit, on the two
                // ground layers only.
                EntityTarget.GroundDetected = Physics.Raycast(vehicleMyPosition, groundRaycastDirection, out groundRaycastHit, Mathf.Infinity, layerCollider);

                if (EntityTarget.GroundDetected)
                {
                    // When nothing is hit, DistanceToGround and GroundHitInfo keep their values
                    // from the last hit.
                    EntityTarget.DistanceToGround = groundRaycastHit.distance;
                    EntityTarget.GroundHitInfo = groundRaycastHit;

                    // Tilt relative to the surface below: 0 means the vehicle is parallel to it.
                    float groundAngle = Vector3.Angle(EntityTarget.MyTransform.up, groundRaycastHit.normal);
                    EntityTarget.AngleGround = groundAngle;
                }

                if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    EntityTarget.DistanceToGround = 0;
                }

                // Falling means more than 2 units above the last detected ground. A vehicle 1.5
                // units up is airborne but not falling.
                EntityTarget.IsFalling = EntityTarget.DistanceToGround > DISTANCE_TO_FALL;
            }
            else//Vehicle on ground
            {
                // On the ground the stored normal is reset to up and the distance to 0, so later
                // readers see flat ground.
                groundRaycastHit.normal = Vector3.up;
                EntityTarget.GroundHitInfo = groundRaycastHit;
                EntityTarget.DistanceToGround = 0;
                EntityTarget.IsFalling = false;
                EntityTarget.GroundDetected = true;
            }
        }

        private void UpdateLandingEffects()
        {
            // A two-state cycle: while disarmed (else branch) a fall arms the effect; while armed,
            // touchdown plays it or a deep descent upgrades it to hard.
            if (TriggerLandingEffect)
            {
                if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    if (TriggerHardLandingEffect)
                    {
                        // Landing effects play and jump effects stop only for the player's
                        // vehicle.
                        if (EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehicleLandingEffects != null && EntityTarget.IsPlayer)
                        {
                            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleLandingEffects.Count; i++)
                            {
                                EntityTarget.VehicleConfig.VehicleLandingEffects[i].PlayHardLanding();
                            }

                            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleJumpEffects.Count; i++)
                            {
                                EntityTarget.VehicleConfig.VehicleJumpEffects[i].StopEffect();
                            }
                        }

                        // The player gets the landing accessory effect, the mid-air effect turned
                        // off and a hard camera shake.
                        if (EntityTarget.IsPlayer)
                        {
                            Quavarel.EventAggregator.GetEvent<ToggleAccessoryEffectEvent>().Publish(new AccessoryEffectArgument()
                            {
                                EffectTrigger = AccessoryEffectTrigger.Landing,
                                Enable = true,
                                CheckAlternateEffect = false
                            });

                            Quavarel.EventAggregator.GetEvent<ToggleAccessoryEffectEvent>().Publish(new AccessoryEffectArgument()
                            {
                                EffectTrigger = AccessoryEffectTrigger.MidAir,
                                Enable = false,
                                CheckAlternateEffect = EntityTarget.IsTurboOn
                            });

                            gameCameraShakeArguments.EffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
                            gameCameraShakeArguments.EffectTime = GameCameraShakeEvent.HARD_SHAKE_TIME;

                            if (cameraShakeEvent != null)
                            {
                                cameraShakeEvent.Publish(gameCameraShakeArguments);
                            }
                        }
                    }
                    else
                    {
                        // Soft landing: only the shake and the landing effects are limited to the
                        // player. Jump effects stop, and mid-air is switched off, for any vehicle.
                        if (EntityTarget.IsPlayer)
                        {
                            gameCameraShakeArguments.EffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;
                            gameCameraShakeArguments.EffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;

                            if (cameraShakeEvent != null)
                            {
                                cameraShakeEvent.Publish(gameCameraShakeArguments);
                            }

                        }

                        if (EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehicleLandingEffects != null && EntityTarget.IsPlayer)
                        {
                            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleLandingEffects.Count; i++)
                            {
                                EntityTarget.VehicleConfig.VehicleLandingEffects[i].PlaySoftLanding();
                            }
                        }


                        for (int i = 0; i < EntityTarget.VehicleConfig.VehicleJumpEffects.Count; i++)
                        {
                            EntityTarget.VehicleConfig.VehicleJumpEffects[i].StopEffect();
                        }

                        Quavarel.EventAggregator.GetEvent<ToggleAccessoryEffectEvent>().Publish(new AccessoryEffectArgument()
                        {
                            EffectTrigger = AccessoryEffectTrigger.MidAir,
                            Enable = false,
                            CheckAlternateEffect = EntityTarget.IsTurboOn
                        });
                    }

                    // Disarms both triggers so the effect plays once per landing, then publishes
                    // the landing event.
                    TriggerLandingEffect = false;
                    TriggerHardLandingEffect = false;
                    EntityTarget.IsFallingHard = false;

                    vehicleLandedEvent.Publish();

                    vehicleLanded = true;
                }
                else
                {
                    // Upgrade to hard: still airborne and falling, not already hard, at least 8
                    // units up and moving down. A fall from 10 units qualifies once it descends; a
                    // hop peaking at 6 stays soft.
                    if (!EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded && EntityTarget.IsFalling && !TriggerHardLandingEffect)
                    {
                        if (EntityTarget.DistanceToGround >= DISTANCE_TO_FALL_HARD)
                        {
                            if (EntityTarget.MyRigidbody.velocity.y < 0)
                            {
                                TriggerHardLandingEffect = true;
                                EntityTarget.IsFallingHard = true;
                            }
                        }
                    }
                }
            }
            else//Ainda nao caiu
            {
                if (!EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded && EntityTarget.IsFalling)
                {
                    // Being IsFalling already means a distance above 2, so this test is met
                    // whenever it is reached and the effect is armed.
                    if (EntityTarget.DistanceToGround >= DISTANCE_TO_FALL_SOFT)
                    {
                        TriggerLandingEffect = true;
                    }
                }
                else if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    // A touchdown with no armed effect, such as a short drop or a landing while
                    // the character is hidden, still publishes the landed event once.
                    if (!vehicleLanded)
                    {
                        vehicleLandedEvent.Publish();
                        vehicleLanded = true;
                    }
                }
            }
        }

        private void UpdateLandingAid()
        {
            if (TriggerLandingAid)
            {
                // Any grounded wheel ends the landing aid, so the next fall can set it again.
                if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    TriggerLandingAid = false;
                }
            }
            else if (!TriggerLandingAid && !EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded && EntityTarget.IsFalling)
            {
                // Above 3 units the drop counts as a jump. One frame then publishes
                // VehicleJumpedEvent, turns on the mid-air accessory effect and plays the jump
                // effects.
                if (EntityTarget.DistanceToGround > DISTANCE_TO_FALL_AID)
                {
                    TriggerLandingAid = true;

                    // Stores the speed at takeoff.
                    vehicleSpeedCache = EntityTarget.CurrentSpeed;

                    EntityCache.ActionObjectEventAggregator.GetEvent<VehicleJumpedEvent>().Publish();

                    Quavarel.EventAggregator.GetEvent<ToggleAccessoryEffectEvent>().Publish(new AccessoryEffectArgument()
                    {
                        EffectTrigger = AccessoryEffectTrigger.MidAir,
                        Enable = true,
                        CheckAlternateEffect = false
                    });

                    // Lets the next touchdown publish VehicleLandedEvent again.
                    vehicleLanded = false;

                    for (int i = 0; i < EntityTarget.VehicleConfig.VehicleJumpEffects.Count; i++)
                    {
                        EntityTarget.VehicleConfig.VehicleJumpEffects[i].PlayEffect();
                    }
                }
            }
        }

        private void DestroyVehicle(CrashDetail crashDetail)
        {
            // Stays set until VehicleRestoreCrashEvent or the end of the race. While it is set,
            // ExecuteFrameUpdate skips the distance and effect updates.
            IsVehicleDestroyed = true;

            TriggerLandingEffect = false;
            TriggerHardLandingEffect = false;

            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleJumpEffects.Count; i++)
            {
                EntityTarget.VehicleConfig.VehicleJumpEffects[i].StopEffect();
            }
        }

        private void RestoreVehicle(bool parameter)
        {
            IsVehicleDestroyed = false;
        }

        #endregion
    }
}
