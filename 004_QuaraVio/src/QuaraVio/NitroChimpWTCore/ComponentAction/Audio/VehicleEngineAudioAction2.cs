using System.Collections.Generic;

using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Audio
{
    /// <summary>
    /// Vehicle engine audio action 2.
    /// </summary>
    public class VehicleEngineAudioAction2 : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        /// <summary>
        /// All engine sounds effects used to pitch, change load, etc.
        /// </summary>
        private List<IVehicleEngineSoundEffect> engineSounds;

        /// <summary>
        /// Default load for engine.
        /// </summary>
        private const float DEFAULT_LOAD = 0.5f;

        /// <summary>
        /// No load for engine, used on descend or collision.
        /// </summary>
        private const float NO_LOAD = 0.0f;

        /// <summary>
        /// Full load on engine for effect.
        /// </summary>
        private const float FULL_LOAD = 1f;

        /// <summary>
        /// Flag set true when vehicle if on mud.
        /// </summary>
        private bool vehicleOnMud;

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleEngineAudioAction2"/> class.
        /// </summary>
        public VehicleEngineAudioAction2()
        {
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Off road action to check if vehicle is on track or not.
        /// </summary>
        public OffroadLanesAction offroadAction { get; set; }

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
        /// Load necessary elements for engine 2 sound.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool LoadElements()
        {
            bool entityLoaded = EntityTarget.VehicleConfig.VehicleEngineSounds != null && EntityTarget.VehicleConfig.VehicleEngineSounds.Count > 0;

            if (entityLoaded)
            {
                this.engineSounds = EntityTarget.VehicleConfig.VehicleEngineSounds;

                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<SwitchSurface>().Subscribe(OnSurfaceChange);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinishedOrReset);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            }
            else
            {
                C2gs.LogWarning("VehicleEngineAudioAction2: Not all components are loaded");
            }

            return entityLoaded && base.LoadElements();
        }

        /// <summary>
        /// Dispose action.
        /// </summary>
        public override void Dispose()
        {
            if (!this.Disposed)
            {
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<SwitchSurface>().Unsubscribe(this.OnSurfaceChange);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.OnRaceFinishedOrReset);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.OnRaceRestart);
                this.engineSounds = null;
            }
            
            base.Dispose();
        }

        /// <summary>
        /// Update the rpm, load and volume on every frame.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            for (int i = 0; i < this.engineSounds.Count; i++)
            {
                this.engineSounds[i].SetEngineAudioRPM(this.EntityTarget.CurrentRPM);

                // No load takes priority over everything, so an airborne back wheel or a steep
                // descent wins even on mud or off track.
                if (EntityTarget.BackWheelGrounded == false || this.VehicleIsDescendingSlope())
                {
                    this.engineSounds[i].SetEngineAudioLoad(NO_LOAD);
                }
                else if (this.VehicleIsClimbingSlope() || this.vehicleOnMud || this.VehicleIsOffroad())
                {
                    this.engineSounds[i].SetEngineAudioLoad(FULL_LOAD);
                }
                else
                {
                    this.engineSounds[i].SetEngineAudioLoad(DEFAULT_LOAD);
                }
            }
        }

        /// <summary>
        /// Check if vehicle is offroad and return true in that case.
        /// </summary>
        /// <returns>If the vehicle is offroad.</returns>
        private bool VehicleIsOffroad()
        {
            // With no offroad action assigned, the vehicle always counts as on track.
            return offroadAction != null && !offroadAction.InsideTrack;
        }

        /// <summary>
        /// Check if vehicle is climbing a ramp by checking pitch of vehicle.
        /// </summary>
        /// <returns>If the vehicle is climbing a ramp.</returns>
        private bool VehicleIsClimbingSlope()
        {
            // Climbing needs AngleGround strictly above 45, so exactly 45 still gets the default
            // load.
            return this.EntityTarget.AngleGround > 45f;
        }

        /// <summary>
        /// Check if vehicle is descending a slope or falling speeding down. This is used to remove load from engine. 
        /// </summary>
        /// <returns>If the vehicle is looking downward.</returns>
        private bool VehicleIsDescendingSlope()
        {
            return this.EntityTarget.AngleGround < -45f;
        }

        /// <summary>
        /// Event get triggered by switching surface and sets FLAG true or false. 
        /// </summary>
        /// <param name="argument">Surface event arguments.</param>
        private void OnSurfaceChange(SwitchSurfaceArguments argument)
        {
            // Leaving any surface or entering a non-mud surface clears the flag, so only entering
            // mud sets it.
            this.vehicleOnMud = argument.Surface == SurfaceType.Mud && !argument.IsOnExit;
        }

        /// <summary>
        /// Reset when race finished or is reset.
        /// </summary>
        /// <param name="args">Race finished or reset on same branch.</param>
        private void OnRaceFinishedOrReset(RaceFinishedEventArguments args)
        {
            // Finish and restart share one reset, so no stale mud flag carries into the next race.
            OnRaceRestart();
        }

        /// <summary>
        /// Reset variables when race finishes or restart.
        /// </summary>
        private void OnRaceRestart()
        {
            this.vehicleOnMud = false;
        }
    }
    #endregion
}
