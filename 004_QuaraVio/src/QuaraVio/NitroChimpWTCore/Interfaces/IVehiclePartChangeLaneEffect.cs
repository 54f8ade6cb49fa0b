/*
 * Lane-change effect whose PlayEffect takes a float direction.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface IVehiclePartChangeLaneEffect : IVehiclePartEffect
    {
        void PlayEffect(float direction);
    }
}
