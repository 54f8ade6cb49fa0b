/*
 * Chilli part effect that adds only an AlwaysNew flag.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehicleChilliEffect : IVehiclePartEffect
    {
        bool AlwaysNew { get; }
    }
}
