/*
 * Copies the vehicle's state into the animated entity's Animator parameters every frame.
 * LoadElements turns the parameter names into hashes and subscribes to the countdown and restart
 * events. ExecuteFrameUpdate then pushes speed, angles, grounding, falling, racing, lane change
 * and hit values while VehicleActionObject is set and not disposed. raceStartCount counts
 * countdown events since the last restart. The idle value cycles from 1 to 4 through a static
 * cache that all instances share.
 */
using UnityEngine;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.ActionProcessing;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    public class UpdateVehicleVariablesAction : EntityActionFrameTimeAction<IAnimationEntity>
    {
        #region Fields

        /// <summary>
        /// Bounds of the idle value that ResetStartCount cycles through.
        /// </summary>
        private const float MaxAnimationValue = 4f;
        private const float MinAnimationValue = 1f;

		/// <summary>
		/// Static, so every instance advances the same value. Two instances that each handle one
		/// restart move it forward twice.
		/// </summary>
		private static float idleAnimationValueCache = MinAnimationValue;

        private int currentSpeedHash;
        private int angleGroundHash;
        private int angleVehicleHash;
        private int currentLateralSpeedHash;
        private int distanceToGroundHash;
        private int backWheelGroundedHash;
        private int frontWheelGroundedHash;
        private int bothWheelsGroundedHash;
        private int isFallingHash;
        private int isFallingHardHash;
        private int isAcceleratingHash;
        private int isRacingHash;
        private int raceStartCountHash;
        private int idleValueHash;
        private int laneChangeHash;
        private int isSuccesHitHash;
        private int batHitHash;

        /// <summary>
        /// Taken from EntityTarget.AnimationController on first access and cleared on Dispose.
        /// </summary>
        private Animator entityAnimator;
        /// <summary>
        /// Stays 0 until the first RaceRestartEvent, so the IdleValue parameter is 0 before any
        /// restart.
        /// </summary>
        private float idleValueCharacter;
        /// <summary>
        /// Speed from the previous frame, used only to decide the IsAccelerating flag.
        /// </summary>
        private float lastRecordedSpeed;
        private int raceStartCount;
        #endregion

        #region Constructors

        public UpdateVehicleVariablesAction() : base()
        {
        }

        #endregion

        #region Properties

        public Animator EntityAnimator
        {
            get
            {
                if (entityAnimator == null)
                {
                    entityAnimator = EntityTarget.AnimationController;
                }

                return entityAnimator;
            }
        }

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Vehicle whose state is read. It is assigned from outside, and LoadElements reports
        /// failure while it is null.
        /// </summary>
        public IVehicleActionObject VehicleActionObject { get; set; }
        #endregion

        #region Public Methods

        /*Any action that implements IDisposable should clean up
         * managed resources here. Destructors should also be in place
         * to clean up unmanaged resources.
         */
        public override void Dispose()
        {
            if (!this.Disposed)
            {
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetStartCount);
                Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(IncreaseStartCount);
                entityAnimator = null;
            }
            base.Dispose();
        }

        public override void ExecuteFrameUpdate()
        {
            if (VehicleActionObject != null && !VehicleActionObject.IsDisposed)
            {
                // Speed that has not dropped since the previous frame counts as accelerating, so a
                // constant speed sets the flag. On the first frame the speed is compared against
                // 0.
                bool isAccelerating = lastRecordedSpeed <= VehicleActionObject.CurrentSpeed;
                lastRecordedSpeed = VehicleActionObject.CurrentSpeed;
                EntityAnimator.SetFloat(currentSpeedHash, VehicleActionObject.CurrentSpeed);
                EntityAnimator.SetFloat(angleGroundHash, VehicleActionObject.AngleGround);
                EntityAnimator.SetFloat(angleVehicleHash, VehicleActionObject.AngleVehicle);
                EntityAnimator.SetFloat(distanceToGroundHash, VehicleActionObject.DistanceToGround);
                EntityAnimator.SetBool(backWheelGroundedHash, VehicleActionObject.BackWheelGrounded);
                EntityAnimator.SetBool(frontWheelGroundedHash, VehicleActionObject.FrontWheelGrounded);
                EntityAnimator.SetBool(bothWheelsGroundedHash, VehicleActionObject.BothWheelsGrounded);
                EntityAnimator.SetBool(isFallingHash, VehicleActionObject.IsFalling);
                EntityAnimator.SetBool(isFallingHardHash, VehicleActionObject.IsFallingHard);
                EntityAnimator.SetBool(isAcceleratingHash, isAccelerating);
                EntityAnimator.SetBool(isRacingHash, VehicleActionObject.IsRacing);
                EntityAnimator.SetInteger(raceStartCountHash, raceStartCount);
                EntityAnimator.SetFloat(idleValueHash, idleValueCharacter);
                EntityAnimator.SetInteger(laneChangeHash, VehicleActionObject.LaneChangeDirection); 
                EntityAnimator.SetBool(isSuccesHitHash, VehicleActionObject.IsHitSucces);

                // One-shot flag: the BatHit state is played directly and the flag is cleared, so
                // each hit plays the state once.
                if (VehicleActionObject.IsBatHit) {                    
                    EntityAnimator.Play("BatHit");
                    VehicleActionObject.IsBatHit = false;
                }
            }
        }

        public override bool LoadElements()
        {
            // The hashes below are computed and the events subscribed whatever this result is.
            bool canLoadElements = base.LoadElements() && VehicleActionObject != null;
            if (!canLoadElements)
            {
                Quavarel.LogWarning("VehicleActionObject is null");
            }

            // Each string must match an Animator parameter name exactly, or the matching Set call
            // has no parameter to write.
            currentSpeedHash = Animator.StringToHash("CurrentSpeed");
            angleGroundHash = Animator.StringToHash("AngleGround");
            angleVehicleHash = Animator.StringToHash("AngleVehicle");
            currentLateralSpeedHash = Animator.StringToHash("CurrentLateralSpeed");
            distanceToGroundHash = Animator.StringToHash("DistanceToGround");
            backWheelGroundedHash = Animator.StringToHash("BackWheelGrounded");
            frontWheelGroundedHash = Animator.StringToHash("FrontWheelGrounded");
            bothWheelsGroundedHash = Animator.StringToHash("BothWheelsGrounded");
            isFallingHash = Animator.StringToHash("IsFalling");
            isFallingHardHash = Animator.StringToHash("IsFallingHard");
            isAcceleratingHash = Animator.StringToHash("IsAccelerating");
            isRacingHash = Animator.StringToHash("IsRacing");
            raceStartCountHash = Animator.StringToHash("RaceStartCount");
            idleValueHash = Animator.StringToHash("IdleValue");
            laneChangeHash = Animator.StringToHash("ChangeLaneDirection");
            isSuccesHitHash = Animator.StringToHash("IsHitSucces");
            batHitHash = Animator.StringToHash("BatHit");

            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetStartCount);
            Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(IncreaseStartCount);
            return canLoadElements && base.LoadElements();
        }


        private void IncreaseStartCount()
        {
            raceStartCount++;
        }

        /// <summary>
        /// Besides clearing the countdown count, each restart advances the shared idle value. For
        /// example, 2 becomes 3, and 4 becomes 5, which exceeds MaxAnimationValue and wraps to 1,
        /// giving the sequence 2, 3, 4, 1, 2.
        /// </summary>
        private void ResetStartCount()
        {
            raceStartCount = 0;

            idleAnimationValueCache = idleAnimationValueCache + 1;
            if (idleAnimationValueCache > MaxAnimationValue)
            {
                idleAnimationValueCache = MinAnimationValue;
            }

            idleValueCharacter = idleAnimationValueCache;
        }
        #endregion
    }
}
