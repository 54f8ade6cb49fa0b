/*
 * Shows or hides a vehicle's boost, chilli and super-chilli effects by following the entity's
 * turbo flags. ExecuteFrameUpdate compares one remembered flag, isTurboOn, with IsTurboOn and
 * IsChilliTurboOn, and calls the matching toggle method only on a change. Each toggle method skips
 * work when its enabled flag already matches. Crash, race restart and particle-stop events turn
 * effects off, and a cross-ground boost event plays the AlwaysNew boost effects. LoadElements must
 * succeed first, since it stops all boost effects and registers these handlers.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class BoostEffectAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        /// <summary>
        /// Non-player vehicles farther than this from the player do not show boost or chilli
        /// effects.
        /// </summary>
        private const float MAX_DISTANCE_TO_PLAYER = 20f;
        /// <summary>
        /// Tracks whichever turbo kind was last seen, normal or chilli, not only normal turbo.
        /// </summary>
        private bool isTurboOn;
        /// <summary>
        /// These three flags record the last applied state of each effect group, so a toggle with
        /// the same state does nothing.
        /// </summary>
        private bool boostEffectsEnabled;
        private bool chilliEffectsEnabled;
        private bool superChilliEffectsEnabled;

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Fails without subscribing when VehicleBoostEffects is null or empty; base.LoadElements
        /// runs only once that check passes.
        /// </summary>
        public override bool LoadElements()
        {
            bool result = this.EntityTarget.VehicleConfig.VehicleBoostEffects != null && this.EntityTarget.VehicleConfig.VehicleBoostEffects.Count > 0;
            if (result)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleBoostEffects.Count; i++)
                {
                    this.DeactivateEffect(EntityTarget.VehicleConfig.VehicleBoostEffects[i]);
                }

                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(new System.Action<CrashDetail>(this.DestroyVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Subscribe(new System.Action(this.ForceDeactivateAllEffects));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Subscribe(new System.Action<CrossGroundBoostArgument>(this.OnCrossGroundBoostEvent));
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(new System.Action(this.OnRaceRestart));
            }
            return result && base.LoadElements();
        }

        /// <summary>
        /// Plays the AlwaysNew boost effects without touching boostEffectsEnabled, so it does not
        /// count as turning boost on.
        /// </summary>
        private void EnableAlwaysNewEffects()
        {
            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleBoostEffects.Count; i++)
            {
                if (EntityTarget.VehicleConfig.VehicleBoostEffects[i].AlwaysNew)
                {
                    this.ActivateEffect(EntityTarget.VehicleConfig.VehicleBoostEffects[i]);
                }
            }
        }

        public override void ExecuteFrameUpdate()
        {
            // Normal turbo changed while chilli is off. Example: from idle, IsTurboOn becoming
            // true sets isTurboOn and shows boost effects; turning it off again with no chilli
            // hides every effect group through DisableEffects.
            if (isTurboOn != EntityTarget.IsTurboOn && !EntityTarget.IsChilliTurboOn)
            {
                this.isTurboOn = EntityTarget.IsTurboOn;
                this.ToggleBoostEffects(EntityTarget.IsTurboOn);

                if (!EntityTarget.IsTurboOn && !EntityTarget.IsChilliTurboOn) this.DisableEffects();
            }
            else if (isTurboOn != EntityTarget.IsChilliTurboOn && !EntityTarget.IsTurboOn)
            {
                // Chilli turbo changed while normal turbo is off: super-chilli or chilli effects
                // follow IsChilliTurboOn depending on IsSuperChillOn, and boost effects are
                // hidden. When both turbo kinds are on together, neither branch runs and nothing
                // changes that frame.
                isTurboOn = EntityTarget.IsChilliTurboOn;
                if (EntityTarget.IsSuperChillOn)
                    this.ToggleSuperChilliEffects(EntityTarget.IsChilliTurboOn);
                else
                    this.ToggleChilliEffects(EntityTarget.IsChilliTurboOn);
                
                this.ToggleBoostEffects(false);
            }
        }

        /// <summary>
        /// The state is forced to false when the driver is hidden, or for a non-player that is
        /// beyond MAX_DISTANCE_TO_PLAYER or below quality level 3. On a real change it publishes
        /// the accessory boost event, asking for the alternate effect unless both wheels are
        /// grounded, and then toggles each boost effect.
        /// </summary>
        private void ToggleBoostEffects(bool state)
        {
            if(!EntityTarget.DriverCharacter.IsVisible || (!EntityTarget.IsPlayer
                && (EntityTarget.DistanceToPlayer > BoostEffectAction.MAX_DISTANCE_TO_PLAYER || QualitySettings.GetQualityLevel() < 3)))
            {
                state = false;
            }
            if (this.boostEffectsEnabled != state && EntityTarget.VehicleConfig.VehicleBoostEffects.Count > 0)
            {
                var toggleAccessoryEffectEvent = Quavarel.EventAggregator.GetEvent<ToggleAccessoryEffectEvent>();
                var accessoryEffectArgument = new AccessoryEffectArgument();
                accessoryEffectArgument.EffectTrigger = AccessoryEffectTrigger.Boost;
                accessoryEffectArgument.Enable = state;
                accessoryEffectArgument.CheckAlternateEffect = !EntityTarget.BothWheelsGrounded;
                toggleAccessoryEffectEvent.Publish(accessoryEffectArgument);

                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleBoostEffects.Count; i++)
                {
                    ToggleBoostEffect(EntityTarget.VehicleConfig.VehicleBoostEffects[i], state);
                }
            }
        }

        /// <summary>
        /// Same visibility, distance and quality gate as boost; acts only when the state differs
        /// from chilliEffectsEnabled and chilli effects exist.
        /// </summary>
        private void ToggleChilliEffects(bool state)
        {
            if (!EntityTarget.DriverCharacter.IsVisible || (!EntityTarget.IsPlayer
                && (EntityTarget.DistanceToPlayer > BoostEffectAction.MAX_DISTANCE_TO_PLAYER || QualitySettings.GetQualityLevel() < 3)))
            {
                state = false;
            }
            if (this.chilliEffectsEnabled != state && EntityTarget.VehicleConfig.VehicleChilliEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleChilliEffects.Count; i++)
                {
                    ToggleChilliEffect(EntityTarget.VehicleConfig.VehicleChilliEffects[i], state);
                }
            }
        }

        /// <summary>
        /// The gate applies only to non-players, so the player's super-chilli effects follow the
        /// state even when the driver is hidden.
        /// </summary>
        private void ToggleSuperChilliEffects(bool state)
        {
            if (!EntityTarget.IsPlayer)
            {
                if (!EntityTarget.DriverCharacter.IsVisible || (!EntityTarget.IsPlayer
                    && (EntityTarget.DistanceToPlayer > BoostEffectAction.MAX_DISTANCE_TO_PLAYER || QualitySettings.GetQualityLevel() < 3)))
                {
                    state = false;
                }
            }
            if (this.superChilliEffectsEnabled != state && EntityTarget.VehicleConfig.VehicleSuperChilliEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleSuperChilliEffects.Count; i++)
                {
                    ToggleSuperChilliEffect(EntityTarget.VehicleConfig.VehicleSuperChilliEffects[i], state);
                }
            }
        }

        /// <summary>
        /// The argument is not read; any such event plays the AlwaysNew effects when boost effects
        /// exist.
        /// </summary>
        public void OnCrossGroundBoostEvent(CrossGroundBoostArgument argument)
        {
            if (EntityTarget.VehicleConfig.VehicleBoostEffects.Count > 0)
            {
                this.EnableAlwaysNewEffects();
            }
        }

        public override void Dispose()
        {
            if (!Disposed)
            {
                // Fresh delegates of the same methods compare equal to the subscribed ones, so the
                // handlers are removed.
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(new System.Action<CrashDetail>(this.DestroyVehicle));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Unsubscribe(new System.Action(this.ForceDeactivateAllEffects));
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Unsubscribe(new System.Action<CrossGroundBoostArgument>(this.OnCrossGroundBoostEvent));
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(new System.Action(this.OnRaceRestart));
            }
            base.Dispose();
        }

        private void ActivateEffect(IVehiclePartEffectBoost boostEffect)
        {
            // PlayerExclusive effects do not play on non-player vehicles.
            if (boostEffect == null || (boostEffect.PlayerExclusive && !EntityTarget.IsPlayer)) return;

            boostEffect.PlayEffect();
        }

        private void DeactivateEffect(IVehiclePartEffectBoost boostEffect)
        {
            if (boostEffect != null)
            {
                boostEffect.StopEffect(true);
            }
        }

        /// <summary>
        /// boostEffectsEnabled is written per effect, so after a loop it holds the state passed to
        /// every call.
        /// </summary>
        private void ToggleBoostEffect(IVehiclePartEffectBoost boostEffect, bool state)
        {
            if (state)
            {
                this.ActivateEffect(boostEffect);
            }
            else
            {
                this.DeactivateEffect(boostEffect);
            }
            this.boostEffectsEnabled = state;
        }

        private void ToggleChilliEffect(IVehicleChilliEffect chilliEffect, bool state)
        {
            if (chilliEffect != null)
            {
                if (state)
                {
                    chilliEffect.PlayEffect();
                }
                else
                {
                    chilliEffect.StopEffect(true);
                }
            }
            this.chilliEffectsEnabled = state;
        }

        private void ToggleSuperChilliEffect(IVehicleSuperChilliEffect chilliEffect, bool state)
        {
            if (chilliEffect != null)
            {
                if (state)
                {
                    chilliEffect.PlayEffect();
                }
                else
                {
                    chilliEffect.StopEffect(true);
                }
            }
            this.superChilliEffectsEnabled = state;
        }

        /// <summary>
        /// The turbo timer is cleared unless AlternateBoost is set, and then every effect group is
        /// turned off.
        /// </summary>
        private void DestroyVehicle(CrashDetail crashDetail)
        {
            if (!EntityTarget.AlternateBoost)
            {
                EntityTarget.TurboTimer = 0f;
            }

            DisableEffects();
        }
        
        /// <summary>
        /// Stops boost effects only, leaving chilli effects and boostEffectsEnabled as they were.
        /// </summary>
        private void ForceDeactivateAllEffects()
        {
            for (int i = 0; i < EntityTarget.VehicleConfig.VehicleBoostEffects.Count; i++)
            {
                this.DeactivateEffect(EntityTarget.VehicleConfig.VehicleBoostEffects[i]);
            }
        }

        /// <summary>
        /// Flags are cleared before disabling, so the next turbo change counts as new for every
        /// group.
        /// </summary>
        private void OnRaceRestart()
        {
            this.isTurboOn = false;
            this.boostEffectsEnabled = false;
            this.chilliEffectsEnabled = false;
            this.superChilliEffectsEnabled = false;

            this.DisableEffects();
        }

        /// <summary>
        /// Calls the per-effect toggles directly, bypassing the visibility gate, the enabled-flag
        /// comparison and the accessory event, so all three groups stop whatever their recorded
        /// state.
        /// </summary>
        private void DisableEffects()
        {
            if (EntityTarget.VehicleConfig.VehicleBoostEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleBoostEffects.Count; i++)
                {
                    this.ToggleBoostEffect(EntityTarget.VehicleConfig.VehicleBoostEffects[i], false);
                }
            }
            if (EntityTarget.VehicleConfig.VehicleChilliEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleChilliEffects.Count; i++)
                {
                    this.ToggleChilliEffect(EntityTarget.VehicleConfig.VehicleChilliEffects[i], false);
                }
            }
            if (EntityTarget.VehicleConfig.VehicleSuperChilliEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleSuperChilliEffects.Count; i++)
                {
                    this.ToggleSuperChilliEffect(EntityTarget.VehicleConfig.VehicleSuperChilliEffects[i], false);
                }
            }
        }
    }
}
