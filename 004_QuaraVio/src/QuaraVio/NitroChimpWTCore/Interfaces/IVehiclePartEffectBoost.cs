/*
 * Boost part effect that adds AlwaysNew and PlayerExclusive flags.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface IVehiclePartEffectBoost : IVehiclePartEffect
    {
        bool AlwaysNew { get; }
        bool PlayerExclusive { get; }
    }
}
