/*
 * Turns gamepad actions into calls on an IInputControl resolved through Quavarel. Every public
 * method reads the InputCtrl property first, then forwards one command: lane change, acceleration,
 * flip, wheelie or stunt. DoStunt is the only method that computes anything. It splits a 2D
 * direction by the sign of y into an upper or lower group. It then compares the absolute x against
 * diagonalRange to choose straight or diagonal, and uses the sign of x to choose left or right.
 */
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using LaneSwitch = QuaraVio.NitroChimpWTCore.ComponentAction.Movement.LaneSwitch;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
    /// <summary>
    /// Receibe teh input from gamepad and raises the respective event.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Input/GamepadInput")]
    public class GamepadInput : MonoBehaviour
    {
        #region Input Properties

        /// <summary>
        /// This cache is written only by the InputCtrl getter, so methods should read the control
        /// through the property, not this field.
        /// </summary>
        private IInputControl inputCtrl;

        /// <summary>
        /// Resolves the control again through Quavarel when nothing is cached or the cached one is
        /// disposed, so a scene reload never leaves a stale reference.
        /// </summary>
        protected IInputControl InputCtrl
        {
            get
            {
                if (inputCtrl == null || (inputCtrl != null && inputCtrl.Disposed))
                {
                    inputCtrl = Quavarel.Resolve<IInputControl>();
                }
                return inputCtrl;
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// This threshold on the absolute horizontal component separates straight stunts from
        /// diagonal ones in both halves of DoStunt.
        /// </summary>
        private float diagonalRange = 0.3f;

        #endregion

        #region Unity Methods
        private void Start()
        {
        }
        #endregion

        /// <summary>
        /// Each forwarder below reaches the control through InputCtrl, so a disposed control is
        /// replaced by a freshly resolved one before the call.
        /// </summary>
        public void ChangeLanesUp()
        {
            this.InputCtrl.ChangeLanes(LaneSwitch.LaneUp);
        }

        public void ChangeLanesDown()
        {
            this.InputCtrl.ChangeLanes(LaneSwitch.LaneDown);
        }

        public void ChangeLanesNone()
        {
            this.InputCtrl.ChangeLanes(LaneSwitch.None);
        }

        public void Accelerate()
        {
            this.InputCtrl.Accelerate();
        }

        public void Deaccelerate()
        {
            this.InputCtrl.Deaccelerate();
        }

        public void DoFrontFlip()
        {
            this.InputCtrl.DoFlip(FlipType.None);

        }

        public void DoStunt(Vector2 stuntDirection, float magnitude)
        {
            // Absolute values feed the straight-versus-diagonal test, while the raw signs kept
            // below choose left or right.
            float xAxisMag = Mathf.Abs(stuntDirection.x);
            float yAxisMag = Mathf.Abs(stuntDirection.y);

            float sign = stuntDirection.x;
            float ysign = stuntDirection.y;

            // Any y of zero or below falls to the downward group, so a purely horizontal input
            // such as (0.8, 0) gives DRight.
            if (ysign > 0f)
            {
                // A horizontal part below 0.3 gives a straight Up; for example (0.2, 0.5) gives Up.
                if (xAxisMag < this.diagonalRange)
                {
                    this.InputCtrl.DoStunt(StuntDirection.Up);
                }
                else
                {
                    // Left diagonal needs a negative x beyond the threshold; for example (-0.5, 0.5)
                    // gives ULeft.
                    if (xAxisMag > this.diagonalRange && sign < 0f)
                    {
                        this.InputCtrl.DoStunt(StuntDirection.ULeft);
                    }
                    else if (xAxisMag > this.diagonalRange && sign > 0f)
                    {
                        this.InputCtrl.DoStunt(StuntDirection.URight);
                    }
                }
            }
            else
            {
                // The lower half mirrors the upper one: for example (0.1, -0.9) has |x| 0.1, below
                // 0.3, and gives Down.
                if (xAxisMag < this.diagonalRange)
                {
                    this.InputCtrl.DoStunt(StuntDirection.Down);
                }
                else
                {
                    // (-0.6, -0.2) has |x| 0.6, above 0.3, and a negative x, so it gives DLeft;
                    // (0.5, -0.4) gives DRight.
                    if (xAxisMag > this.diagonalRange && sign < 0f)
                    {
                        this.InputCtrl.DoStunt(StuntDirection.DLeft);
                    }
                    else if (xAxisMag > this.diagonalRange && sign > 0f)
                    {
                        this.InputCtrl.DoStunt(StuntDirection.DRight);
                    }
                }
            }


        }

        /// <summary>
        /// This component always passes true.
        /// </summary>
        public void DoWheelie()
        {
			this.InputCtrl.DoWheelie(true);
        }
    }
}
