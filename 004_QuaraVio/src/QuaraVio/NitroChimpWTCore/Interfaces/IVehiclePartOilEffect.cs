namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// A part effect played while the vehicle slides on oil.
    /// </summary>
    public interface IVehiclePartOilEffect : IVehiclePartEffect
    {
    }
}
