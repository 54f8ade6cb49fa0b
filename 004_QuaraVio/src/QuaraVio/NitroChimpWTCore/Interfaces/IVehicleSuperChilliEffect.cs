/*
 * Super-chilli part effect that adds only an AlwaysNew flag.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface IVehicleSuperChilliEffect : IVehiclePartEffect
    {
        bool AlwaysNew { get; }
    }
}
