/*
 * Turns the player's acceleration-speed effects on while racing above a fixed speed, and off
 * otherwise. LoadElements caches the config's acceleration effects that implement
 * IVehiclePartAccelerationSpeedEffect, stopping each first, and subscribes to crash, crash restore
 * and particle-stop events. ExecuteFrameUpdate then re-evaluates every cached effect each frame.
 * The crash and particle-stop handlers stop all of the effects at once.
 */
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class AccelerationEffectAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        /// <summary>
        /// Speed that must be strictly exceeded while racing for effects to play; a speed of
        /// exactly 40 keeps them off.
        /// </summary>
        private float speedLimit = 40f;
        /// <summary>
        /// Holds only the config entries that cast to the speed-effect interface; the others are
        /// skipped.
        /// </summary>
        private List<IVehiclePartAccelerationSpeedEffect> effectsCache = new List<IVehiclePartAccelerationSpeedEffect>();

        public List<IVehiclePartAccelerationSpeedEffect> EffectsCache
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

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                // Fresh delegates still remove the handlers added in LoadElements, since delegates
                // to the same method on the same instance compare equal. EffectsCache is then set
                // to null, which the null checks in the frame update and in the force-stop handler
                // allow for.
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(new System.Action<CrashDetail>(this.DestroyVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(new System.Action<bool>(this.RestoreVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Unsubscribe(new System.Action(this.ForceDeactivateAllEffects));
                this.EffectsCache = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Non-player entities never update effects here. Every cached effect is started or stopped
        /// each frame, so effects stopped by a crash play again on the next frame that passes the
        /// racing and speed test.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (EntityTarget.IsPlayer && this.EffectsCache != null)
            {
                for (int i = 0; i < this.EffectsCache.Count; i++)
                {
                    if (EntityTarget.IsRacing && EntityTarget.CurrentSpeed > this.speedLimit)
                    {
                        this.ActivateEffect(this.EffectsCache[i]);
                    }
                    else
                    {
                        this.DeactivateEffect(this.EffectsCache[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Fails without subscribing when the config list is null or empty; base.LoadElements runs
        /// only once that check passes, after the subscriptions.
        /// </summary>
        public override bool LoadElements()
        {
            bool result = this.EntityTarget.VehicleConfig.VehicleAccelerationEffects != null && this.EntityTarget.VehicleConfig.VehicleAccelerationEffects.Count > 0;
            if (result)
            {
                IVehiclePartAccelerationSpeedEffect vehiclePartAccelerationSpeedEffect = null;
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleAccelerationEffects.Count; i++)
                {
                    vehiclePartAccelerationSpeedEffect = (EntityTarget.VehicleConfig.VehicleAccelerationEffects[i] as IVehiclePartAccelerationSpeedEffect);
                    if (vehiclePartAccelerationSpeedEffect != null)
                    {
                        // Stopped before caching so no effect stays on from an earlier state.
                        this.DeactivateEffect(vehiclePartAccelerationSpeedEffect);
                        this.EffectsCache.Add(vehiclePartAccelerationSpeedEffect);
                    }
                }
                
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(new System.Action<CrashDetail>(this.DestroyVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(new System.Action<bool>(this.RestoreVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Subscribe(new System.Action(this.ForceDeactivateAllEffects));
            }
            return result && base.LoadElements();
        }

        private void ActivateEffect(IVehiclePartAccelerationEffect accelerationEffect)
        {
            // Effects that are already emitting are skipped, so the per-frame call does not
            // restart them; OnlyPlayer effects play only on the player.
            if (accelerationEffect != null
                && !accelerationEffect.Emiting
                && (!accelerationEffect.OnlyPlayer || (accelerationEffect.OnlyPlayer && EntityTarget.IsPlayer)))
            {
                accelerationEffect.PlayEffect(EntityTarget);
            }
        }

        private void DeactivateEffect(IVehiclePartAccelerationEffect accelerationEffect)
        {
            if (accelerationEffect != null)
            {
                accelerationEffect.StopEffect(true);
            }
        }

        private void DestroyVehicle(CrashDetail crashDetail)
        {
            this.ForceDeactivateAllEffects();
        }

        /// <summary>
        /// Shared by the crash and particle-stop events.
        /// </summary>
        private void ForceDeactivateAllEffects()
        {
            if (this.EffectsCache != null)
            {
                for (int i = 0; i < this.EffectsCache.Count; i++)
                {
                    this.DeactivateEffect(this.EffectsCache[i]);
                }
            }
        }

        private void RestoreVehicle(bool isInvincible)
        {
        }
    }
}
