/*
 * Jump effect that redeclares parameterless PlayEffect and adds a no-argument StopEffect.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface IVehiclePartJumpEffect : IVehiclePartEffect
    {
        void PlayEffect();
        void StopEffect();
    }
}
