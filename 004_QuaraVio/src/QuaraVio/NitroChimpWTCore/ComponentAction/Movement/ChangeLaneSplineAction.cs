/*
 * Spline-track lane changing: instead of pushing the rigidbody, it steps the vehicle's
 * CurrentLaneOffset across the current lane's scaled radius in SubLaneSeparation increments and
 * publishes a LaneSwitchEvent. The lane list comes lazily from an ITrackController resolved
 * through Quavarel, and the closest lane is picked whenever the current lane is null. Each racing
 * frame runs UpdateLane, UpdateCanChangeVariables and SwitchLane in that order, then refreshes the
 * measured lateral speed. If no lane list is available, the base physics lane change runs instead.
 * Handlers subscribed in LoadElements reset, replace or re-pick the lane, and Dispose must
 * unsubscribe them.
 */
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class ChangeLaneSplineAction : ChangeLaneAction
    {
        /// <summary>
        /// Seconds that must pass after the last bump before the bump cooldown clears.
        /// </summary>
        private const float BUMP_COOLDOWN = 0.1f;
        /// <summary>
        /// Minimum seconds between two offset steps while a lane switch is held.
        /// </summary>
        private const float LANE_SWITCH_COOLDOWN = 0.2f;
        private const float MAIN_LANE_UPDATE_COOLDOWN = 0.2f;

        private bool canSwitchDown;
        private bool canSwitchUp;
        private float lastBumpTime;
        private float lastMainLaneUpdateTime;
        private float switchLaneTime;
        /// <summary>
        /// One flag per lane in the current lane list, created all true on the first racing frame
        /// and overwritten by lane limiter events.
        /// </summary>
        private bool[] enabledLaneState;
        private ITrackController trackController;
        private bool onBumpCooldown;
        /// <summary>
        /// Set when a LaneSwitchEvent is published and cleared only once LaneSwitch returns to
        /// None, so a held switch raises one event and one effect.
        /// </summary>
        private bool recentLaneChange;
        private List<TrackLane> currentSectionsLanes;

        /// <summary>
        /// Cached values computed from the lane index in UpdateCanChangeVariables; they keep their
        /// last value while the lane is unknown or the body is kinematic.
        /// </summary>
        public override bool CanSwitchDown
        {
            get { return this.canSwitchDown; }
        }

        public override bool CanSwitchUp
        {
            get { return this.canSwitchUp; }
        }

        /// <summary>
        /// Re-resolves from the Quavarel container whenever the cached controller is missing or
        /// disposed. It yields null when nothing is registered or when the resolved instance is
        /// already disposed.
        /// </summary>
        public ITrackController TrackController
        {
            get
            {
                if (this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<ITrackController>())
                    {
                        this.trackController = Quavarel.Resolve<ITrackController>();
                        if (this.trackController != null && this.trackController.IsDisposed)
                        {
                            this.trackController = null;
                        }
                    }
                    else
                    {
                        this.trackController = null;
                    }
                }

                return this.trackController;
            }
        }

        #region Implementation of IDisposable

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                // Mirrors the four subscriptions made in LoadElements; leaving one out would let
                // the aggregator keep calling into a disposed action.
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>()
                    .Unsubscribe(VehicleBumped);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<CrossLaneChangeLimiterEvent>()
                    .Unsubscribe(LaneChangeLimiterCrossed);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(VehicleRespawned);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneMainSwitchEvent>().Unsubscribe(OnLaneSwitcherCrossed);
            }

            base.Dispose();
        }

        #endregion

        #region Implementation of IAction

        public override void ExecuteFrameUpdate()
        {
            // Lane logic runs only while racing; outside a race CurrentLateralSpeed is not
            // refreshed either.
            if (this.EntityTarget.IsRacing)
            {
                if (this.currentSectionsLanes == null && this.TrackController != null)
                {
                    this.currentSectionsLanes = this.TrackController.GetLanesVehicle(this.EntityTarget);
                }

                // Without a lane list, the base class's physics-based lane change is used for this
                // frame.
                if (this.currentSectionsLanes == null)
                {
                    base.ExecuteFrameUpdate();
                    return;
                }

                if (this.enabledLaneState == null)
                {
                    this.enabledLaneState = new bool[this.currentSectionsLanes.Count];
                    for (var i = 0; i < this.enabledLaneState.Length; i++)
                    {
                        this.enabledLaneState[i] = true;
                    }
                }

                // Once more than BUMP_COOLDOWN seconds have passed since the last bump, the
                // cooldown ends and the lane is cleared so that UpdateLane re-picks the closest
                // one.
                if (Time.time - this.lastBumpTime > BUMP_COOLDOWN && this.onBumpCooldown)
                {
                    this.onBumpCooldown = false;
                    this.CurrentLane = null;
                }

                // The order matters: UpdateLane sets CurrentLane, which the other two need, and
                // both return early while it is null.
                if (!this.onBumpCooldown)
                {
                    this.UpdateLane();
                    this.UpdateCanChangeVariables();
                    this.SwitchLane();
                }

                // LeanModelAction reads CurrentLateralSpeed to choose its lean direction.
                this.UpdateVehicleLateralSpeed();
            }
        }

        public override bool LoadElements()
        {
            // The base LoadElements is not called, so its defaults are repeated here with an
            // OffroadLanesSplineAction instead of an OffroadLanesAction, and loading always
            // reports success.
            var loaded = true;
            if (loaded)
            {
                this.LimitOffset = 0.05f;
                this.Sensitivity = MAXIMUM_SENSITIVITY;
                this.OffroadAction = new OffroadLanesSplineAction();
                this.EntityTarget.ActionProcessor.AddAction(this.OffroadAction);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe(VehicleBumped);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<CrossLaneChangeLimiterEvent>()
                    .Subscribe(LaneChangeLimiterCrossed);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(VehicleRespawned);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneMainSwitchEvent>().Subscribe(OnLaneSwitcherCrossed);
                // Lanes may still be unavailable at this point; ExecuteFrameUpdate retries on each
                // racing frame.
                if (this.TrackController != null)
                {
                    this.currentSectionsLanes = this.TrackController.GetLanesVehicle(this.EntityTarget);
                }
            }

            return loaded;
        }

        #endregion

        /// <summary>
        /// Keeps the current lane when GetClosestLane finds none.
        /// </summary>
        private void ChooseClosestLane(List<TrackLane> currentSectionsLanes)
        {
            if (currentSectionsLanes != null)
            {
                var closestLane = currentSectionsLanes.GetClosestLane(this.EntityTarget.MyTransform);
                if (closestLane != null)
                {
                    this.CurrentLane = closestLane;
                }
            }
        }

        private void VehicleCrashed(CrashDetail crashDetail)
        {
            this.CurrentLane = null;
            this.EntityTarget.CurrentLaneOffset = Vector3.zero;
        }

        /// <summary>
        /// UpdateLane picks a lane only when CurrentLane is null, so a lane still set at respawn is
        /// kept; the offset is always reset to zero.
        /// </summary>
        private void VehicleRespawned(bool isInvincible)
        {
            this.UpdateLane();
            this.EntityTarget.CurrentLaneOffset = Vector3.zero;
        }

        #region Lane management methods

        /// <summary>
        /// Moves CurrentLaneOffset.x one SubLaneSeparation toward the requested side, clamped to
        /// plus or minus the lane radius scaled at the last waypoint's spline distance. Example:
        /// radius 3, separation 1, offset 0 and LaneUp give -1, and a held request reaches -3 after
        /// two more 0.2 s steps. A fresh LaneUp request at -3 raises no event because switchTrap is
        /// set.
        /// </summary>
        private void SwitchLane()
        {
            if (!this.EntityTarget.MyRigidbody.isKinematic && this.CurrentLane != null &&
                this.LaneSwitch != LaneSwitch.None)
            {
                if (Time.time - this.switchLaneTime > LANE_SWITCH_COOLDOWN)
                {
                    if (this.currentSectionsLanes == null)
                    {
                        this.currentSectionsLanes = this.TrackController.GetLanesVehicle(this.EntityTarget);
                    }

                    if (this.currentSectionsLanes != null)
                    {
                        var currentLane = this.CurrentLane;
                        var laneRaius = currentLane.GetScaledRadius(this.EntityTarget.LastWayPoint.DistanceSplineRaw);
                        var globalOffset = this.EntityTarget.CurrentLaneOffset;
                        var switchTrap = false;
                        switch (this.LaneSwitch)
                        {
                            case LaneSwitch.LaneUp:
                                // Exact comparison with the clamped edge: an offset already at the
                                // edge marks the request as blocked.
                                if (globalOffset.x == -laneRaius)
                                {
                                    switchTrap = true;
                                }

                                globalOffset.x -= this.CurrentLane.SubLaneSeparation;
                                globalOffset.x = Mathf.Clamp(globalOffset.x, -laneRaius, laneRaius);
                                if (!this.recentLaneChange && globalOffset.x >= -laneRaius && !switchTrap)
                                {
                                    this.recentLaneChange = true;
                                    // Direction -1 for LaneUp, matching the negative right axis
                                    // that the base class uses for up.
                                    this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Publish(-1);
                                    this.UpdateLaneChangeEffects(-1.0f);
                                    Debug.DrawRay(this.EntityTarget.MyTransform.position, -this.EntityTarget.MyTransform.right*5, Color.blue, 30.0f);
                                }

                                break;
                            case LaneSwitch.LaneDown:
                                if (globalOffset.x == laneRaius)
                                {
                                    switchTrap = true;
                                }

                                globalOffset.x += this.CurrentLane.SubLaneSeparation;
                                globalOffset.x = Mathf.Clamp(globalOffset.x, -laneRaius, laneRaius);
                                if (!this.recentLaneChange && globalOffset.x <= laneRaius && !switchTrap)
                                {
                                    this.recentLaneChange = true;
                                    this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Publish(1);
                                    this.UpdateLaneChangeEffects(1.0f);
                                    Debug.DrawRay(this.EntityTarget.MyTransform.position, this.EntityTarget.MyTransform.right*5, Color.blue, 30.0f);
                                }

                                break;
                        }

                        // The offset is written back and the cooldown restarts after every step,
                        // even when no event was published.
                        globalOffset.x = Mathf.Clamp(globalOffset.x, -laneRaius, laneRaius);
                        this.EntityTarget.CurrentLaneOffset = globalOffset;
                        this.switchLaneTime = Time.time;
                    }
                }

                if (this.LaneSwitch == LaneSwitch.None)
                {
                    this.recentLaneChange = false;
                }
            }
            else if (this.LaneSwitch == LaneSwitch.None)
            {
                this.recentLaneChange = false;
            }
        }

        /// <summary>
        /// Derives the switch flags from the lane's index in the list. With 3 lanes, index 0 allows
        /// only down, index 2 allows only up, and a lane missing from the list (-1) allows neither.
        /// </summary>
        private void UpdateCanChangeVariables()
        {
            if (!this.EntityTarget.MyRigidbody.isKinematic && this.CurrentLane != null)
            {
                if (this.currentSectionsLanes == null)
                {
                    this.currentSectionsLanes = this.TrackController.GetLanesVehicle(this.EntityTarget);
                }

                if (this.currentSectionsLanes != null)
                {
                    var currentIndex = this.currentSectionsLanes.IndexOf(this.CurrentLane);
                    this.canSwitchDown = currentIndex < this.currentSectionsLanes.Count - 1 && currentIndex > -1;
                    this.canSwitchUp = currentIndex > 0;
                }
            }
        }

        /// <summary>
        /// Clears the lane when no lane list exists. Without a track controller it logs a warning
        /// and deactivates this action.
        /// </summary>
        private void UpdateLane()
        {
            if (this.EntityTarget != null && this.TrackController != null)
            {
                if (this.currentSectionsLanes == null)
                {
                    this.currentSectionsLanes = this.TrackController.GetLanesVehicle(this.EntityTarget);
                }

                if (this.currentSectionsLanes == null)
                {
                    this.CurrentLane = null;
                }
                else if (this.CurrentLane == null)
                {
                    this.ChooseClosestLane(this.currentSectionsLanes);
                }
            }
            else
            {
                Quavarel.LogWarning("SnapTrack: no track controller found.");
                this.IsActive = false;
            }
        }

        #endregion

        #region eventg handler

        private void VehicleBumped()
        {
            this.lastBumpTime = Time.time;
        }

        /// <summary>
        /// Copies flags position by position; lanes beyond the event's array keep their previous
        /// state. Events that arrive before the first racing frame are dropped, because the array
        /// does not exist yet.
        /// </summary>
        private void LaneChangeLimiterCrossed(CrossLaneChangeLimiterArguments args)
        {
            Quavarel.Log("LaneChangeLimiterCrossed");
            if (this.enabledLaneState != null) // this was null sometime
            {
                for (var i = 0; i < this.enabledLaneState.Length; i++)
                {
                    if (i < args.EnabledLanes.Length)
                    {
                        this.enabledLaneState[i] = args.EnabledLanes[i];
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the current lane directly with the switcher's target, bypassing closest-lane
        /// selection.
        /// </summary>
        private void OnLaneSwitcherCrossed(LaneMainSwitchEventArguments args)
        {
            this.CurrentLane = args.TargetTrackLane;
        }
        #endregion


        /// <summary>
        /// Only the player's vehicle plays lane change effects; direction is -1 for up and 1 for
        /// down.
        /// </summary>
        private void UpdateLaneChangeEffects(float direction)
        {
            if (this.EntityTarget.IsPlayer)
            {
                for (int i = 0; i < this.EntityTarget.VehicleConfig.VehicleChangeLaneEffects.Count; i++)
                {
                    this.EntityTarget.VehicleConfig.VehicleChangeLaneEffects[i].PlayEffect(direction);
                }
            }
        }

    }
}
