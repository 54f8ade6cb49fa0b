using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.GameInput
{
    /// <summary>
    /// The player's riding controls, registered as a service by the player's input action so
    /// that the touch, gamepad and keyboard input can drive the bike.
    /// </summary>
    public interface IInputControl
    {
        /// <summary>
        /// True once the input action is disposed; a disposed control is resolved again.
        /// </summary>
        bool Disposed { get; }

        void Accelerate();

        void Deaccelerate();

        void ChangeLanes(LaneSwitch laneSwitch);

        void ChangeLanesStep(LaneSwitch laneSwitch);

        void DoFlip(FlipType flipType);

        void DoStunt(StuntDirection stuntDirection);

        void DoStunt(TrickType trick);

        void DoWheelie(bool doingWheelie);

        void EnableTurbo();

        void SetManualDrift(float value);
    }
}
