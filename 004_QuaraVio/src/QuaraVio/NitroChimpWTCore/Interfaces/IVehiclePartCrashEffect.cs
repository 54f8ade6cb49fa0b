namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// A part effect played when the vehicle crashes.
    /// </summary>
    public interface IVehiclePartCrashEffect : IVehiclePartEffect
    {
    }
}
