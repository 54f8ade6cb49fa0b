/*
 * Tilts a vehicle model's pivot transforms sideways to show lane changes and turns. Each frame
 * ExecuteFrameUpdate picks a direction sign from the lateral speed, the ChangeLaneAction request
 * and the lane rotation angle. When that sign changes it restarts an EaseOutBack interpolation
 * toward plus or minus MAX_ANGLE or 0, and Lean writes the eased angle to every pivot found in
 * LoadElements. Race start, restart and countdown events drive a counter that holds a pre-race
 * lean, and a bump forces the interpolation to restart from the current angle.
 */
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Animations;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class LeanModelAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        public const string PIVOT_POINT_ATTACH_NAME = "PivotPoint";
        private const float LEAN_CONSTANT = 2.5f;
        private const float LEAN_MAX_DIFFERENCE = 0.05f;
        /// <summary>
        /// Rotation angle magnitude above which, with no lane switch requested, the turn direction
        /// replaces the lateral-speed direction.
        /// </summary>
        private const float LEAN_TURN_DEADZONE = 0.8f;
        /// <summary>
        /// Rotation angles smaller than this are treated as zero.
        /// </summary>
        private const float LEAN_TURN_CUTOFF_VALUE = 0.001f;
        public const float MAX_ANGLE = 25.0f;
        private float interpolatedAngle;
        private const int ROTATION_BUFFER_SIZE = 6;
        [SerializeField]
        private float interpolateSpeed = 0.3f;
        private List<float> rotationBuffer;
        private float interpolateTimer;
        private float interpolationEnd;
        private float interpolationStart;
        private List<Transform> leanComponents = new List<Transform>();
        private Transform[] leanComponentsTransforms;
        /// <summary>
        /// Sign used in the last frame; a different new sign restarts the interpolation.
        /// </summary>
        private int previousLateralSignDirection;
        /// <summary>
        /// Counts countdown events since the last race start or restart.
        /// </summary>
        private int raceStartCount;

        /// <summary>
        /// Mean of the buffered deltas, or 0 when the buffer is null or empty.
        /// </summary>
        private float AverageRotationDelta
        {
            get
            {
                var averageAngleDelta = 0.0f;

                if (this.rotationBuffer != null && this.rotationBuffer.Count > 0)
                {
                    for (var i = 0; i < this.rotationBuffer.Count; i++)
                    {
                        averageAngleDelta += this.rotationBuffer[i];
                    }

                    averageAngleDelta /= this.rotationBuffer.Count;
                }

                return averageAngleDelta;
            }
        }

        /// <summary>
        /// Source of LaneSwitch; when it is null, the lean follows only the sign of
        /// CurrentLateralSpeed.
        /// </summary>
        public ChangeLaneAction ChangeLaneComponent { get; set; }

        #region Implementation of IDisposable

        public override bool IsDisposable
        {
            get { return true; }
        }

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                this.leanComponents = null;
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(ResetStartCount);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetStartCount);
                Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(IncreaseStartCount);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Unsubscribe(VehicleBumped);
            }

            base.Dispose();
        }

        #endregion

        #region Implementation of IAction

        public override void ExecuteFrameUpdate()
        {
            // AI vehicles are not leaned while racing, and no vehicle is leaned while its driver
            // is hidden.
            if ((this.EntityTarget.IsRacing && !this.EntityTarget.IsPlayer) || !this.EntityTarget.DriverCharacter.IsVisible)
            {
                return;
            }

                var sign = System.Math.Sign(this.EntityTarget.CurrentLateralSpeed);
                var interpolateSpeed = this.interpolateSpeed;
                var rotationAngle = this.EntityTarget.LaneRotationAngles;
                if (Mathf.Abs(rotationAngle) < LEAN_TURN_CUTOFF_VALUE)
                {
                    rotationAngle = 0.0f;
                }
                // Negated so that a positive rotation angle leans toward the negative side.
                var turnSign = System.Math.Sign(rotationAngle)*-1;
                if (this.ChangeLaneComponent != null)
                {
                    // A lane request overrides the measured speed: LaneUp leans positive and
                    // LaneDown negative. With no request, a speed under 0.5 counts as upright.
                    switch (this.ChangeLaneComponent.LaneSwitch)
                    {
                        case LaneSwitch.LaneUp:
                            sign = 1;
                            break;
                        case LaneSwitch.LaneDown:
                            sign = -1;
                            break;
                        case LaneSwitch.None:
                            if (Mathf.Abs(this.EntityTarget.CurrentLateralSpeed) < 0.5)
                            {
                                sign = 0;
                            }
                            break;
                    }

                    // With no lane change requested, a clear turn takes precedence over the
                    // lateral speed, except while falling.
                    if (this.ChangeLaneComponent.LaneSwitch == LaneSwitch.None && Mathf.Abs(rotationAngle) > LEAN_TURN_DEADZONE && !this.EntityTarget.IsFalling)
                    {
                        sign = turnSign;
                    }
                }

                // Example: going from sign 0 to sign 1 restarts from the current angle, say 10,
                // toward 25 with the timer at 0.
                if (sign != this.previousLateralSignDirection)
                {
                    this.interpolateTimer = 0.0f;
                    this.interpolationStart = this.interpolatedAngle;
                    if (sign > 0)
                    {
                        this.interpolationEnd = MAX_ANGLE;

                    }
                    else if (sign < 0)
                    {
                        this.interpolationEnd = -MAX_ANGLE;
                    }
                    else
                    {
                        this.interpolationEnd = 0.0f;
                    }

                }

                // A finished or bump-forced interpolation picks a new target from the current
                // angle and does not lean this frame. While falling the old target is kept, and
                // before the race, with fewer than 3 countdown events, the target is -MAX_ANGLE.
                if (this.interpolateTimer >= 1.0f)
                {
                    this.interpolationStart = this.interpolatedAngle;
                    this.interpolateTimer = 0.0f;
                    if (this.EntityTarget.IsFalling)
                    {
                    }
                    else if (!this.EntityTarget.IsRacing && this.raceStartCount < 3)
                    {
                        this.interpolationEnd = -MAX_ANGLE;

                    }
                    else if (sign > 0)
                    {
                        this.interpolationEnd = MAX_ANGLE;

                    }
                    else if (sign < 0)
                    {
                        this.interpolationEnd = -MAX_ANGLE;
                    }
                    else
                    {
                        this.interpolationEnd = 0.0f;
                        }
                }
                else
                {
                    // The timer is clamped to 1 so the ease ends exactly on interpolationEnd and
                    // the next frame takes the branch above.
                    this.interpolateTimer += Time.deltaTime * interpolateSpeed;
                    this.interpolateTimer = Mathf.Clamp(this.interpolateTimer, 0.0f, 1.0f);
                    this.interpolatedAngle = Interpolation.EaseOutBack(this.interpolationStart, this.interpolationEnd,this.interpolateTimer);
                    this.Lean(this.interpolatedAngle);
                }
                this.previousLateralSignDirection = System.Math.Sign(sign);
                // Outside a lane change, a strong turn is stored as the previous sign even while
                // falling, when sign itself kept the lateral direction.
                if (this.ChangeLaneComponent != null && this.ChangeLaneComponent.LaneSwitch == LaneSwitch.None && Mathf.Abs(rotationAngle) > LEAN_TURN_DEADZONE)
                {
                    this.previousLateralSignDirection = turnSign;
                }
        }

        /// <summary>
        /// Collects every reference point whose Id equals PIVOT_POINT_ATTACH_NAME. When none is
        /// found, no events are subscribed and, because of the short-circuit, base.LoadElements is
        /// never called.
        /// </summary>
        public override bool LoadElements()
        {
            var loaded = false;
            this.rotationBuffer = new List<float>(ROTATION_BUFFER_SIZE);

            for (var i = 0; i < this.EntityTarget.ReferencePoints.Length; i++)
            {
                if (string.Compare(this.EntityTarget.ReferencePoints[i].Id, PIVOT_POINT_ATTACH_NAME) == 0)
                {
                    this.leanComponents.Add(this.EntityTarget.ReferencePoints[i].PointTransform);
                }
            }

            loaded = this.leanComponents.Count > 0;
            this.leanComponentsTransforms = this.leanComponents.ToArray();

            if (loaded)
            {
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(ResetStartCount);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetStartCount);
                Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(IncreaseStartCount);
                this.EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe(VehicleBumped);
            }
            else
            {
                Quavarel.LogWarning("No attachment points found.");
            }

            return loaded && base.LoadElements();
        }

        #endregion

        private void IncreaseStartCount()
        {
            this.raceStartCount++;
        }

        /// <summary>
        /// Scales the eased angle by LEAN_CONSTANT and clamps it to plus or minus MAX_ANGLE: 4
        /// becomes 10, while 12 gives 30 and is clamped to 25. The result is stored in LeanAngle
        /// and replaces only the local z euler angle of each pivot, keeping x and y.
        /// </summary>
        private void Lean(float leanValue)
        {
            var tiltValue = leanValue * LEAN_CONSTANT;
                tiltValue = Mathf.Clamp(tiltValue, -MAX_ANGLE, MAX_ANGLE);
                this.EntityTarget.LeanAngle = tiltValue;
                for (var i = 0; i < this.leanComponentsTransforms.Length; i++)
                {
                    this.leanComponentsTransforms[i].localEulerAngles = new Vector3(
                        this.leanComponentsTransforms[i].localEulerAngles.x,
                        this.leanComponentsTransforms[i].localEulerAngles.y,
                        tiltValue);
                }
        }

        private void ResetStartCount()
        {
            this.raceStartCount = 0;
        }

        /// <summary>
        /// A timer of 1 makes the next frame re-target from the current angle instead of finishing
        /// the current ease.
        /// </summary>
        private void VehicleBumped()
        {
            this.interpolateTimer = 1.0f;
        }
    }
}
