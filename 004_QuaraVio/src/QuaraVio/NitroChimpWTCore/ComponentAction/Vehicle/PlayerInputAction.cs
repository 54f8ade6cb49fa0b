/*
 * Turns player input calls into driving and stunt intents for one vehicle. LoadElements registers
 * the instance as the IInputControl singleton, and it subscribes to race and crash events on both
 * the global aggregator and the vehicle's own aggregator. Each input method first checks the
 * vehicle's state: racing, crashed, oiled, falling or bump cooldown. It then writes the request
 * into a sibling action's property (lane switch, wheelie, flip or steer angle) or publishes a
 * message, and leaves the movement to those actions. Timed events on Quavarel.Timer clear a step
 * lane change, end a swipe-triggered wheelie and restore the ability to wheelie. Dispose cancels
 * those events and undoes each subscription.
 */
using QuaraVio.NitroChimpWTCore.Events;
using System;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.ActionProcessing;

using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class PlayerInputAction : EntityActionFixedTimeAction<IVehicleActionObject>, IInputControl
    {
        #region Constants
        /// <summary>
        /// Delay passed to the timer after a step lane change; when it fires, ResetLaneSwitch
        /// clears the switch.
        /// </summary>
        private const float CHANGE_LANE_STEP_TIME = 0.1f;
        /// <summary>
        /// How long a swipe-triggered wheelie lasts before ResetWheelie ends it.
        /// </summary>
        private const float WHEELIE_TIME = 0.9f;
        /// <summary>
        /// Cooldown after a wheelie ends before canWheelie is set again. Even at zero, re-enabling
        /// still goes through a scheduled timer callback.
        /// </summary>
        private const float WHEELIE_WAIT_TIME = 0f;
        #endregion

        #region Properties
        /// <summary>
        /// Set false when a wheelie is scheduled, and set true again only by ResetCanWheelie. This
        /// blocks a second swipe wheelie while one is running or cooling down.
        /// </summary>
        private bool canWheelie = true;
        /// <summary>
        /// Timer handle kept so Dispose can stop the pending cooldown.
        /// </summary>
        private TimeEvent canWheelieTimeEvent = null;

        /// <summary>
        /// Handle of the pending step reset, replaced on each step so it can be cancelled.
        /// </summary>
        private TimeEvent changeLaneStepEvent = null;
        /// <summary>
        /// Set by VehicleCrashed and cleared by VehicleCrashReset. While it is true, most input
        /// methods do nothing.
        /// </summary>
        private bool crashed = false;

        /// <summary>
        /// Set from SwitchInputSwipesEvent. It picks whether Down/Up or Left/Right swipes map to
        /// wheelie/turbo in DoStunt.
        /// </summary>
        private bool invertSwipeDirection = false;
        private TimeEvent wheelieTimeEvent = null;
        #endregion

        #region PropertiesCache
        /// <summary>
        /// True from ScheduleWheelieEvent until ResetWheelie. While set, ExecuteFixedTimeUpdate
        /// requests the wheelie again every fixed step.
        /// </summary>
        private bool DoWheelieEvent { get; set; }

        public ChangeGearAction ChangeGearComponent { get; set; }

        /// <summary>
        /// Sibling actions that receive the input intent. Each may be null, and every use of them
        /// below checks for that.
        /// </summary>
        public ChangeLaneAction ChangeLaneComponent { get; set; }

        public VehicleSnapTrackLaneAction SnapToTrackAction { get; set; }

        public FlipAction FlipActionComponent { get; set; }

        public override bool IsDisposable
        {
            get { return true; }
        }

        public WheelieAction WheelieActionComponent { get; set; }

        /// <summary>
        /// Explicit interface member that exposes the base Disposed flag to IInputControl callers.
        /// </summary>
        bool IInputControl.Disposed
        {
            get
            {
                return base.Disposed;
            }
        }

        #endregion
        #region PublicMethods
        /// <summary>
        /// Requires racing and not crashed; unlike Deaccelerate it does not check for oil.
        /// </summary>
        public void Accelerate()
        {
            if (EntityTarget.IsRacing && !this.crashed)
            {
                EntityTarget.Accelerate();
            }
        }

        /// <summary>
        /// Uses full sensitivity, 1.
        /// </summary>
        public void ChangeLanes(LaneSwitch laneSwitch)
        {
            ChangeLanes(laneSwitch, 1f);
        }

        /// <summary>
        /// Unlike the InAir variants this does not check IsFalling, so it steers both on the ground
        /// and in the air.
        /// </summary>
        public void ChangeLanes(LaneSwitch laneSwitch, float sensitivity)
        {
            ChangeLane(laneSwitch, sensitivity);
        }

        /// <summary>
        /// Ground-only step: the switch is set at full sensitivity and cleared automatically after
        /// CHANGE_LANE_STEP_TIME.
        /// </summary>
        public void ChangeLanesStep(LaneSwitch laneSwitch)
        {
            if (!EntityTarget.IsFalling)
            {
                ChangeLaneStep(laneSwitch);
            }
        }

        public void ChangeLanesInAir(LaneSwitch laneSwitch)
        {
            ChangeLanesInAir(laneSwitch, 1f);
        }

        /// <summary>
        /// Does anything only while the vehicle is falling.
        /// </summary>
        public void ChangeLanesInAir(LaneSwitch laneSwitch, float sensitivity)
        {
            if (EntityTarget.IsFalling)
            {
                ChangeLane(laneSwitch, sensitivity);
            }
        }

        public void ChangeLanesInAirStep(LaneSwitch laneSwitch)
        {
            if (EntityTarget.IsFalling)
            {
                ChangeLaneStep(laneSwitch);
            }
        }

        /// <summary>
        /// Publishes the same CrashDetail, blamed on the track, on the global aggregator and then
        /// on the vehicle's own aggregator.
        /// </summary>
        public void CrashVehicle()
        {
            var crashDetail = new CrashDetail { CrashResponsible = CrashResponsible.Track, VehicleID = EntityTarget.GetInstanceID() };
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Publish(crashDetail);
            EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Publish(crashDetail);
        }

        /// <summary>
        /// Blocked only while oiled; racing and crashed state are not checked.
        /// </summary>
        public void Deaccelerate()
        {
            if (!EntityTarget.IsOiled)
            {
                EntityTarget.Deaccelerate();
            }
        }

        /// <summary>
        /// The Disposed guard makes the cancels and unsubscribes run once. base.Dispose runs on
        /// every call.
        /// </summary>
        public override void Dispose()
        {
            if (!this.Disposed)
            {
                // The wheelie is stopped before unsubscribing; StopScheduleWheelieEvent still
                // calls DoWheelie, which reads EntityTarget.
                this.StopScheduleStepEvent();
                this.StopScheduleWheelieEvent();
                Quavarel.Timer.StopTimeEvent(this.canWheelieTimeEvent);
                Quavarel.EventAggregator.GetEvent<CrossGroundBoostEvent>().Unsubscribe(SendStartBoostMessage);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetAction);
                Quavarel.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Unsubscribe(SwitchedInputSwipes);
                EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.RaceFinished);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(this.VehicleCrashed);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.VehicleCrashReset);
                Quavarel.UnregisterSingleton<IInputControl>();
            }
            base.Dispose();
        }

        /// <summary>
        /// Only stores the requested flip type; the flip action carries it out.
        /// </summary>
        public void DoFlip(FlipType flipType)
        {
            if (EntityTarget.IsRacing && !this.crashed && FlipActionComponent != null)
            {
                FlipActionComponent.FlipType = flipType;
            }
        }

        /// <summary>
        /// With inverted swipes, Down starts a wheelie and Up fires the turbo; otherwise Left and
        /// Right do. Any swipe that fails its conditions falls through to a trick. For example, in
        /// normal mode a Left swipe while the back wheel is off the ground becomes the Superman
        /// trick.
        /// </summary>
        public void DoStunt(StuntDirection stuntDirection)
        {

            if (invertSwipeDirection)
            {
                // The wheelie needs cooldown over, no wheelie running, racing, not crashed, not
                // oiled and the back wheel grounded.
                if (stuntDirection == StuntDirection.Down && canWheelie && !DoWheelieEvent && EntityTarget.IsRacing && !this.crashed && !EntityTarget.IsOiled && EntityTarget.BackWheelGrounded)
                {
                    ScheduleWheelieEvent();
                }
                else if (stuntDirection == StuntDirection.Up && EntityTarget.AlternateBoost && !EntityTarget.IsChilliTurboOn && EntityTarget.IsRacing && !this.crashed && !EntityTarget.IsOiled && !EntityTarget.IsFalling)
                {
                    EnableTurbo();
                }
                else
                {
                    DoStunt(ResolveStuntFromDirection(stuntDirection));
                }
            }
            else if (stuntDirection == StuntDirection.Left && canWheelie && !DoWheelieEvent && EntityTarget.IsRacing && !this.crashed && !EntityTarget.IsOiled && EntityTarget.BackWheelGrounded)
            {
                // Same wheelie conditions as the inverted branch, triggered by Left.
                ScheduleWheelieEvent();
            }
            else if (stuntDirection == StuntDirection.Right && EntityTarget.AlternateBoost && !EntityTarget.IsChilliTurboOn && EntityTarget.IsRacing && !this.crashed && !EntityTarget.IsOiled && !EntityTarget.IsFalling)
            {
                EnableTurbo();
            }
            else
            {
                DoStunt(ResolveStuntFromDirection(stuntDirection));
            }
        }

        /// <summary>
        /// Publishes with no state checks; directions that have no mapping arrive as
        /// TrickType.None.
        /// </summary>
        public void DoStunt(TrickType trick)
        {

            EntityCache.ActionObjectEventAggregator.GetEvent<TrickMessageEvent>().Publish(trick);
        }

        /// <summary>
        /// Ignored unless racing, not crashed, not oiled and the wheelie action exists.
        /// </summary>
        public void DoWheelie(bool doingWheelie)
        {
            if (EntityTarget.IsRacing && !this.crashed && EntityTarget.IsOiled == false && this.WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = doingWheelie;
            }
        }

        /// <summary>
        /// No state checks of its own; the gating is in DoStunt.
        /// </summary>
        public void EnableTurbo()
        {
            EntityTarget.EnableBoost();
        }

        /// <summary>
        /// Re-asserts the wheelie each fixed step while DoWheelieEvent is set, so the request stays
        /// on for the full WHEELIE_TIME.
        /// </summary>
        public override void ExecuteFixedTimeUpdate()
        {
            if (this.DoWheelieEvent)
            {
                DoWheelie(true);
            }
            // Editor-only debug keys, read on every fixed step while held. C sets wonWithCheat,
            // sends a cross-ground boost of force 100 and fires the SuperChilli sub-action for 3.
            // G publishes StartPowerupActivatedEvent.
            if (Application.isEditor)
            {
                if (Input.GetKey(KeyCode.C))
                {
                    PausePanelIntegration.wonWithCheat = true;

                    var signal = EntityCache.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();
                    var crossGroundBoostArgument = new CrossGroundBoostArgument();
                    crossGroundBoostArgument.Force = 100.0f;

                    signal.Publish(crossGroundBoostArgument);



                    var actionId = PickupEffectType.SuperChilli;
                    var subActionFiredArgument = new QuaraVio.Core.SubActions.SubActionFiredArgument { SubActionTime = 3, SubActionId = (int)actionId, AutoActivate = true };
                    EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<QuaraVio.Core.SubActions.SubActionFiredEvent>().Publish(subActionFiredArgument);
                }
                if (Input.GetKey(KeyCode.G))
                {
                    EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent>().Publish();
                }
            }
        }

        /// <summary>
        /// Must run before input arrives: it registers the singleton and the subscriptions that
        /// Dispose later undoes.
        /// </summary>
        public override bool LoadElements()
        {
            Boolean success = true;
            if (success)
            {
                Quavarel.RegisterSingleton<IInputControl>(this);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<CrossGroundBoostEvent>().Subscribe(SendStartBoostMessage);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetAction);
                Quavarel.EventAggregator.GetEvent<SwitchInputSwipesEvent>().Subscribe(SwitchedInputSwipes);
                EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.RaceFinished);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(this.VehicleCrashed);
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.VehicleCrashReset);
            }

            else
            {
                Quavarel.LogWarning("Input components are null");
            }

            return success && base.LoadElements();
        }

        #endregion

        #region Events
        /// <summary>
        /// Clears the wheelie and flip requests; the lane switch is left as it is.
        /// </summary>
        private void RaceFinished(RaceFinishedEventArguments args)
        {

            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }

            if (FlipActionComponent != null)
            {
                FlipActionComponent.FlipType = FlipType.None;
            }
        }

        /// <summary>
        /// On restart, zeroes speed and clears the wheelie, lane and flip requests. crashed and
        /// canWheelie are left untouched.
        /// </summary>
        private void ResetAction()
        {
            EntityTarget.CurrentSpeed = 0;
            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }
            if (ChangeLaneComponent != null)
            {
                ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            }
            if (FlipActionComponent != null)
            {
                FlipActionComponent.FlipType = FlipType.None;
            }
        }

        #endregion
        #region privateMethods
        private void ResetCanWheelie()
        {
            this.canWheelie = true;
        }

        /// <summary>
        /// Timer callback. It clears the switch only if the vehicle can still steer; otherwise the
        /// switch stays as it was.
        /// </summary>
        private void ResetLaneSwitch()
        {
            if (EntityTarget.IsRacing && !crashed && EntityTarget.IsOiled == false && ChangeLaneComponent != null)
            {
                this.ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            }
        }

        /// <summary>
        /// Forces sensitivity to 1 and schedules the reset even when the lane action is null.
        /// </summary>
        private void ChangeLaneStep(LaneSwitch laneSwitch)
        {
            if (EntityTarget.IsRacing && !crashed && EntityTarget.IsOiled == false)
            {
                if (ChangeLaneComponent != null)
                {
                    this.ChangeLaneComponent.Sensitivity = 1f;
                    this.ChangeLaneComponent.LaneSwitch = laneSwitch;
                }
                ScheduleStepEvent();
            }
        }

        /// <summary>
        /// Continuous change: it cancels any pending step reset, so an earlier step's timer cannot
        /// clear this switch. A bump cooldown also blocks it.
        /// </summary>
        private void ChangeLane(LaneSwitch laneSwitch, float sensitivity)
        {
            if (EntityTarget.IsRacing && !crashed && EntityTarget.IsOiled == false && EntityTarget.OnBumpCooldown == false)
            {
                StopScheduleStepEvent();

                if (ChangeLaneComponent != null)
                {
                    this.ChangeLaneComponent.Sensitivity = sensitivity;
                    this.ChangeLaneComponent.LaneSwitch = laneSwitch;
                }
            }
        }

        /// <summary>
        /// Fires WHEELIE_TIME after the wheelie starts. It stops the wheelie and then schedules
        /// canWheelie to return after WHEELIE_WAIT_TIME.
        /// </summary>
        private void ResetWheelie()
        {
            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }
            DoWheelieEvent = false;
            canWheelieTimeEvent = Quavarel.Timer.ScheduleTimeEvent(ResetCanWheelie, WHEELIE_WAIT_TIME);
        }

        /// <summary>
        /// Maps the eight directions to tricks; any other value yields None.
        /// </summary>
        private TrickType ResolveStuntFromDirection(StuntDirection stuntDirection)
        {
            var trick = TrickType.None;

            switch (stuntDirection)
            {
                case StuntDirection.Up:
                    trick = TrickType.HandStand;
                    break;
                case StuntDirection.Down:
                    trick = TrickType.Surf;
                    break;
                case StuntDirection.Left:
                    trick = TrickType.Superman;
                    break;
                case StuntDirection.Right:
                    trick = TrickType.Split;
                    break;
                case StuntDirection.URight:
                    trick = TrickType.CanCan;
                    break;
                case StuntDirection.DRight:
                    trick = TrickType.Amazon;
                    break;
                case StuntDirection.ULeft:
                    trick = TrickType.Christ;
                    break;
                case StuntDirection.DLeft:
                    trick = TrickType.BreakDance;
                    break;
            }

            return trick;
        }

        /// <summary>
        /// Cancelling first lets repeated steps extend the switch. Steps at 0 and 0.05 s give a
        /// single reset at 0.15 s.
        /// </summary>
        private void ScheduleStepEvent()
        {
            StopScheduleStepEvent();
            this.changeLaneStepEvent = Quavarel.Timer.ScheduleTimeEvent(ResetLaneSwitch, CHANGE_LANE_STEP_TIME);
        }

        private void ScheduleWheelieEvent()
        {
            this.canWheelie = false;
            DoWheelieEvent = true;
            this.wheelieTimeEvent = Quavarel.Timer.ScheduleTimeEvent(ResetWheelie, WHEELIE_TIME);
        }

        /// <summary>
        /// Forwards a global cross-ground boost onto this vehicle's own aggregator.
        /// </summary>
        private void SendStartBoostMessage(CrossGroundBoostArgument param)
        {
            EntityCache.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(param);
        }

        private void StopScheduleStepEvent()
        {
            if (this.changeLaneStepEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(this.changeLaneStepEvent);
            }
        }

        /// <summary>
        /// Used by Dispose. It leaves canWheelie false because no cooldown is rescheduled.
        /// </summary>
        private void StopScheduleWheelieEvent()
        {
            this.canWheelie = false;
            DoWheelie(false);
            Quavarel.Timer.StopTimeEvent(this.wheelieTimeEvent);
        }

        private void SwitchedInputSwipes(bool invertDirection)
        {
            invertSwipeDirection = invertDirection;
        }

        /// <summary>
        /// Clears every pending intent, resets lane sensitivity, and then marks the vehicle crashed
        /// so later input is ignored.
        /// </summary>
        private void VehicleCrashed(CrashDetail crashDetail)
        {
            if (FlipActionComponent != null)
            {
                FlipActionComponent.FlipType = FlipType.None;
            }
            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }
            if (ChangeLaneComponent != null)
            {
                ChangeLaneComponent.Sensitivity = 1f;
                ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            }
            this.crashed = true;
        }

        /// <summary>
        /// Same clearing as VehicleCrashed, then input is allowed again; isInvincible is not read
        /// here.
        /// </summary>
        private void VehicleCrashReset(bool isInvincible)
        {
            if (FlipActionComponent != null)
            {
                FlipActionComponent.FlipType = FlipType.None;
            }

            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }

            if (ChangeLaneComponent != null)
            {
                ChangeLaneComponent.Sensitivity = 1f;
                ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            }
            this.crashed = false;
        }
        #endregion

        /// <summary>
        /// Passes the value straight through with no racing or crash check.
        /// </summary>
        public void SetManualDrift(float value)
        {
            if (SnapToTrackAction != null)
            {
                SnapToTrackAction.ManualSteerAngle = value;
            }
        }
    }
}
