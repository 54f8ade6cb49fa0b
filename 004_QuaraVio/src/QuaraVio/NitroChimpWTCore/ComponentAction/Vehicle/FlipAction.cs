/*
 * Adds flip torque to an airborne vehicle and tracks back and front flips for trick events.
 * ExecuteFrameUpdate reads FlipType and the vehicle's ground state to pick a torque in the torque
 * field; ExecuteFixedTimeUpdate then either applies that torque to the rigidbody or, when it is
 * zero, slerps the vehicle back toward level with AutoCorrect. BackFlipTorque and FrontFlipTorque
 * share the Doing and Notify flags, which mark a flip's start, its single completion event and its
 * end. Touching the ground clears the flip request and all four flags.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class FlipAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntityFixedTimeAction
    {
        #region Constants

        public const float MIN_GROUND_DISTANCE_COMPLETE = 6.5f;
        public const float AUTOCORRECT_MIN_DISTANCE = float.PositiveInfinity;
        public const float FLIP_COMPLETED_ANGLE = 340;
        public const float MIN_GROUND_DISTANCE = 5;
        public const float MIN_GROUND_DISTANCE_AUTO_CORRECT_FLIP = 5;
        public const float TORQUE_FLIP = -50;

        public const float MAX_FLIP_SPEED = 10;
        #endregion

        private float reflex;
        /// <summary>
        /// Set by ExecuteFrameUpdate and read by ExecuteFixedTimeUpdate. Zero means no flip input,
        /// and the fixed step then runs AutoCorrect instead.
        /// </summary>
        private float torque;

        private float autocorrectConstant = 1;

        #region Properties

        public override bool IsDisposable { get { return true; } }

        public float Reflex
        {
            get { return reflex; }
            set { reflex = value; }
        }

        /// <summary>
        /// The flip that was asked for. ExecuteFrameUpdate sets it back to None once either wheel
        /// is grounded or the vehicle is no higher than MIN_GROUND_DISTANCE, so a request lasts
        /// only one airborne stretch.
        /// </summary>
        public FlipType FlipType
        {
            get;
            set;
        }

        public bool DoingBackFlip
        {
            get;
            private set;
        }

        public bool DoingFrontFlip
        {
            get;
            private set;
        }

        /// <summary>
        /// Set when a flip starts and cleared once its completion event is published, so the event
        /// goes out at most once per flip.
        /// </summary>
        public bool NotifyFrontFlip
        {
            get;
            private set;
        }

        public bool NotifyBackFlip
        {
            get;
            private set;
        }
        
        public float TorqueFlip
        {
            get
            {
                float maxSpeed = MAX_FLIP_SPEED;
                // -50 * (0.25 * 10 + 1) = -50 * 3.5 = -175. BackFlipTorque returns this value and
                // FrontFlipTorque returns +175.
                return TORQUE_FLIP * ((0.25f * maxSpeed) + 1);
            }
        }
        #endregion

        #region private methods
        public void AutoCorrect(float minDistance)
        {
            if (EntityTarget.GroundDetected)
            {
                Vector3 pivotAxis = EntityTarget.MyTransform.right;
                // Signed angle between world up and the normal of the last ground hit. When the
                // vehicle is grounded, GroundDetectorAction forces that normal to up, which makes
                // the angle zero.
                float difAngle = Angle.AngleSign(Vector3.up, EntityTarget.GroundHitInfo.normal, Vector3.left);
                {
                    Quaternion mySteeringRot = Quaternion.LookRotation(EntityTarget.SteeringDirection, EntityTarget.MyTransform.up);
                    {
                        // Faces the steering direction, then tilts by the ground-slope angle
                        // around the vehicle's right axis so the vehicle matches the slope below
                        // it.
                        Quaternion goalRot = Quaternion.AngleAxis(difAngle, pivotAxis) * mySteeringRot;
                        // Each step covers fixedDeltaTime * 5 of the remaining rotation. With a
                        // 0.02 s step that is 10 percent, so the vehicle settles gradually rather
                        // than snapping.
                        EntityTarget.MyTransform.rotation = Quaternion.Slerp(EntityTarget.MyTransform.rotation, goalRot, Time.fixedDeltaTime * 5);
                    }
                }
            }
        }

        public override bool LoadElements()
        {
            // Caps spin at 7.5 rad/s, which limits how fast the repeated flip torque can rotate
            // the vehicle.
            EntityTarget.MyRigidbody.maxAngularVelocity = 7.5f;
            return base.LoadElements();
        }

        public override void ExecuteFrameUpdate()
        {
            // Flip torque is chosen only when both wheels are off the ground and the vehicle is
            // more than 5 units up. Any other case resets the flip state.
            if (!EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded && EntityTarget.DistanceToGround > MIN_GROUND_DISTANCE)
            {
                torque = 0;

                switch (FlipType)
                {
                    case FlipType.Back :
                        torque = BackFlipTorque();
                        break;
                    case FlipType.Front :
                        torque = FrontFlipTorque();
                        break;
                    // With no request, a flip already in progress keeps its torque until it
                    // finishes.
                    case FlipType.None :
                        if (DoingBackFlip)
                        {
                            torque = BackFlipTorque();
                        }
                        else if (DoingFrontFlip)
                        {
                            torque = FrontFlipTorque();
                        }
                        break;
                }
            }
            else
            {
                FlipType = FlipType.None;
                torque = 0;

                DoingBackFlip = false;
                DoingFrontFlip = false;
                NotifyBackFlip = false;
                NotifyFrontFlip = false;
            }
        }                       

        public void ExecuteFixedTimeUpdate()
        {
            if (EntityTarget.IsRacing && !EntityTarget.BackWheelGrounded && !EntityTarget.FrontWheelGrounded)
            {
                // Zero torque means no flip is active, so the vehicle is steered back toward
                // level.
                if (torque == 0)
                {
                    AutoCorrect(AUTOCORRECT_MIN_DISTANCE);
                }
                else
                {
                    if(EntityTarget.DistanceToGround > MIN_GROUND_DISTANCE)
                    {
                        // The two negations cancel, so the vector is right * torque * deltaTime.
                        // Back flip torque -175 gives -175 * deltaTime along right. VelocityChange
                        // ignores the rigidbody's mass.
                        Vector3 torqueApplied = -EntityTarget.MyTransform.right * -torque * Time.deltaTime;
                        EntityTarget.MyRigidbody.AddTorque(torqueApplied, ForceMode.VelocityChange);
                    }
                }
            }
        }

        private float BackFlipTorque()
        {
            float flipTorque = TorqueFlip;
            // Choosing a back flip cancels any front flip in progress.
            DoingFrontFlip = false;
            NotifyFrontFlip = false;

            if (!DoingBackFlip)
            {
                // A back flip starts when the nose points up (forward.y > 0) and the vehicle has
                // tipped well away from upright (|up.y| < 0.7). At that point the trick message is
                // published.
                if (EntityTarget.MyTransform.forward.y > 0)
                {
                    if (Mathf.Abs(EntityTarget.MyTransform.up.y) < 0.7f)
                    {
                        DoingBackFlip = true;
                        NotifyBackFlip = true;

                        EntityCache.ActionObjectEventAggregator.GetEvent<TrickMessageEvent>().Publish(TrickType.BackFlip);
                    }
                }
            }

            if (DoingBackFlip)
            {
                if (NotifyBackFlip)
                {
                    if (EntityTarget.MyTransform.forward.y < 0)
                    {
                        // Completion: the nose now points down and the roof is at or past sideways
                        // (up.y < 0.3). The event is published on both the entity's aggregator and
                        // the global one.
                        if (EntityTarget.MyTransform.up.y < 0.3f)
                        {
                            TrickCompletedEventArguments trickCompleted = new TrickCompletedEventArguments()
                            {
                                CompletedTrick = TrickType.BackFlip,
                                Vehicle = EntityTarget
                            };

                            EntityCache.ActionObjectEventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);

                            Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);

                            // Keeps DoingBackFlip set, so torque continues until the end test
                            // below passes.
                            NotifyBackFlip = false;
                        }
                    }
                }

                // End test: upright again with the nose at least 0.3 downward. Clearing
                // DoingBackFlip lets a held Back request start another flip once the start
                // conditions recur.
                if (EntityTarget.MyTransform.up.y > 0)
                {
                    if (EntityTarget.MyTransform.forward.y < 0)
                    {
                        if (Mathf.Abs(EntityTarget.MyTransform.forward.y) > 0.3f)
                        {
                            DoingBackFlip = false;
                        }
                    }
                }
            }

            return flipTorque;
        }

        private float FrontFlipTorque()
        {
            // Opposite sign to the back flip, so torque is +175 and the rotation runs the other
            // way.
            float flipTorque = -TorqueFlip;
            DoingBackFlip = false;
            NotifyBackFlip = false;

            if (!DoingFrontFlip)
            {
                // A front flip starts with the nose down instead of up. The tilt test is the same.
                if (EntityTarget.MyTransform.forward.y < 0)
                {
                    if (Mathf.Abs(EntityTarget.MyTransform.up.y) < 0.7f)
                    {
                        DoingFrontFlip = true;
                        NotifyFrontFlip = true;

                        EntityCache.ActionObjectEventAggregator.GetEvent<TrickMessageEvent>().Publish(TrickType.FrontFlip);
                    }
                }
            }

            if (DoingFrontFlip)
            {
                if (NotifyFrontFlip)
                {
                    // Front-flip completion needs only the nose to come back up; there is no up.y
                    // condition.
                    if (EntityTarget.MyTransform.forward.y > 0)
                    {
                        TrickCompletedEventArguments trickCompleted = new TrickCompletedEventArguments()
                        {
                            CompletedTrick = TrickType.FrontFlip,
                            Vehicle = EntityTarget
                        };

                        EntityCache.ActionObjectEventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);

                        Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);

                        NotifyFrontFlip = false;
                    }
                }


                // End test: upright with the nose at least 0.3 upward.
                if (EntityTarget.MyTransform.up.y > 0)
                {
                    if (EntityTarget.MyTransform.forward.y > 0)
                    {
                        if (Mathf.Abs(EntityTarget.MyTransform.forward.y) > 0.3f)
                        {
                            DoingFrontFlip = false;
                        }
                    }
                }
            }

            return flipTorque;
        }
        #endregion
    }
}
