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
        /// A swipe whose vertical part is below this counts as straight up or down, as for the
        /// game pad.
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
        /// A swipe: its direction picks the stunt (up, down, or a diagonal), as for the game pad.
        /// </summary>
        public static void DoStunt(Vector2 direction, float magnitude, float pressure)
        {
            if (InputCtrl == null)
            {
                return;
            }

            float xAxisMag = Mathf.Abs(direction.x);
            float yAxisMag = Mathf.Abs(direction.y);
            bool up = direction.y > 0f;

            if (yAxisMag < DiagonalRange)
            {
                InputCtrl.DoStunt(up ? StuntDirection.Up : StuntDirection.Down);
            }
            else if (xAxisMag < DiagonalRange && direction.x < 0f)
            {
                InputCtrl.DoStunt(up ? StuntDirection.ULeft : StuntDirection.DLeft);
            }
            else if (xAxisMag > DiagonalRange && direction.x > 0f)
            {
                InputCtrl.DoStunt(up ? StuntDirection.URight : StuntDirection.DRight);
            }
        }
    }
}
