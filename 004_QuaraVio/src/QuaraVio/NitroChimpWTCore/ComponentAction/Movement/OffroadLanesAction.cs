/*
 * Tracks where the vehicle sits relative to offroad and track-limit lanes, and turns an armed
 * crash flag into an offroad crash. The Inside properties combine the current lane's flags with
 * isInsideLane, and ChangeLaneAction reads the two track-limit ones to block switches.
 * ExecuteSecondUpdate, driven by the seconds-based base, sends the crash once when EnableCrashTime
 * is set and then clears the flag.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class OffroadLanesAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        private const float IS_LANE_UPDATE_FREQUENCY = 0.5f;

        private float prevIsLaneUpdateTime;
        private bool enableCrashTime;
        private bool isInsideLane;

        public OffroadLanesAction()
        {
            // Default for SpeedDecreaseRate, which callers can overwrite through its setter.
            this.SpeedDecreaseRate = 0.5f;
        }

        #region Implementation of IAction

        public override bool IsDisposable
        {
            get { return true; }
        }

        #endregion

        public float BrakeForceValue { get; set; }

        public bool EnableCrashTime
        {
            get { return this.enableCrashTime; }
            protected set { this.enableCrashTime = value; }
        }

        /// <summary>
        /// Each Inside property returns false when there is no target or no current lane, so they
        /// can be read before a lane is chosen.
        /// </summary>
        public virtual bool InsideLowerOffroad
        {
            get {
                return this.EntityTarget != null && this.EntityTarget.CurrentLane != null &&
                                              this.EntityTarget.CurrentLane.IsLowerOffroad && this.isInsideLane;            
            }
        }

        /// <summary>
        /// True only on a lower limit lane that also has a destruction timer; a limit lane without
        /// a timer does not block ChangeLaneAction.CanSwitchDown.
        /// </summary>
        public virtual bool InsideLowerTrackLimit
        {
            get
            {
                return this.EntityTarget != null && this.EntityTarget.CurrentLane != null &&
                                  this.EntityTarget.CurrentLane.IsLowerLimit && this.EntityTarget.CurrentLane.HasDestructionTimer && this.isInsideLane;
            }
        }

        /// <summary>
        /// Counts any lane that is not flagged as lower or upper offroad.
        /// </summary>
        public virtual bool InsideTrack
        {
            get
            {
                return this.EntityTarget != null && this.EntityTarget.CurrentLane != null && !this.EntityTarget.CurrentLane.IsLowerOffroad &&
                                          !this.EntityTarget.CurrentLane.IsUpperOffroad  && this.isInsideLane;
            }
        }

        public virtual bool InsideUppderTrackLimit
        {
            get
            {
                return this.EntityTarget != null && this.EntityTarget.CurrentLane != null &&
                                  this.EntityTarget.CurrentLane.IsUpperLimit && this.EntityTarget.CurrentLane.HasDestructionTimer && this.isInsideLane;
            }
        }

        public virtual bool InsideUpperOffroad
        {
            get
            {
                return this.EntityTarget != null && this.EntityTarget.CurrentLane != null &&
                                          this.EntityTarget.CurrentLane.IsUpperOffroad && this.isInsideLane;
            }
        }

        public float SpeedDecreaseRate { get; set; }

        /// <summary>
        /// Fixed at 1.5 seconds and not read by this class.
        /// </summary>
        public float TimeToCrash
        {
            get { return 1.5f; }
        }

        #region Implementation of IController

        public override void ExecuteFrameUpdate()
        {
            base.ExecuteFrameUpdate();
        }

        public override bool LoadElements()
        {
            // Loading needs a target: base.LoadElements runs only when one exists, while the
            // loaded log line is written either way.
            bool loaded = this.EntityTarget != null;
            if (loaded)
            {
                this.WaitTime = 0.0f;
            }
            else
            {
                Quavarel.LogWarning("Vehicle does not have max speed.");
            }

            Quavarel.Log("OffroadLaneAction: loaded.");

            return loaded && base.LoadElements();
        }


        #endregion

        /// <summary>
        /// Clearing the flag before sending makes one armed crash produce one message. WaitTime
        /// goes back to 0, the same value LoadElements started it at.
        /// </summary>
        protected override void ExecuteSecondUpdate()
        {
            if (this.enableCrashTime)
            {
                this.enableCrashTime = false;
                CrashTrigger.SendCrashMessage(this.EntityTarget, CrashResponsible.Offroad);
                this.WaitTime = 0.0f;
            }
        }
    }
}
