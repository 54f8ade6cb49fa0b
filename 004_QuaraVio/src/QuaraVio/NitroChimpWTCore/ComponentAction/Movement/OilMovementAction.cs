/*
 * Makes a vehicle slide between lanes after it hits an oil hazard. LoadElements subscribes
 * EnableOilEffect to OilHazardCollidedEvent, but only when a ChangeLaneAction has been supplied,
 * and Dispose removes that subscription. A hit that finds neither SuperChill nor a shield active
 * sets IsOiled, sets WaitTime to three seconds and plays the vehicle's oil effects. While IsOiled
 * holds and a wheel is grounded, each frame update may pick a random lane direction, at most once
 * per 0.2 s. ExecuteSecondUpdate ends the effect by clearing the lane switch, IsOiled, WaitTime
 * and the effects.
 */
using System;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class OilMovementAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        private const float WAIT_TIME = 3f;
        /// <summary>
        /// At 0.2 s, a grounded oiled vehicle gets at most five random lane choices per second.
        /// </summary>
        private const float STEER_CHANGE_FREQUENCY = 0.2f;

        /// <summary>
        /// Time.time of the last random lane choice, compared each frame against
        /// STEER_CHANGE_FREQUENCY.
        /// </summary>
        private float lastSteerChangeTime;

        public OilMovementAction()
        {
        }

        /// <summary>
        /// Must be set before LoadElements runs; when it is null, LoadElements returns false and
        /// the oil event is never subscribed.
        /// </summary>
        public ChangeLaneAction ChangeLaneComponent { get; set; }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        public override bool LoadElements()
        {
            bool isReady = ChangeLaneComponent != null;
            if (isReady)
            {
                EntityCache.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Subscribe(EnableOilEffect);
            }
            else
            {
                Quavarel.LogWarning("Not all oil action components are loaded");
            }

            return isReady;
        }

        public override void Execute()
        {
            base.Execute();
            // Runs after base.Execute so the action starts with no oil wait pending; only
            // EnableOilEffect raises WaitTime.
            WaitTime = 0f;
        }

        public override void Dispose()
        {
            // Skips unsubscribing when the action is already disposed, so a second Dispose does
            // not touch the aggregator again.
            if (!Disposed)
            {
                EntityCache.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Unsubscribe(EnableOilEffect);
            }

            base.Dispose();
        }

        public override void ExecuteFrameUpdate()
        {
            base.ExecuteFrameUpdate();

            if (EntityTarget.IsOiled)
            {
                // A vehicle fully in the air gets no lane changes, though it stays oiled.
                if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                {
                    if (Time.time - lastSteerChangeTime >= STEER_CHANGE_FREQUENCY)
                    {
                        lastSteerChangeTime = Time.time;
                        // The value lies in 0..1; above 0.5 picks LaneDown and anything else picks
                        // LaneUp, so exactly 0.5 goes up and the split is about even.
                        float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
                        if (randomValue > 0.5f)
                        {
                            ChangeLaneComponent.LaneSwitch = LaneSwitch.LaneDown;
                        }
                        else
                        {
                            ChangeLaneComponent.LaneSwitch = LaneSwitch.LaneUp;
                        }
                    }
                }
            }
        }

        protected override void ExecuteSecondUpdate()
        {
            if (EntityTarget.IsOiled)
            {
                DisableOilEffect();
            }
        }

        private void EnableOilEffect()
        {
            // With SuperChill or a shield on, the hit is ignored completely: IsOiled is not set,
            // no wait starts and no effects play.
            if (!EntityTarget.IsSuperChillOn && !EntityTarget.IsShielded)
            {
                EntityTarget.IsOiled = true;
                // A second hit while already oiled resets the wait to the full three seconds.
                WaitTime = WAIT_TIME;

                if (EntityTarget.VehicleConfig.VehicleOilEffects != null && EntityTarget.VehicleConfig.VehicleOilEffects.Count > 0)
                {
                    for (int i = 0; i < EntityTarget.VehicleConfig.VehicleOilEffects.Count; i++)
                    {
                        EntityTarget.VehicleConfig.VehicleOilEffects[i].PlayEffect();
                    }
                }
            }
        }

        private void DisableOilEffect()
        {
            // Clears the last random choice so the vehicle stops switching lanes once the oil
            // wears off.
            ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            EntityTarget.IsOiled = false;
            WaitTime = 0f;

            if (EntityTarget.VehicleConfig.VehicleOilEffects != null && EntityTarget.VehicleConfig.VehicleOilEffects.Count > 0)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehicleOilEffects.Count; i++)
                {
                    EntityTarget.VehicleConfig.VehicleOilEffects[i].StopEffect(true);
                }
            }
        }
    }
}
