/*
 * Pickup effect tagged with a pickup type and an owner, and also playable by vehicle id.
 */
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePickupEffect : IVehiclePartEffect
    {
        PickupEffectType PickupType { get; }
        IVehicleActionObject Owner { get; }
        void PlayEffect(int vehicleId);
    }
}
