/*
 * Drives a vehicle sideways between lanes from a LaneSwitch request, using the physics body. Each
 * frame ExecuteFrameUpdate first records the vehicle's measured sideways speed. It then turns the
 * request into a signed lateralSpeed, which is zeroed on an upper or lower limit lane, and
 * ExecuteFixedTimeUpdate moves the rigidbody by that speed each physics step. LoadElements must
 * run before the CanSwitch properties are read, because they go through the OffroadLanesAction it
 * creates and registers with the entity's action processor. Nothing moves while the rigidbody is
 * kinematic.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Movement
{
    public class ChangeLaneAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntityFixedTimeAction
    {
        /// <summary>
        /// Upper bound of Sensitivity; the lower bound of 0.1 is fixed in its setter.
        /// </summary>
        public const float MAXIMUM_SENSITIVITY = 1.0f;

        private OffroadLanesAction offroadAction;
        private float sensitivity;
        private float lateralSpeed;

        #region Implementation of IAction

        public override bool IsDisposable
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Blocked while the vehicle is falling, or while OffroadAction reports a lower track-limit
        /// lane that has a destruction timer.
        /// </summary>
        public virtual bool CanSwitchDown
        {
            get { return !this.OffroadAction.InsideLowerTrackLimit && !this.EntityTarget.IsFalling; }
        }

        public virtual bool CanSwitchUp
        {
            get { return !this.OffroadAction.InsideUppderTrackLimit && !this.EntityTarget.IsFalling; }
        }

        /// <summary>
        /// Sideways speed in units per second: TurnSpeed scaled by Sensitivity, so TurnSpeed 8 at
        /// Sensitivity 0.5 gives 4.
        /// </summary>
        public float LaneChangeSpeed
        {
            get
            {
                return this.EntityTarget.TurnSpeed*this.Sensitivity;
            }
        }

        public LaneSwitch LaneSwitch { get; set; }

        public float LimitOffset { get; set; }

        public OffroadLanesAction OffroadAction
        {
            get { return this.offroadAction; }
            protected set { this.offroadAction = value; }
        }

        public float Sensitivity
        {
            get { return this.sensitivity; }
            // Values outside 0.1..1 are clamped, so 3 becomes 1 and 0 becomes 0.1; LaneChangeSpeed
            // therefore cannot reach zero through this setter.
            set { this.sensitivity = Mathf.Clamp(value, 0.1f, MAXIMUM_SENSITIVITY); }
        }

        protected Model.TrackLane CurrentLane
        {
            get { return this.EntityTarget.CurrentLane; }
            set { this.EntityTarget.CurrentLane = value; }
        }


        #region Implementation of IController

        #region Implementation of IDisposable

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                this.OffroadAction = null;
            }

            base.Dispose();
        }

        #endregion

        #region Implementation of IAction

        public override void ExecuteFrameUpdate()
        {
            this.UpdateVehicleLateralSpeed();
            if (!this.EntityTarget.MyRigidbody.isKinematic)
            {
                switch (this.LaneSwitch)
                {
                    // LaneUp moves along the negative local right axis. On an upper limit lane the
                    // request is cancelled and the world x velocity is cleared, leaving y and z as
                    // they were.
                    case LaneSwitch.LaneUp:
                        if (this.EntityTarget.CurrentLane != null && this.EntityTarget.CurrentLane.IsUpperLimit)
                        {
                            Debug.Break();
                            this.lateralSpeed = 0.0f;
                            this.EntityTarget.MyRigidbody.velocity = new Vector3(0.0f,
                                this.EntityTarget.MyRigidbody.velocity.y, this.EntityTarget.MyRigidbody.velocity.z);
                        }
                        else
                        {
                            this.lateralSpeed = -this.LaneChangeSpeed;
                        }

                        break;
                    // LaneDown mirrors LaneUp with a positive speed and stops on a lower limit
                    // lane.
                    case LaneSwitch.LaneDown:
                        if (this.EntityTarget.CurrentLane != null && this.EntityTarget.CurrentLane.IsLowerLimit)
                        {
                            Debug.Break();
                            this.lateralSpeed = 0.0f;
                            this.EntityTarget.MyRigidbody.velocity = new Vector3(0.0f,
                                this.EntityTarget.MyRigidbody.velocity.y, this.EntityTarget.MyRigidbody.velocity.z);
                        }
                        else
                        {
                            this.lateralSpeed = this.LaneChangeSpeed;
                        }

                        break;
                }

                
            }
        }

        public void ExecuteFixedTimeUpdate()
        {
            // Inside a fixed step Time.deltaTime is the fixed timestep, so a lateralSpeed of 10
            // with a 0.02 s step moves the body 0.2 units along its right axis per step.
            if (!this.EntityTarget.MyRigidbody.isKinematic && this.lateralSpeed != 0.0f)
            {
                this.EntityTarget.MyRigidbody.MovePosition(this.EntityTarget.MyTransform.position +
                                                           this.EntityTarget.MyTransform.right*this.lateralSpeed*
                                                           Time.deltaTime);
            }
        }

        public override bool LoadElements()
        {
            var loaded = base.LoadElements();
            if (loaded)
            {
                // Defaults are applied only after the base has loaded; LimitOffset is set here but
                // not read by this class.
                this.LimitOffset = 0.05f;
                this.Sensitivity = MAXIMUM_SENSITIVITY;
                this.OffroadAction = new OffroadLanesAction();
                this.EntityTarget.ActionProcessor.AddAction(this.OffroadAction);
            }

            return loaded;
        }

        #endregion

        #endregion

        /// <summary>
        /// Writes the vehicle's sideways speed into CurrentLateralSpeed from the x component of the
        /// rigidbody velocity in local space. A request then adds a bias of 1 toward its direction
        /// unless the speed is already past 1 that way. Example: local x 0.4 becomes 1.4 with
        /// LaneDown and -0.6 with LaneUp, while 1.5 with LaneDown stays 1.5.
        /// </summary>
        protected void UpdateVehicleLateralSpeed()
        {
            this.EntityTarget.CurrentLateralSpeed = this.EntityTarget.MyTransform.InverseTransformDirection(this.EntityTarget.MyRigidbody.velocity).x;
            switch (this.LaneSwitch)
            {
                case LaneSwitch.LaneUp:
                    if (this.EntityTarget.CurrentLateralSpeed > -(1.0f))
                    {
                        this.EntityTarget.CurrentLateralSpeed -= (1.0f);
                    }
                    break;
                case LaneSwitch.LaneDown:
                    if (this.EntityTarget.CurrentLateralSpeed < (1.0f))
                    {
                        this.EntityTarget.CurrentLateralSpeed += (1.0f);
                    }
                    break;
            }

        }
    }
}
