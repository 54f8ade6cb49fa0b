namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// Payload of a vehicle crash: the instance ID of the vehicle that crashed, what caused the
    /// crash, and the instance ID of the vehicle responsible, which stays 0 when no vehicle was.
    /// </summary>
    public class CrashDetail
    {
        public int VehicleID { get; set; }

        public CrashResponsible CrashResponsible { get; set; }

        public int VehicleResponsibleID { get; set; }
    }
}
