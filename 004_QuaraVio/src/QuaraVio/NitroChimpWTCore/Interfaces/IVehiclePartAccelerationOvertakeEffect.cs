namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// A speed effect played while the vehicle's overtake link power is on.
    /// </summary>
    public interface IVehiclePartAccelerationOvertakeEffect : IVehiclePartAccelerationSpeedEffect
    {
    }
}
