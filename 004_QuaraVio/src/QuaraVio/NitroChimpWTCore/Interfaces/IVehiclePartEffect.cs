/*
 * Base part effect: emitting flag, two play overloads, and stop with optional sound.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePartEffect
    {
        bool Emiting { get; }

        void PlayEffect();

        void PlayEffect(IVehicleActionObject vehicle);

        void StopEffect(bool includeSound);
    }
}
