/*
 * Drives a vehicle's gear and acceleration each frame from the gear table in its bike params.
 * LoadElements copies that table into an Engine gearbox and subscribes to crash and race events.
 * Those handlers flip the raceStarted and throttleDisabled flags that ExecuteFrameUpdate reads.
 * While racing, each frame either resets the engine before the race starts, or feeds it the
 * current speed and a throttle of 0 or 1 and writes gear, RPM and acceleration back onto the
 * entity. When no usable engine exists, a simpler path picks the gear from the table's MaxSpeed
 * values and uses that gear's Torque as acceleration.
 */
using System;
using System.Linq;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Vehicles.VehicleEngine;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    /// <summary>
    /// Controls the current vehicle gear, the gear definitions are taken from the vehicle bike params, when it changes gear also sets the acceleration speed 
    /// </summary>
    public class ChangeGearAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {

        /// <summary>
        /// Cached MaxSpeed of the current gear, refreshed each frame on the speed-table path only.
        /// </summary>
        private float currentGearMaxSpeed;
        /// <summary>
        /// Gear definitions from BikeParams, kept unscaled so ApplyAccelerationStat can recompute
        /// RpmTime from the base value each time.
        /// </summary>
        private VehicleGear[] gears;
        private Engine vehicleEngine;
        /// <summary>
        /// Set true by a crash or race restart and false by race start or crash recovery; while
        /// true the engine gets zero throttle.
        /// </summary>
        private bool throttleDisabled;
        /// <summary>
        /// Set true only by the race start event; until then each frame resets the engine instead
        /// of running it.
        /// </summary>
        private bool raceStarted;

        #region Properties

        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads and writes the entity's gear directly, so the engine path, which writes
        /// EntityTarget.CurrentGear itself, and the speed-table path share one value.
        /// </summary>
        public int CurrentGear
        {
            get
            {
                return EntityTarget.CurrentGear;
            }

            private set
            {
                EntityTarget.CurrentGear = value;
            }
        }

        public bool IsPlayerAction { get; set; }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Unsubscribes the four handlers registered in LoadElements and then lets the base class
        /// finish; the Disposed check keeps a second call from repeating the unsubscribes.
        /// </summary>
        public override void Dispose()
        {
            if(!Disposed)
            {
                gears = null;
                vehicleEngine = null;
                raceStarted = false;
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrashed);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashedReset);

                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceReset);
            }
            base.Dispose();
        }

        /// <summary>
        /// Fails when the base load fails, BikeParams is null or it has no gear array; the event
        /// subscriptions happen only on success.
        /// </summary>
        public override bool LoadElements()
        {
            bool result = base.LoadElements();
            if (result)
            {
                if (EntityTarget.BikeParams != null)
                {
                    gears = EntityTarget.BikeParams.Gears;
                    if (gears != null)
                    {
                        vehicleEngine = new Engine();
                        // One EngineGear per configured gear at the same index; MinSpeed and
                        // MaxSpeed become the down-shift and up-shift speeds.
                        vehicleEngine.Gearbox.Gears = new EngineGear[gears.Length];
                        for (int i = 0; i < gears.Length; i++)
                        {
                            vehicleEngine.Gearbox.Gears[i] = new EngineGear
                            {
                                Torque = gears[i].Torque,
                                UpShiftRPM = gears[i].UpShiftRPM,
                                DownShiftRPM = gears[i].DownShiftRPM,
                                RpmTime = gears[i].RpmTime,
                                DownShiftSpeed = gears[i].MinSpeed,
                                UpShiftSpeed = gears[i].MaxSpeed
                            };

                            // Clutch delay and deceleration damping are engine-wide, so only the
                            // first gear's values are used.
                            if (i == 0)
                            {
                                vehicleEngine.ClutchDelay = gears[i].ClutchDelay;
                                vehicleEngine.DeceleationRPMDamp = gears[i].DecelerationRPMDamp;
                            }
                        }

                        // The gearbox starts at index 1, so the bound check in ExecuteFrameUpdate
                        // needs at least two gears before the engine path is taken.
                        vehicleEngine.Gearbox.CurrentGear = 1;

                        EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrashed);
                        EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashedReset);

                        Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
                        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceReset);
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        public override void ExecuteFrameUpdate()
        {
            // Nothing changes while the entity is not racing, including gear and RPM.
            if (!EntityTarget.IsRacing)
            {
                return;
            }

            // The engine path needs a built gearbox whose current index is in range; otherwise the
            // speed-table path below runs.
            if (vehicleEngine != null && vehicleEngine.Gearbox != null && vehicleEngine.Gearbox.Gears.Length > 0 && vehicleEngine.Gearbox.CurrentGear < vehicleEngine.Gearbox.Gears.Length)
            {
                if (raceStarted)
                {
                    vehicleEngine.VehicleSpeed = EntityTarget.CurrentSpeed;

                    // Zero throttle when throttle is disabled or the bike is airborne, meaning the
                    // back wheel is off the ground and it is at least 2 units above it. Otherwise
                    // it gets full throttle.
                    if (throttleDisabled || (!EntityTarget.BackWheelGrounded && EntityTarget.DistanceToGround >= 2f))
                    {
                        EntityTarget.Acceleration = vehicleEngine.UpdateEngine(0);
                    }
                    else
                    {
                        
                        // Above MaxSpeed the engine is flagged as over-boost and turbo boost is
                        // withheld; below it, either turbo kind turns RPMBoost on.
                        vehicleEngine.RPMOverBoost = EntityTarget.CurrentSpeed > EntityTarget.MaxSpeed;
                        if (!vehicleEngine.RPMOverBoost)
                        {
                            vehicleEngine.RPMBoost = EntityTarget.IsTurboOn || EntityTarget.IsChilliTurboOn;
                        }
                        else
                        {
                            vehicleEngine.RPMBoost = false;
                        }

                        EntityTarget.Acceleration = vehicleEngine.UpdateEngine(1);
                    }
                }
                else
                {
                    // Resetting every frame before the start keeps RPM and gear at their reset
                    // values until the race start event arrives.
                    vehicleEngine.Reset();
                }

                // Copied back on both branches, so the entity shows the reset state before the
                // start as well.
                EntityTarget.CurrentGear = vehicleEngine.Gearbox.CurrentGear;
                EntityTarget.CurrentRPM = vehicleEngine.CurrentRPM;

                // Runs after the gear update, so it scales the RpmTime of the gear just selected.
                ApplyAccelerationStat();
            }
            else if (this.gears.Length > 0)
            {
                // Gear chosen from the table's MaxSpeed values, at most one shift per frame.
                // Example with MaxSpeeds 10, 20, 30: in gear 1 at speed 22 it shifts up to 2 (22 ≥
                // 20); in gear 1 at speed 8 it shifts down to 0 (8 < 10, gear 0's MaxSpeed). The
                // upshift test uses absolute speed, the downshift test the signed speed.
                this.currentGearMaxSpeed = this.gears[this.CurrentGear].MaxSpeed;

                // switch gears only when speed exceeds the current one
                if (Mathf.Abs(this.EntityTarget.CurrentSpeed) >= this.currentGearMaxSpeed)
                {
                    if (this.CurrentGear < this.gears.Length - 1)
                    {
                        this.CurrentGear += 1;
                    }
                }
                else if (this.CurrentGear > 0)
                {
                    float lowerLimitSpeed = this.gears[this.CurrentGear - 1].MaxSpeed;
                    if (this.EntityTarget.CurrentSpeed < lowerLimitSpeed)
                    {
                        this.CurrentGear -= 1;
                    }
                }

                // The selected gear's Torque is written straight in as acceleration.
                this.EntityTarget.Acceleration = this.gears[this.CurrentGear].Torque;
            }
        }

        /// <summary>
        /// Sets the current gear's RpmTime to its configured value times the entity's acceleration
        /// modifier, using 1 when the modifier is zero or negative. Example: base RpmTime 2 with
        /// modifier 1.5 gives 3, and with modifier 0 it stays 2. Because the base comes from gears
        /// each time, repeated calls do not compound.
        /// </summary>
        private void ApplyAccelerationStat()
        {
            float modifier = 1f;
            if (EntityTarget.AccelerationParameterModifier > 0f)
            {
                modifier = EntityTarget.AccelerationParameterModifier;
            }

            vehicleEngine.Gearbox.Gears[vehicleEngine.Gearbox.CurrentGear].RpmTime = gears[vehicleEngine.Gearbox.CurrentGear].RpmTime * modifier;
        }

        #endregion

        #region PrivateMethods

        private void ToggleThrottleDisable(bool val)
        {
            throttleDisabled = val;
        }

        private void OnRaceStart()
        {
            ToggleThrottleDisable(false);
            raceStarted = true;
        }

        /// <summary>
        /// Race restart cuts throttle until the next race start event restores it.
        /// </summary>
        private void OnRaceReset()
        {
            raceStarted = false;
            ToggleThrottleDisable(true);
        }

        /// <summary>
        /// A crash cuts throttle, resets the engine and zeroes the entity's RPM at once rather than
        /// on the next frame.
        /// </summary>
        private void OnVehicleCrashed(CrashDetail crashDetail)
        {
            ToggleThrottleDisable(true);
            vehicleEngine.Reset();
            EntityTarget.CurrentRPM = 0f;
        }

        private void OnVehicleCrashedReset(bool param)
        {
            ToggleThrottleDisable(false);
        }

        #endregion

    }
}
