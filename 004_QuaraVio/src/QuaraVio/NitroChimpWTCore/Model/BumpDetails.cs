using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Payload of a bump between vehicles: the vehicle that was pushed, the instance ID of the
    /// vehicle that caused the bump, and that vehicle itself when the pushing object is one.
    /// </summary>
    public class BumpDetails
    {
        public IVehicleActionObject affectedVehicle;

        public int idVehicleDoingBump;

        public IVehicleActionObject vehicleDoingBump;
    }
}
