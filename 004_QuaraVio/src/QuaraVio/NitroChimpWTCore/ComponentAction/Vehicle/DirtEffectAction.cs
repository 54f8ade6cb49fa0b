using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    /// <summary>
    /// Dirt effect action.
    /// </summary>
    public class DirtEffectAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        /// <summary>
        /// Effects play only above this speed.
        /// </summary>
        private const float DIRT_SPEED_LIMIT = 10f;

        /// <summary>
        /// At low speed, effects are stopped only once the vehicle is at least this high above the
        /// ground; nearer the ground they are left as they are.
        /// </summary>
        private const float DIRT_MIN_HEIGHT = 5f;

        /// <summary>
        /// AI vehicles farther than this from the player show no effects.
        /// </summary>
        private const float MAX_DISTANCE_TO_PLAYER = 20f;
        
        [SerializeField]
        private SurfaceType surfaceCrashed;

        [SerializeField]
        private bool useWithTurbo;

        [SerializeField]
        private List<List<IVehiclePartAccelerationEffect>> effectsCache;

        /// <summary>
        /// Each slot index is a SurfaceType cast to int. Any surface value of 5 or more would index
        /// past the list and throw.
        /// </summary>
        public DirtEffectAction()
        {
            // Initializing always 5 positions.
            // The value of index is the SurfaceType.
            this.EffectsCache = new List<List<IVehiclePartAccelerationEffect>>();
            this.EffectsCache.Add(null);
            this.EffectsCache.Add(null);
            this.EffectsCache.Add(null);
            this.EffectsCache.Add(null);
            this.EffectsCache.Add(null);
        }

        /// <summary>
        /// Return if the instance should be disposed.
        /// </summary>
        /// <value><c>true</c> if is disposable; otherwise, <c>false</c>.</value>
        public override bool IsDisposable
        {
            get { return true; }
        }

        /// <summary>
        /// Use the dirt effect even when the Turbo is ON.
        /// </summary>
        /// <value><c>true</c> if use with turbo; otherwise, <c>false</c>.</value>
        public bool UseWithTurbo
        {
            get
            {
                return this.useWithTurbo;
            }

            set
            {
                this.useWithTurbo = value;
            }
        }

        /// <summary>
        /// The effects of each surface, the index is always equal to the SurfaceType.
        /// </summary>
        public List<List<IVehiclePartAccelerationEffect>> EffectsCache
        {
            get
            {
                return this.effectsCache;
            }

            set
            {
                this.effectsCache = value;
            }
        }
        
        /// <summary>
        /// The current surface of the vehicle.
        /// </summary>
        /// <value>The current surface.</value>
        public SurfaceType CurrentSurface { get; set; }

        /// <summary>
        /// The previous surface of the vehicle.
        /// </summary>
        /// <value>The previous surface.</value>
        public SurfaceType PreviousSurface { get; set; }

        /// <summary>
        /// The default surface of the vehicle.
        /// </summary>
        /// <value>The default surface.</value>
        public SurfaceType DefaultSurface { get; set; }

        public override bool LoadElements()
        {
            // With no acceleration effects configured, nothing is subscribed and loading reports
            // failure.
            bool hasLoaded = this.EntityTarget.VehicleConfig.VehicleAccelerationEffects != null && this.EntityTarget.VehicleConfig.VehicleAccelerationEffects.Count > 0;
            if (hasLoaded)
            {
                IVehiclePartAccelerationEffect accelerationEffect = null;
                List<IVehiclePartAccelerationEffect> accelerationEffects = null;

                int surfaceType = 0;
                for (int i = 0; i < this.EntityTarget.VehicleConfig.VehicleAccelerationEffects.Count; i++)
                {
                    accelerationEffect = this.EntityTarget.VehicleConfig.VehicleAccelerationEffects[i];
                    // Every effect starts stopped before it is grouped by surface.
                    this.DeactivateEffect(accelerationEffect);

                    surfaceType = (int)accelerationEffect.SurfaceType;
                    // Several effects may share a surface; each surface slot is created on first
                    // use.
                    if (this.EffectsCache[surfaceType] != null)
                    {
                        this.EffectsCache[surfaceType].Add(accelerationEffect);
                    }
                    else
                    {
                        accelerationEffects = new List<IVehiclePartAccelerationEffect>();
                        accelerationEffects.Add(accelerationEffect);
                        this.EffectsCache[surfaceType] = accelerationEffects;
                    }
                }
                              
                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleCrashedEvent>().Subscribe(this.DestroyVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.RestoreVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<SwitchSurface>().Subscribe(this.SurfaceSwitch);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<ForceParticleStopEvent>().Subscribe(this.ForceDeactivateAllEffects);
            }

            return hasLoaded && base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            int surfaceType = 0;
            // PreviousSurface is a one-shot marker: the old surface's effects are stopped once and
            // the marker is cleared to None.
            if (this.PreviousSurface != SurfaceType.None)
            {
                surfaceType = (int)this.PreviousSurface;
                if (this.EffectsCache[surfaceType] != null)
                {
                    for (int i = 0; i < this.EffectsCache[surfaceType].Count; i++)
                    {
                        this.DeactivateEffect(this.EffectsCache[surfaceType][i]);
                    }
                }

                this.PreviousSurface = SurfaceType.None;
            }

            int currentSurface = (int)this.CurrentSurface;
            // None plays nothing here, and a surface with no cached effects is skipped.
            if (this.CurrentSurface != SurfaceType.None && this.EffectsCache[currentSurface] != null)
            {
                // When UseWithTurbo is set, turbo state is ignored; otherwise either turbo stops
                // the current surface's effects.
                if (this.UseWithTurbo)
                {
                    this.UpdateSurface();
                }
                else if (this.EntityTarget.IsTurboOn || this.EntityTarget.IsChilliTurboOn)
                {
                    for (int i = 0; i < this.EffectsCache[currentSurface].Count; i++)
                    {
                        this.DeactivateEffect(this.EffectsCache[currentSurface][i]);
                    }
                }
                else
                {
                    this.UpdateSurface();
                }
            }
        }

        private void UpdateSurface()
        {
            int currentSurface = (int)this.CurrentSurface;

            // Deactivate the effect to every AI if is too far to player or if quality is lower than high
            if (!this.EntityTarget.IsPlayer)
            {
                // This quality test compares against Unity's active quality level index.
                if (this.EntityTarget.DistanceToPlayer > MAX_DISTANCE_TO_PLAYER || QualitySettings.GetQualityLevel() < (int)GameQualitySettings.QualityOptions.HighQuality)
                {
                    for (var i = 0; i < this.EffectsCache[currentSurface].Count; i++)
                    {
                        this.DeactivateEffect(this.EffectsCache[currentSurface][i]);
                    }

                    return;
                }
            }

            // Falling vehicles never start effects, even at speed.
            if (this.EntityTarget.CurrentSpeed > DIRT_SPEED_LIMIT && !this.EntityTarget.IsFalling)
            {
                for (var i = 0; i < this.EffectsCache[currentSurface].Count; i++)
                {
                    this.ActivateEffect(this.EffectsCache[currentSurface][i]);
                }
            }
            else if (this.EntityTarget.DistanceToGround >= DIRT_MIN_HEIGHT)
            {
                for (var i = 0; i < this.EffectsCache[currentSurface].Count; i++)
                {
                    this.DeactivateEffect(this.EffectsCache[currentSurface][i]);
                }
            }
        }

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleCrashedEvent>().Unsubscribe(this.DestroyVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.RestoreVehicle);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<SwitchSurface>().Unsubscribe(this.SurfaceSwitch);

                this.EntityTarget.ActionProcessor.ActionObjectEventAggregator
                    .GetEvent<ForceParticleStopEvent>().Unsubscribe(this.ForceDeactivateAllEffects);

                this.EffectsCache = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Activates the effect only if exist.
        /// </summary>
        /// <param name="accelerationEffect">Acceleration effect.</param>
        private void ActivateEffect(IVehiclePartAccelerationEffect accelerationEffect)
        {
            if (accelerationEffect != null)
            {
                accelerationEffect.PlayEffect();
                // The front wheel effect plays only while the front wheel is grounded.
                // DeactivateEffect stops it regardless.
                if (this.EntityTarget.FrontWheelGrounded == true && accelerationEffect.FrontWheelEffect != null)
                {
                    accelerationEffect.FrontWheelEffect.PlayEffect();
                }
            }
        }

        /// <summary>
        /// Deactivates the effect only if exist.
        /// </summary>
        /// <param name="accelerationEffect">Acceleration effect.</param>
        private void DeactivateEffect(IVehiclePartAccelerationEffect accelerationEffect)
        {
            if (accelerationEffect != null)
            {
                accelerationEffect.StopEffect(true);
                if (accelerationEffect.FrontWheelEffect != null)
                {
                    accelerationEffect.FrontWheelEffect.StopEffect(true);
                }
            }
        }

        private void DestroyVehicle(CrashDetail crashDetail)
        {
            this.surfaceCrashed = this.CurrentSurface;
            this.ForceDeactivateAllEffects();
        }

        /// <summary>
        /// Restores Vehicle after Crashes.
        /// </summary>
        /// <param name="isInvincible">TRUE the vehicle is back to normal if FALSE, the vehicle crashes.</param>
        private void RestoreVehicle(bool isInvincible)
        {
            // Restoring returns every surface field to the surface saved at the crash, or to the
            // default when none was saved. Next frame that surface's effects are stopped once
            // through PreviousSurface and may start again by the usual rules.
            SurfaceType restoredSurface = this.surfaceCrashed != SurfaceType.None ? this.surfaceCrashed : this.DefaultSurface;
            this.PreviousSurface = restoredSurface;
            this.surfaceCrashed = restoredSurface;
            this.CurrentSurface = restoredSurface;            
        }

        /// <summary>
        /// Switch the vehicle effect surface.
        /// </summary>
        /// <param name="e">Switch surface arguments.</param>
        private void SurfaceSwitch(SwitchSurfaceArguments e)
        {
            if (e != null)
            {
                SurfaceType surface = e.Surface;
                
                if (e.IsDefaultSurface)
                {
                    this.DefaultSurface = surface;
                }
                
                // Leaving a surface returns to the default surface. PreviousSurface lets the next
                // frame stop the old effects.
                if (e.IsOnExit)
                {
                    this.PreviousSurface = this.CurrentSurface;
                    this.surfaceCrashed = this.DefaultSurface;
                    this.CurrentSurface = this.DefaultSurface;
                }
                else
                {
                    this.PreviousSurface = this.CurrentSurface;
                    this.surfaceCrashed = surface;
                    this.CurrentSurface = surface;
                }
            }
        }

        /// <summary>
        /// Deactivates the effects of the current surface, this is used when the vehicle crashes.
        /// </summary>
        private void ForceDeactivateAllEffects()
        {
            // Deactivate the last surface (This will only deactivates the effect of the current surface)
            int currentSurface = (int)this.CurrentSurface;
            // EffectsCache is null after Dispose, so a late event does nothing to the effects here
            // but still sets the surface to None.
            if (this.EffectsCache != null && this.EffectsCache[currentSurface] != null)
            {
                for (int i = 0; i < this.EffectsCache[currentSurface].Count; i++)
                {
                    this.DeactivateEffect(this.EffectsCache[currentSurface][i]);
                }
            }

            // Set the current surface as none
            this.CurrentSurface = SurfaceType.None;
        }
    }
}
