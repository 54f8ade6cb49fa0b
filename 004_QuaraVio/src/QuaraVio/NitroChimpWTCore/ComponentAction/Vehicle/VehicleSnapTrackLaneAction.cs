/*
 * Keeps a racing vehicle aligned with its track lane and limits its sideways sliding. The
 * per-frame update refreshes the closest lane waypoint on alternating frames, sets angular drag
 * from wheel contact, and handles bump and lane-change timers. The fixed-time update then records
 * the current lane, projects a predicted waypoint ahead along the lane, turns the vehicle toward
 * it, and damps lateral velocity. Bump, lane-switch, crash, restore and race events from the
 * entity and global aggregators feed the timers and reset the waypoints. LoadElements subscribes
 * these handlers and Dispose removes them, so the two must stay paired.
 */
#region using

using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Animations;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class VehicleSnapTrackLaneAction : EntityActionFixedTimeAction<IVehicleActionObject>, IEntityFrameTimeAction
    {
        /// <summary>
        /// Shared by every instance: each load takes the current value as its vehicleIndex and
        /// advances it, wrapping so the values cycle through 0 to 9.
        /// </summary>
        public static int instanceIndex = 0;

        #region Constants

        private const float CLOSEST_WAYPOINT_UPDATE_FREQUENCY_LOWSPEED = 0.05f;
        private const float CLOSEST_WAYPOINT_UPDATE_FREQUENCY_HISPEED = 0.02f;
        private const float CLOSEST_WAYPOINT_UPDATE_FREQUENCY_PLAYER = 0.00f;
        /// <summary>
        /// Seconds after a restore during which lateral velocity is zeroed outright rather than
        /// smoothed.
        /// </summary>
        private float VEHICLE_DRIFT_COOLDOWN_RESTORE_AFTER_CRASH = 1.0f;
        private float closestWaypointUpdateFrequencyAdjustment = 0.0f;

        /// <summary>
        /// Lateral (local x) speed above which CapLateralSpeed starts damping; the lane-change
        /// value replaces it while a lane change is in progress.
        /// </summary>
        private const  float MAX_ALLOWED_LATERAL_SPEED = 3f;
        private const  float MAX_ALLOWED_LATERAL_SPEED_LANE_CHANGE = 0.25f;
        /// <summary>
        /// CapLateralSpeed lerps the smoothing time from MAX down to MIN as the handling stat
        /// rises, so better handling pulls sideways speed to zero faster.
        /// </summary>
        private const  float LATERAL_SPEED_LIMITER_SMOOTH_TIME_MIN = 0.5f;
        private const  float LATERAL_SPEED_LIMITER_SMOOTH_TIME_MAX = 0.8f;
        



        #endregion

        #region Fields

        private float lastDirtEffectChangeSideTime;
        private float lateralVelocityLimiterTime;
        private float lateralSpeedLimiterVelocity;
        private bool capLateralVelocityInstantly;

        private const float MAX_ALLOWED_LATERAL_SPEED_WHEELIE = 0.5f;
        private const float MAX_VEHICLE_SPEED = 120f;
        private const float CHANGE_LANE_AIR_SPEED = 1.2f;
        private const float CHANGE_LANE_GROUND_SPEED = 1.5f;
        private const float LANE_CHANGE_DURATION = 0.25f;
        /// <summary>
        /// Lerped toward MAX_STEERING_STAT by the handling stat to scale the look-ahead distance:
        /// stat 0 gives 1.5, stat 1 gives 1.0.
        /// </summary>
        private const float MIN_STEERING_STAT = 1.5f; //Easier/better steering stat
        private const float MAX_STEERING_STAT = 1f;
        private float closestWaypointLastUpdateTime = 0;
        /// <summary>
        /// Bump cooldown length is lerped between these bounds by the entity's BumpWeakness.
        /// </summary>
        private const float BUMP_COOLDOWN_MIN = 0.1f;
        private const float BUMP_COOLDOWN_MAX = 0.8f;

        private const float RACE_START_COOLDOWN = 0.1f;
        /// <summary>
        /// Angular drag used while airborne or tipped on one wheel; MAX is used whenever the
        /// vehicle is settled.
        /// </summary>
        private const float MIN_ANGULAR_DRAG = 3f;
        private const float MAX_ANGULAR_DRAG = 60f;

        #endregion

        #region Event Handler

        /// <summary>
        /// Time of the last VehicleRestoreCrashEvent, compared against
        /// VEHICLE_DRIFT_COOLDOWN_RESTORE_AFTER_CRASH.
        /// </summary>
        private float vehicleRestoreTime;
        #endregion

        #region Properties

        public float DistanceAlongPath { get; set; }

        public override bool IsDisposable
        {
            get { return true; }
        }

        public bool IsLoop { get; set; }

        public float InterpolationSpeedRotation { get; set; }

        public float InterpolationFactor { get; set; }

        public float ManualSteerAngle { get; set; }

        public float RotationAngles
        {
            // Forwards to the entity, so the value lives on the vehicle rather than on this
            // action.
            get { return this.EntityTarget.LaneRotationAngles; }
            set { this.EntityTarget.LaneRotationAngles = value; }
        }

        public TrackLoopController TrackController
        {
            get { return TrackLoopController.Instance; }
        }

        private float turnTime = 0.1f;
        private float unlimitedSpeedCap = 65f;
        public float TurnTime
        {
            get { return this.turnTime; }
            // Negative values are clamped to zero.
            set { this.turnTime = Mathf.Max(0, value); }
        }

        /// <summary>
        /// Point ahead on the lane that SetRotation2 turns the vehicle toward; RaceRestart sets it
        /// to WayPoint.Empty.
        /// </summary>
        protected WayPoint PredictionWaypoint { get; set; }

        public ChangeLaneAction ChangeLaneComponent { get; set; }

        #endregion
        #region Methods

        #region IDisposable

        public override void Dispose()
        {
            if (!Disposed)
            {
                // Removes the same six handlers LoadElements subscribes; the Disposed guard keeps
                // a second call from unsubscribing again.
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Unsubscribe(VehicleBumped);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Unsubscribe(LaneChanged);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(this.VehicleCrashed);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.RestoreVehicle);
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(this.RaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.RaceRestart);

                this.lastTrackLane = null;
            }

            base.Dispose();
        }

        #endregion



        public override void ExecuteFixedTimeUpdate()
        {
            UpdatePositionAndOrientation();
        }

        private void UpdatePositionAndOrientation()
        {
            // Runs only while racing with a non-kinematic body. The order matters: the lane is
            // recorded first, then rotation reads lastTrackLane, then lateral capping uses the
            // freshly set orientation.
            if (EntityTarget.IsRacing && !EntityTarget.MyRigidbody.isKinematic)
            {
                this.UpdateVehiclePosition();

                if (this.lastTrackLane != null)
                {
                    this.SetRotation(this.lastTrackLane, this.EntityTarget.MyTransform);
                }

                CapLateralSpeed();
            }
        }

        public void ExecuteFrameUpdate()
        {
            // frameCounter cycles 0 to 9 and, together with the vehicle's array index, decides
            // which frames refresh the closest waypoint.
            if (frameCounter > 9)
            {
                frameCounter = 0;
            }

            int i;
            if (!EntityTarget.IsRacing)
            {
                // When not racing and kinematic, all turning effects are stopped so none keep
                // playing on a parked vehicle.
                if (EntityTarget.MyRigidbody.isKinematic)
                {
                    for (i = 0; i < EntityTarget.VehicleConfig.VehicleTurningEffects.Count; i++)
                    {
                        EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopFrontEffect();
                        EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopBackEffect();
                    }
                }
                return;
            }

            if (EntityTarget.MyRigidbody.isKinematic)
            {
                return;
            }

            // For the player, lateral capping is instant only while the U key is held;
            // CapLateralSpeed forces it on for AI anyway.
            capLateralVelocityInstantly = Input.GetKey((KeyCode.U));

            //Player always update needed waypoints
            if (EntityTarget.IsPlayer)
            {
                // Players refresh the predicted waypoint on every fixed update (cooldown 0); AI
                // wait 0.1 s between refreshes.
                waypointUpdateCooldown = waypointUpdateCooldownPlayer;
            }
            else
            {
                waypointUpdateCooldown = waypointUpdateCooldownAI;
            }

            var updateFrequency = CLOSEST_WAYPOINT_UPDATE_FREQUENCY_LOWSPEED;
            if (EntityTarget.CurrentSpeed >= 80f)
            {
                updateFrequency = CLOSEST_WAYPOINT_UPDATE_FREQUENCY_HISPEED;
            }

            if (EntityTarget.IsPlayer)
            {
                updateFrequency = CLOSEST_WAYPOINT_UPDATE_FREQUENCY_PLAYER;
            }
            else
            {
                updateFrequency += closestWaypointUpdateFrequencyAdjustment;
            }

            // The bump cooldown ends once finalBumpCooldown seconds have passed since
            // VehicleBumped.
            if (onBumpCooldown && ((Time.time - lastBumpTime) > finalBumpCooldown))
            {
                onBumpCooldown = false;
            }

            // A lane change counts as in progress for LANE_CHANGE_DURATION (0.25 s), which
            // tightens the lateral speed limit in CapLateralSpeed.
            if (laneChangeInProgress && ((Time.time - lastLaneChangeTime) > LANE_CHANGE_DURATION))
            {
                laneChangeInProgress = false;
            }

            bool enableClosestWaypointChange = false;

            // Even-indexed vehicles refresh on even frames and odd-indexed ones on odd frames, so
            // each vehicle searches for its closest waypoint every other frame and only half the
            // field searches in any one frame.
            if ((EntityTarget.IndexInVehicleArray % 2) == 0)
            {
                if ((frameCounter % 2) == 0)
                {
                    enableClosestWaypointChange = true;
                }
            }
            else
            {
                if ((frameCounter % 2) != 0)
                {
                    enableClosestWaypointChange = true;
                }
            }


            if (enableClosestWaypointChange && (EntityTarget != null && EntityTarget.CurrentLane != null))
            {
                closestWaypointLastUpdateTime = Time.time;

                var targetPosition = EntityTarget.MyTransform.position;
                var targetPositionGround = targetPosition;

                // With both wheels off the ground but ground detected below, the search uses the
                // ground hit point instead of the airborne position, so the waypoint found matches
                // the track beneath the vehicle.
                if (!EntityTarget.BackWheelGrounded &&
                    !EntityTarget.FrontWheelGrounded &&
                    EntityTarget.GroundDetected)
                {
                    targetPositionGround = EntityTarget.GroundHitInfo.point;
                }

                this.closestWayPoint = EntityTarget.CurrentLane.GetClosestWayPoint(targetPositionGround,
                    EntityTarget.CurrentLaneOffset);

                // The closest waypoint also becomes the checkpoint, and SetRotation later copies
                // it into LastWayPoint for prediction.
                EntityTarget.LastCheckPoint = this.closestWayPoint;
            }

            // Low drag and a cap of 11 on angular velocity apply when airborne more than 3 units
            // up, or when only one wheel touches and the ground angle exceeds 5 degrees, letting
            // the body rotate freely. Otherwise drag goes back to 60; maxAngularVelocity is not
            // reset in that branch.
            if ((!EntityTarget.FrontWheelGrounded && !EntityTarget.BackWheelGrounded && EntityTarget.DistanceToGround > 3f) ||
                (EntityTarget.FrontWheelGrounded && !EntityTarget.BackWheelGrounded && Mathf.Abs(EntityTarget.AngleGround) > 5f) ||
                (!EntityTarget.FrontWheelGrounded && EntityTarget.BackWheelGrounded && Mathf.Abs(EntityTarget.AngleGround) > 5f))
            {
                EntityTarget.MyRigidbody.angularDrag = MIN_ANGULAR_DRAG;
                EntityTarget.MyRigidbody.maxAngularVelocity = 11;
            }
            else
            {
                EntityTarget.MyRigidbody.angularDrag = MAX_ANGULAR_DRAG;
            }

            frameCounter++;
        }

        private void UpdateSteerDirtEffects(float angle)
        {

            int i;

            if (!EntityTarget.IsRacing || EntityTarget.MyRigidbody.isKinematic)
            {
                for (i = 0; i < EntityTarget.VehicleConfig.VehicleTurningEffects.Count; i++)
                {
                    EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopFrontEffect();
                    EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopBackEffect();
                }
                return;
            }

            // Starts from MAX_ANGULAR_DRAG (60) as a fixed effect angle. The sign flip acts on
            // this running value, so with positive lateral speed the first effect rotates by 60,
            // the second by -60, and so on.
            float calculatedAngle = MAX_ANGULAR_DRAG;
            for (i = 0; i < EntityTarget.VehicleConfig.VehicleTurningEffects.Count; i++)
            {

                if (EntityTarget.MyRigidbody.isKinematic || !EntityTarget.IsRacing)
                {
                    EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopFrontEffect();
                    EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopBackEffect();
                }
                else
                {
                    if (EntityTarget.CurrentLateralSpeed > 0f)
                    {
                        calculatedAngle *= -1f;
                    }

                    EntityTarget.VehicleConfig.VehicleTurningEffects[i].RotateEffects(-calculatedAngle);


                    // Back and front dirt play only for the player, and only when that wheel is
                    // grounded and the turn exceeds 1 degree or the vehicle is drifting. For AI
                    // these checks never play an effect and only stop it when the condition fails.
                    if (EntityTarget.BackWheelGrounded && ((Mathf.Abs(angle) > 1.0f) || isDrifting))
                    {
                        if (EntityTarget.IsPlayer)
                        {
                            EntityTarget.VehicleConfig.VehicleTurningEffects[i].PlayBackEffect();
                        }
                    }
                    else
                    {
                        EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopBackEffect();
                    }

                    if (EntityTarget.FrontWheelGrounded && ((Mathf.Abs(angle) > 1.0f) || isDrifting))
                    {
                        if (EntityTarget.IsPlayer)
                        {
                            EntityTarget.VehicleConfig.VehicleTurningEffects[i].PlayFrontEffect();
                        }
                    }
                    else
                    {
                        EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopFrontEffect();
                    }

                }
            }
        }

        public override bool LoadElements()
        {
            this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe(VehicleBumped);
            this.EntityCache.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Subscribe(LaneChanged);
            this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(this.VehicleCrashed);
            this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.RestoreVehicle);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(this.RaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.RaceRestart);

            // IsLoop is read once at load, so changing the track controller's loop setting later
            // does not reach this action.
            this.IsLoop = this.TrackController != null && this.TrackController.IsLoop;

            // vehicleIndex gets the shared counter's current value before it advances; after the
            // ninth load the counter wraps back to 0.
            this.vehicleIndex = instanceIndex++;

            if (instanceIndex > 9)
            {
                instanceIndex = 0;
            }

            return base.LoadElements();
        }

        private void SetRotation(TrackLane closestLane, Transform vehicleTransform)
        {
            if (closestLane != null && vehicleTransform != null)
            {
                // Rotation needs both a spline and a closest waypoint; after RaceRestart nothing
                // turns until ExecuteFrameUpdate finds a new closest waypoint.
                if (closestLane.Spline != null &&
                    this.closestWayPoint != WayPoint.Empty)
                {
                    if (!IsLoop)
                    {
                        // On non-loop tracks the closest waypoint's direction is forced to world
                        // forward before it is stored as LastWayPoint.
                        closestWayPoint.Direction = Vector3.forward;
                    }

                    EntityTarget.LastWayPoint = this.closestWayPoint;

                    UpdateVehiclePredictedWaypoint();

                    if (this.PredictionWaypoint != WayPoint.Empty)
                    {
                        SetRotation2(this.PredictionWaypoint);
                    }
                }
            }
        }

        /// <summary>
        /// SetRotation2
        /// Get Orientation based on next waypoints
        /// </summary>
        /// <param name="nextWaypoint"> Next waypoint from the current position fo the vehicle based on speed*directions and distance ahead</param>
        private void SetRotation2(WayPoint nextWaypoint)
        {
            // A zero waypoint direction skips rotation entirely for this step.
            var wayPointDirection = nextWaypoint.Direction;
            if (wayPointDirection != Vector3.zero)
            {
                var rotation = EntityTarget.MyTransform.rotation;

                //Calcul the final rotation //remove position tha has no effect on the rotation
                var waypointPoint = nextWaypoint.Point;
                // Heights are dropped from both points so the target direction lies in the
                // horizontal plane and slopes do not tilt the yaw.
                waypointPoint.y = 0f;
                var eulerAngles = rotation.eulerAngles;

                var worldPosition = EntityTarget.MyTransform.position;
                worldPosition.y = 0f;

                var targetDir = waypointPoint - worldPosition;
                targetDir.Normalize();
                var soonXDir = EntityTarget.MyTransform.forward;
                soonXDir.y = 0f;

                this.EntityTarget.SteeringDirection = targetDir;
                // The signed angle from the flattened forward to the target direction, about world
                // up, becomes the entity's steer angle.
                this.EntityTarget.SteerAngle = Angle.AngleSign(soonXDir, this.EntityTarget.SteeringDirection, Vector3.up);


                Vector3 angles = UtilityFunctions.GetPitchYawRollDeg(EntityTarget.MyTransform.rotation);
                // The current pitch is kept and applied after the look rotation, so only heading
                // and the up vector change.
                var  pitch =  Quaternion.AngleAxis(angles.x, Vector3.right);
                var lookRotation = Quaternion.identity;
                var finalRot = Quaternion.identity;
                // During a bump cooldown the vehicle keeps facing the last direction from before
                // the bump instead of the new target; `up` is the ground normal stored by
                // UpdateVehiclePredictedWaypoint.
                if (onBumpCooldown)
                {
                    lookRotation = Quaternion.LookRotation(lastWayPointDirection, up);
                }
                else
                {
                    lookRotation = Quaternion.LookRotation(targetDir, up);
                    lastWayPointDirection = targetDir;
                }
                finalRot = lookRotation  * pitch;
                var rotationDif = Quaternion.Angle(EntityTarget.MyTransform.rotation, finalRot);
                 
                // Rotations needing 90 degrees or more are ignored for this step. Above 45 degrees
                // InterpolationSpeedRotation is tripled on the stored property, so it compounds
                // over successive steps.
                if (Mathf.Abs(rotationDif) < 90f)
                {
                    if (Mathf.Abs(rotationDif) > 45f)
                    {
                        InterpolationSpeedRotation *= 3;
                    }
                    UpdateSteerDirtEffects(rotationDif);


					// The target rotation is applied directly rather than blended.
					var smoothRot = finalRot;

                    //Update the rotation
                    EntityTarget.MyTransform.rotation = smoothRot;
                }
            }
        }

        private void CapLateralSpeed()
        {
            if (!EntityTarget.MyRigidbody.isKinematic)
            {
                // Velocity in local space: x is sideways speed relative to the vehicle's heading.
                Vector3 localVel = EntityTarget.MyTransform.InverseTransformDirection(EntityTarget.MyRigidbody.velocity);

                float allowedSpeed = MAX_ALLOWED_LATERAL_SPEED;
                if (this.laneChangeInProgress)
                {
                    allowedSpeed = MAX_ALLOWED_LATERAL_SPEED_LANE_CHANGE;
                }

                // Capping is skipped during a bump cooldown so the bump's sideways push is not
                // cancelled; exceeding the limit otherwise marks the vehicle as drifting.
                if (Mathf.Abs(localVel.x) > allowedSpeed && !onBumpCooldown)
                {
                    isDrifting = true;
                    var localVelCopy = localVel;

                    if (!EntityTarget.IsPlayer)
                    {
                        this.capLateralVelocityInstantly = true; //Make sure AI dont drift very much
                    }

                    if (this.capLateralVelocityInstantly)
                    {
                        localVelCopy.x = 0f;
                    }
                    else
                    {
                        var normalizedStatValue = EntityTarget.MotoParts.HandlingParameter.NextSecondaryParameterValue;
                        // Example: handling stat 0.5 gives a smoothing time of 0.65 s.
                        lateralVelocityLimiterTime = Mathf.Lerp(LATERAL_SPEED_LIMITER_SMOOTH_TIME_MAX, LATERAL_SPEED_LIMITER_SMOOTH_TIME_MIN, normalizedStatValue);
                        bool allowMore = false;
                        if (EntityTarget.IsPlayer)
                        {
                            var angleDeg = EntityTarget.LeanAngle;
                            // Lean is scaled so 25 degrees maps to full orientation, clamped to
                            // the range -1 to 1.
                            var orientation = (angleDeg != 0) ? angleDeg / 25f : 0;

                            // Clamp [0:+] to 1f and [-:0] to -1f 
                            orientation = Mathf.Clamp(orientation, -1f, 1);

                            //Accelerometer side to side tilt is Opposite player controls. Player controls always controls orientation
                            orientation *= -1;

                            var handeling = 0.3f;
                            var acc = Input.acceleration;
                            var accelerometerValueX = acc.x * 2;

                            // Tilt counts when the doubled accelerometer x has the same sign as
                            // the inverted lean and exceeds 0.3; tilt or either turbo lets the
                            // player drift more.
                            if (Mathf.Sign(accelerometerValueX) == Mathf.Sign(orientation) && Mathf.Abs(accelerometerValueX) > handeling)
                            {
                                allowMore = true;
                            }

                            if (EntityTarget.IsTurboOn || EntityTarget.IsChilliTurboOn)
                            {
                                allowMore = true;
                            }
                        }

                        // Multiplier 0 (extra drift allowed or lane change) cuts the smoothing
                        // time to zero, the fastest pull toward zero lateral speed; otherwise it
                        // is 1.5. Above 20 units of sideways speed it is quartered. Example: stat
                        // 0.5 and no tilt give 0.65 × 1.5 = 0.975 s, or 0.24375 s when sliding
                        // faster than 20.
                        float allowMoreMultiplier = 1.0f;
                        if (allowMore || this.laneChangeInProgress)
                        {
                            allowMoreMultiplier = 0f;
                        }
                        else
                        {
                            allowMoreMultiplier = 1.5f;
						}

						if(Mathf.Abs(localVelCopy.x) > 20f)
						{
							allowMoreMultiplier *= 0.25f;
						}

                        lateralVelocityLimiterTime = lateralVelocityLimiterTime * allowMoreMultiplier;
                    }



					// Within the restore window after a crash, lateral speed is zeroed outright;
					// afterwards it is damped with SmoothDamp, whose velocity state persists
					// between calls in lateralSpeedLimiterVelocity.
					if(Time.time - vehicleRestoreTime >= (VEHICLE_DRIFT_COOLDOWN_RESTORE_AFTER_CRASH))
					{
						localVelCopy.x = Mathf.SmoothDamp(localVelCopy.x, 0f, ref lateralSpeedLimiterVelocity, lateralVelocityLimiterTime);
					}
					else
					{
						localVelCopy.x = 0;
					}
					EntityTarget.MyRigidbody.velocity = EntityTarget.MyTransform.TransformDirection(localVelCopy);
                }
                else if (!onBumpCooldown)
                {
                    isDrifting = false;
                }
            }
        }

        private void UpdateVehiclePosition()
        {
            if (EntityTarget != null && EntityTarget.CurrentLane != null)
            {
                // Switching to a different lane zeroes the last prediction time, so the next fixed
                // update recomputes the predicted waypoint without waiting out the cooldown.
                if (this.lastTrackLane != EntityTarget.CurrentLane)
                {
                    this.lastWaypointUpdate = 0;
                }
                this.lastTrackLane = EntityTarget.CurrentLane;
            }
        }

        private void UpdateVehiclePredictedWaypoint()
        {
            // Throttled by waypointUpdateCooldown, which is set per frame for player or AI.
            if (Time.time - this.lastWaypointUpdate > this.waypointUpdateCooldown)
            {
                this.lastWaypointUpdate = Time.time;

                if (EntityTarget.CurrentLane != null)
                {
                    var maxSpeed = MAX_VEHICLE_SPEED;
                    // Speed is normalized against 120 and clamped to 0–1, then maps the look-ahead
                    // distance between minSpeedToConsider and maxSpeedToConsider.
                    var normalizedSpeed = Mathf.Clamp01(EntityTarget.CurrentSpeed / maxSpeed);
                    var distanceAheadValue = Interpolation.Linear(this.minSpeedToConsider, this.maxSpeedToConsider, normalizedSpeed);

                    var groundMultiplier = 1.0f;
                    // Look-ahead grows with height above ground: 4 units up gives 1 + 4 × 0.05 =
                    // 1.2. It is applied only with a lane-change component present while falling
                    // or at least 2 units up.
                    var heightPenalty = (1 + EntityTarget.DistanceToGround * CLOSEST_WAYPOINT_UPDATE_FREQUENCY_LOWSPEED);


                    if (ChangeLaneComponent != null)
                    {
                        if (!EntityTarget.IsFalling && EntityTarget.DistanceToGround < 2f)
                        {
                            switch (ChangeLaneComponent.LaneSwitch)
                            {
                                // groundMultiplier is 1, so lane switches up or down currently
                                // leave the distance unchanged.
                                case LaneSwitch.LaneUp:
                                    {
                                        distanceAheadValue *= groundMultiplier;
                                    }
                                    break;
                                case LaneSwitch.LaneDown:
                                    {
                                        distanceAheadValue *= groundMultiplier;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            distanceAheadValue *= heightPenalty;
                        }
                    }

                    var handlingMultiplier = Mathf.Lerp(MIN_STEERING_STAT, MAX_STEERING_STAT, this.EntityTarget.MotoParts.HandlingParameter.NextSecondaryParameterValue);
                    distanceAheadValue *= handlingMultiplier;
                    var adjustment = distanceAheadValue;

                    var lastWayPoint = EntityTarget.LastWayPoint;
                    if (lastWayPoint == WayPoint.Empty)
                    {
                        Debug.Break();
                    }
                    else
                    {
                        // Stores the ground normal used as the up vector both for the sideways
                        // offset below and for the look rotation in SetRotation2.
                        this.up = EntityTarget.GroundHitInfo.normal;
                        var currentDistance = closestWayPoint.PercenteOnSpline;
                        this.currentDistancePercentage = currentDistance;

                        // The closest waypoint's fraction along the spline times the lane length
                        // gives the distance travelled. The look-ahead is added to it, plus 2 more
                        // units during a bump cooldown.
                        DistanceAlongPath = currentDistance * EntityTarget.CurrentLane.Length;
                        var distanceAhead = DistanceAlongPath + adjustment;
                        if (this.onBumpCooldown)
                        {
                            distanceAhead += 2;
                        }
                        var percentage = distanceAhead / EntityTarget.CurrentLane.Length;


                        //get Vector3 of the predicted waypoint
                        var predictedWaypointSpace = EntityTarget.CurrentLane.DistanceToMapPoint(distanceAhead);

                        var predictedWaypoint = new WayPoint
                        {
                            DistanceSpline = distanceAhead,
                            Point = predictedWaypointSpace,
                            Index = -1,
                            OriginalSpline = lastWayPoint.OriginalSpline,
                            Data = lastWayPoint.Data,
                            Direction = Vector3.Normalize(predictedWaypointSpace - lastWayPoint.Point),
                            PercenteOnSpline = distanceAhead / EntityTarget.CurrentLane.Length,
                        };
                        TrackLane traceLane = EntityTarget.CurrentLane;
                        var lastPoint = EntityTarget.LastWayPoint;
                        // The lateral lane offset is clamped to the lane's scaled radius at the
                        // last waypoint and written back to the entity, keeping the vehicle within
                        // that width.
                        var curveRadius = traceLane.GetScaledRadius(lastPoint.DistanceSplineRaw);
                        var curvedOffset = EntityTarget.CurrentLaneOffset;
                        curvedOffset.x = Mathf.Clamp(curvedOffset.x, -curveRadius, curveRadius);
                        EntityTarget.CurrentLaneOffset = curvedOffset;

                        //offset = +dir to offset direction
                        var upVector = Vector3.up;

                        upVector = up;
                        // Crossing the travel direction with the ground normal gives a sideways
                        // axis; the predicted point moves along it by the lateral offset so the
                        // vehicle targets its own line, not the lane centre.
                        var dir = -Vector3.Cross(predictedWaypoint.Direction.normalized, upVector);

                        predictedWaypoint.Point = predictedWaypoint.Point + dir.normalized * EntityTarget.CurrentLaneOffset.x;
                        if (predictedWaypoint != WayPoint.Empty)
                        {
                            this.PredictionWaypoint = predictedWaypoint;
                        }
                    }
                }
                else
                {
                    // With no current lane, LastWayPoint is cleared; SetRotation still needs a
                    // closest waypoint before it uses it again.
                    EntityTarget.LastWayPoint = WayPoint.Empty;
                }
            }
        }

        private void VehicleBumped()
        {
            lastBumpTime = Time.time;
            onBumpCooldown = true;
            // Mathf.Lerp clamps its factor, so BumpWeakness 0.5 gives a 0.45 s cooldown and values
            // outside 0–1 stay within 0.1–0.8 s.
            finalBumpCooldown = Mathf.Lerp(BUMP_COOLDOWN_MIN, BUMP_COOLDOWN_MAX, EntityTarget.BumpWeakness);
        }

        private float lastLaneChangeTime;
        private int laneChangeDirection;
        private const float MIN_CHANGE_LANE_FORCE = 0f;
        private const float MAX_CHANGE_LANE_FORCE = 1000f;

        private void LaneChanged(int laneChangeDir)
        {
            laneChangeDirection = laneChangeDir;
            laneChangeInProgress = true;
            lastLaneChangeTime = Time.time;


            // The sideways push applies only above speed 30 and with a handling stat of at least
            // 0.2. Force is lerped 0–1000 by the stat (0.5 gives 500), multiplied by the direction
            // passed in, and applied in local x as an acceleration, so mass does not matter.
            if (EntityTarget.CurrentSpeed > 30f)
            {
                var temp = 0f;
                var force = 0f;

                if (EntityTarget.MotoParts.HandlingParameter.NextSecondaryParameterValue >= 0.2f)
                {
                    force = Mathf.Lerp(MIN_CHANGE_LANE_FORCE, MAX_CHANGE_LANE_FORCE, EntityTarget.MotoParts.HandlingParameter.NextSecondaryParameterValue);
                }
                if (force > 0f)
                {
                    Vector3 forceVector = new Vector3(force * laneChangeDirection, temp, 0);
                    EntityTarget.MyRigidbody.AddRelativeForce(forceVector, ForceMode.Acceleration);
                }
            }
        }



        private void VehicleCrashed(CrashDetail detail)
        {
			// Clearing the SmoothDamp velocity as well keeps old damping momentum from carrying
			// into the next drift cap after the crash.
			EntityTarget.MyRigidbody.velocity = Vector3.zero;
			lateralSpeedLimiterVelocity = 0;

            EntityTarget.CurrentLateralSpeed = 0;
			for (int i = 0; i < EntityTarget.VehicleConfig.VehicleTurningEffects.Count; i++)
            {
                EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopFrontEffect();
                EntityTarget.VehicleConfig.VehicleTurningEffects[i].StopBackEffect();
            }
		}

        private void RestoreVehicle(bool invinsible)
        {
            // CapLateralSpeed compares against this time to zero lateral speed for one second
            // after the restore.
            this.vehicleRestoreTime = Time.time;
        }

        #endregion
        private void RaceStart()
        {
        }

        private void RaceRestart()
        {
            // Clearing every waypoint makes SetRotation skip until ExecuteFrameUpdate finds a
            // fresh closest waypoint on the restarted track.
            this.closestWayPoint = WayPoint.Empty;
            this.PredictionWaypoint = WayPoint.Empty;
            EntityTarget.LastCheckPoint = WayPoint.Empty;
            EntityTarget.LastWayPoint = WayPoint.Empty;
        }
        #region private fields

        private bool disableTemp = false;
        /// <summary>
        /// Starts at the minimum so a cooldown check made before any bump uses the shortest window.
        /// </summary>
        private float finalBumpCooldown = BUMP_COOLDOWN_MIN;
        private float minSpeedToConsider = 10.0f;
        private float maxSpeedToConsider = 17f;
        private float minRotationSpeedToConsider = 180.0f;
        private float maxRotationSpeedToConsider = 180.0f;
        private float predictionTime = 1.5f;

        private bool isDrifting;
        private WayPoint closestWayPoint = WayPoint.Empty;
        private float lastWaypointUpdate = 0.0f;
        private TrackLane lastTrackLane;
        private TrackLoopController trackController;

        private bool laneChangeInProgress = false;
        private bool onBumpCooldown = false;
        private float lastBumpTime;
        private float waypointUpdateCooldown = 0.0f;
        private const float waypointUpdateCooldownPlayer = 0.00f;
        private const float waypointUpdateCooldownAI = 0.10f;

		/// <summary>
		/// Heading kept from the last unbumped rotation step, reused while a bump cooldown runs.
		/// </summary>
		private Vector3 lastWayPointDirection;
		private Vector3 up;

		#endregion
		private int vehicleIndex;
        private int frameCounter;
        private float currentDistancePercentage;
    }
}
