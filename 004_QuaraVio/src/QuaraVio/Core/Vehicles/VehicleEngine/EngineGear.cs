namespace QuaraVio.Core.Vehicles.VehicleEngine
{
    /// <summary>
    /// One gear of an engine gearbox. RPM values are fractions of the engine's top RPM (0..1);
    /// the gear shifts up once both UpShiftRPM and UpShiftSpeed are reached, and down once the
    /// speed drops below DownShiftSpeed.
    /// </summary>
    public class EngineGear
    {
        /// <summary>
        /// The torque the engine gives in this gear at full throttle.
        /// </summary>
        public float Torque { get; set; }

        public float UpShiftRPM { get; set; }

        public float DownShiftRPM { get; set; }

        /// <summary>
        /// The time the RPM takes to climb in this gear (the smoothing time towards full RPM).
        /// </summary>
        public float RpmTime { get; set; }

        public float UpShiftSpeed { get; set; }

        public float DownShiftSpeed { get; set; }
    }
}
