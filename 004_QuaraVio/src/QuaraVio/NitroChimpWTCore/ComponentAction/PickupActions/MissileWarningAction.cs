/*
 * Rewards a vehicle for dodging a missile. LoadElements subscribes ShowMissileWarning to the
 * vehicle's own MissileWarningEvent, which MissileAction publishes with the shooter's lane, and
 * subscribes RewardBoost to the global MissileExplodeEvent. A warning is armed only when the
 * shooter was on this vehicle's lane. The next explosion that happens while the vehicle is on
 * another lane adds turbo time. Dispose removes both subscriptions.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System;

using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    public class MissileWarningAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        private Transform effectsTransform;

        public const string FX_REFERENCE_POINT = "SFXPosition";

        /// <summary>
        /// Lane recorded when the warning was armed; it is compared against the current lane when
        /// an explosion event arrives.
        /// </summary>
        private TrackLane currentMissileLane;
        private bool missileWarningSet;

        private IEffectController effectController;
        public float BoostToAdd { get; set; }

        public IEffectController EffectController
        {
            get
            {
                if (effectController == null)
                {
                    effectController = Quavarel.Resolve<IEffectController>();
                }

                return effectController;
            }
        }

        public MissileWarningAction()
        {

        }
        public override void ExecuteFrameUpdate()
        {

        }

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        public override bool LoadElements()
        {
            bool isPrepared = EffectController != null;

            if (isPrepared)
            {
                effectsTransform = EntityTarget.ReferencePoints.GetTransform(FX_REFERENCE_POINT);
                // Subscriptions are made before the reference point check, so they stay in place
                // even when loading then returns false; Dispose removes them.
                EntityCache.ActionObjectEventAggregator.GetEvent<MissileWarningEvent>().Subscribe(ShowMissileWarning);
                Quavarel.EventAggregator.GetEvent<MissileExplodeEvent>().Subscribe(RewardBoost);

                if (effectsTransform == null)
                {
                    isPrepared = false;
                    Quavarel.LogWarning("No reference point.");
                }

            }
            else
            {
                Quavarel.LogWarning("No fx pool configured.");
            }

            return isPrepared && base.LoadElements();
        }

        public override void Dispose()
        {
            if (!Disposed)
            {
                EntityCache.ActionObjectEventAggregator.GetEvent<MissileWarningEvent>().Unsubscribe(ShowMissileWarning);
                Quavarel.EventAggregator.GetEvent<MissileExplodeEvent>().Unsubscribe(RewardBoost);
            }

            base.Dispose();
        }



        private bool AvoidMissile()
        {
            if (EntityTarget.CurrentLane != currentMissileLane)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Warnings from other lanes are ignored, so only a shooter sharing this vehicle's lane
        /// sets AlertMissile.
        /// </summary>
        private void ShowMissileWarning(TrackLane missileLane)
        {
            if (missileLane != null)
            {
                if (missileLane == EntityTarget.CurrentLane)
                {
                    EntityTarget.AlertMissile = true;
                    currentMissileLane = missileLane;
                    missileWarningSet = true;
                }
            }
        }

        /// <summary>
        /// Any explosion event calls this. The 0.5 boost is granted once per armed warning, and the
        /// flag stays set while the vehicle remains in the recorded lane.
        /// </summary>
        private void RewardBoost()
        {
            if (AvoidMissile() && missileWarningSet)
            {
                EntityTarget.TurboTimer += 0.5f;
                missileWarningSet = false;
            }
        }
    }
}
