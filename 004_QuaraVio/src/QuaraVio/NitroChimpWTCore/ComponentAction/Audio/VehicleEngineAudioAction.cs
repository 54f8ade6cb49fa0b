namespace QuaraVio.NitroChimpWTCore.ComponentAction.Audio
{
    using System.Collections.Generic;

    using QuaraVio.ActionProcessing;
    using QuaraVio.Core;
    using QuaraVio.NitroChimpWTCore.Controllers;
    using QuaraVio.NitroChimpWTCore.Enums;
    using QuaraVio.NitroChimpWTCore.Events;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;

    using UnityEngine;

    using Time = UnityEngine.Time;

    /// <summary>
    /// The vehicle engine audio action.
    /// </summary>
    public class VehicleEngineAudioAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        #region Private Fields

        /// <summary>
        /// The engine pitch.
        /// </summary>
        private float enginePitch;

        /// <summary>
        /// The <see cref="List{VehicleSoundController}"/>.
        /// </summary>
        private List<VehicleSoundController> motoSounds;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleEngineAudioAction"/> class.
        /// </summary>
        public VehicleEngineAudioAction()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether is disposable.
        /// </summary>
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The load elements.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool LoadElements()
        {
            // Both a null list and an empty list count as not loaded, so the action never
            // subscribes to events and never keeps a sound list it would later loop over.
            bool entityLoaded = EntityTarget.VehicleConfig.VehicleSounds != null && EntityTarget.VehicleConfig.VehicleSounds.Count > 0;

            if (entityLoaded)
            {
                this.motoSounds = EntityTarget.VehicleConfig.VehicleSounds;

                // Resetting before subscribing means the first frame starts from pitch 1 with
                // every sound unmuted and no clip left playing.
                this.ResetSounds();

                C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.OnRaceRestart);
                EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.OnRaceFinish);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleJumpedEvent>().Subscribe(this.StopEngineSound);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleLandedEvent>().Subscribe(this.UnmuteEngineSound);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(this.OnVehicleCrash);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.OnVehicleRestore);
            }
            else
            {
                C2gs.Log("VehicleEngineAudioAction: Not all components are loaded");
            }

            // The base load runs only when the sound list is present, because && short-circuits,
            // so an entity without sounds never reaches base.LoadElements.
            return entityLoaded && base.LoadElements();
        }

        /// <summary>
        /// Dispose action.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing is skipped once disposed, so a second Dispose call does not touch the
            // aggregators or the cleared list.
            if (!this.Disposed)
            {
                C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.OnRaceRestart);
                EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.OnRaceFinish);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleJumpedEvent>().Unsubscribe(this.StopEngineSound);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleLandedEvent>().Unsubscribe(this.UnmuteEngineSound);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(this.OnVehicleCrash);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.OnVehicleRestore);

                this.motoSounds = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Update the frame pitch.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (this.EntityTarget.IsRacing)
            {
                // Pitch runs from 1 at rest to 3 at MaxSpeed, for example CurrentSpeed 30 and
                // MaxSpeed 60 give 1 + 0.5 * 2 = 2. A MaxSpeed of zero gives a non-finite pitch.
                this.enginePitch = 1 + (this.EntityTarget.CurrentSpeed / this.EntityTarget.MaxSpeed * 2);
            }
            else
            {
                // When not racing, pitch falls by 0.4 per second and is clamped at 1, so dropping
                // from 3 to the floor takes 5 seconds.
                this.enginePitch -= Time.deltaTime * 0.4f;
                if (this.enginePitch < 1)
                {
                    this.enginePitch = 1;
                }
            }

            // Pitch and play run every frame in both branches, so the move clip keeps sounding
            // while the pitch winds down after the race.
            this.SetAccelerationPitch(this.enginePitch);
            this.PlayMovementSound();
        }
        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// On race restart for who is subscribed to this event.
        /// </summary>
        private void OnRaceRestart()
        {
            this.ResetSounds();
        }

        /// <summary>
        /// Event handler when the race finishes. Stop the engine sound.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void OnRaceFinish(RaceFinishedEventArguments args)
        {
            // Only a vehicle still racing is muted on finish, which leaves an already stopped
            // vehicle alone.
            if (this.EntityTarget.IsRacing)
            {
                this.StopEngineSound();
            }
        }

        /// <summary>
        /// On vehicle crash stop all the vehicle sounds.
        /// </summary>
        /// <param name="crashDetail">Crashed detail.</param>
        private void OnVehicleCrash(CrashDetail crashDetail)
        {
            this.StopEngineSound();
        }

        /// <summary>
        /// On vehicle restored from crash reset the initial state where the player cartrigde is on.
        /// </summary>
        /// <param name="isInvincible">If is invincible.</param>
        private void OnVehicleRestore(bool isInvincible)
        {
            this.ResetSounds();
        }

        /// <summary>
        /// Restore all the sound pitch and states.
        /// </summary>
        private void ResetSounds()
        {
            for (int i = 0; i < this.motoSounds.Count; i++)
            {
                // Unmuting first clears any master mute left from an earlier race before the clips
                // are stopped.
                this.motoSounds[i].VehicleAudioManager.MasterMuteSFX(false);
                this.motoSounds[i].VehicleAudioManager.StopAllClips();
            }

            this.enginePitch = 1;
            this.SetAccelerationPitch(this.enginePitch);
        }

        /// <summary>
        /// Play movement sound.
        /// </summary>
        private void PlayMovementSound()
        {
            for (int i = 0; i < this.motoSounds.Count; i++)
            {
                if (this.motoSounds[i].SoundType == VehicleSoundType.VehicleAcceleration)
                {
                    // This is called every frame, so Play is expected not to restart a clip that
                    // is already playing.
                    this.motoSounds[i].VehicleAudioManager.Play((int)VehicleSounds.VehicleMove);
                }
            }
        }

        /// <summary>
        /// Stop the engine sound when jumping for example.
        /// </summary>
        private void StopEngineSound()
        {
            for (int i = 0; i < this.motoSounds.Count; i++)
            {
                // Every sound except the crash type is muted, so a crash sound can still play
                // while the engine is silent.
                if (this.motoSounds[i].SoundType != VehicleSoundType.VehicleCrash)
                {
                    this.motoSounds[i].VehicleAudioManager.SetMute((int)VehicleSounds.VehicleMove, true);
                }
            }
        }

        /// <summary>
        /// Unmute engine sound after jumping or falling to restore it's original state. 
        /// </summary>
        private void UnmuteEngineSound()
        {
            for (int i = 0; i < this.motoSounds.Count; i++)
            {
                if (this.motoSounds[i].SoundType != VehicleSoundType.VehicleCrash)
                {
                    this.motoSounds[i].VehicleAudioManager.SetMute((int)VehicleSounds.VehicleMove, false);
                }
            }
        }

        /// <summary>
        /// Set the acceleration sound pitch.
        /// </summary>
        /// <param name="newPitch">New pitch set.</param>
        private void SetAccelerationPitch(float newPitch)
        {
            for (int i = 0; i < this.motoSounds.Count; i++)
            {
                if (this.motoSounds[i].SoundType == VehicleSoundType.VehicleAcceleration)
                {
                    this.motoSounds[i].VehicleAudioManager.SetPitch((int)VehicleSounds.VehicleMove, newPitch);
                }
            }
        }

        #endregion Methods
    }
}
