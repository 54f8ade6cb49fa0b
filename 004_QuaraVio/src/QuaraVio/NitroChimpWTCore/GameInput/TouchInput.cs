using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using LaneSwitch = QuaraVio.NitroChimpWTCore.ComponentAction.Movement.LaneSwitch;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
    /// <summary>
    /// The touch controls of the race: each call is handed on to the registered input control
    /// (the player's bike). With no bike registered, a touch does nothing.
    /// </summary>
    public static class TouchInput
    {
        /// <summary>
        /// A swipe whose vertical part is below this counts as sideways, one whose horizontal part
        /// is below it as straight up or down; any other is a diagonal.
        /// </summary>
        private const float DiagonalRange = 0.3f;

        private static IInputControl InputCtrl
        {
            get
            {
                IInputControl inputCtrl = Quavarel.Resolve<IInputControl>();
                return inputCtrl != null && !inputCtrl.Disposed ? inputCtrl : null;
            }
        }

        public static void Accelerate()
        {
            if (InputCtrl != null) InputCtrl.Accelerate();
        }

        public static void Deaccelerate()
        {
            if (InputCtrl != null) InputCtrl.Deaccelerate();
        }

        public static void ChangeLanesUp()
        {
            if (InputCtrl != null) InputCtrl.ChangeLanes(LaneSwitch.LaneUp);
        }

        public static void ChangeLanesDown()
        {
            if (InputCtrl != null) InputCtrl.ChangeLanes(LaneSwitch.LaneDown);
        }

        public static void ChangeLanesNone()
        {
            if (InputCtrl != null) InputCtrl.ChangeLanes(LaneSwitch.None);
        }

        public static void ChangeLanesUpStep()
        {
            if (InputCtrl != null) InputCtrl.ChangeLanesStep(LaneSwitch.LaneUp);
        }

        public static void ChangeLanesDownStep()
        {
            if (InputCtrl != null) InputCtrl.ChangeLanesStep(LaneSwitch.LaneDown);
        }

        public static void DoFrontFlip()
        {
            if (InputCtrl != null) InputCtrl.DoFlip(FlipType.Front);
        }

        public static void DoBackFlip()
        {
            if (InputCtrl != null) InputCtrl.DoFlip(FlipType.Back);
        }

        public static void DoFlipNone()
        {
            if (InputCtrl != null) InputCtrl.DoFlip(FlipType.None);
        }

        public static void DoWheelie()
        {
            if (InputCtrl != null) InputCtrl.DoWheelie(true);
        }

        public static void CancelWheelie()
        {
            if (InputCtrl != null) InputCtrl.DoWheelie(false);
        }

        public static void EnableTurbo()
        {
            if (InputCtrl != null) InputCtrl.EnableTurbo();
        }

        /// <summary>
        /// Tilting the phone steers the bike within its lane.
        /// </summary>
        public static void ApplyManualSteering(float value)
        {
            if (InputCtrl != null) InputCtrl.SetManualDrift(value);
        }

        public static void DoStunt(TrickType trick)
        {
            if (InputCtrl != null) InputCtrl.DoStunt(trick);
        }

        /// <summary>
        /// A swipe: its direction picks the stunt (left, right, up, down, or a diagonal).
        /// </summary>
        public static void DoStunt(Vector2 direction, float magnitude, float pressure)
        {
            if (InputCtrl == null)
            {
                return;
            }

            bool up = direction.y > 0f;
            bool left = direction.x < 0f;

            if (Mathf.Abs(direction.y) < DiagonalRange)
            {
                InputCtrl.DoStunt(left ? StuntDirection.Left : StuntDirection.Right);
            }
            else if (Mathf.Abs(direction.x) < DiagonalRange)
            {
                InputCtrl.DoStunt(up ? StuntDirection.Up : StuntDirection.Down);
            }
            else if (up)
            {
                InputCtrl.DoStunt(left ? StuntDirection.ULeft : StuntDirection.URight);
            }
            else
            {
                InputCtrl.DoStunt(left ? StuntDirection.DLeft : StuntDirection.DRight);
            }
        }
    }
}
