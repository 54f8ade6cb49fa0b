namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// A part effect played when the vehicle overtakes or is overtaken.
    /// </summary>
    public interface IVehiclePartOvertakeEffect : IVehiclePartEffect
    {
    }
}
