namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// An acceleration effect that shows the vehicle's speed, played while it goes fast enough.
    /// </summary>
    public interface IVehiclePartAccelerationSpeedEffect : IVehiclePartAccelerationEffect
    {
    }
}
