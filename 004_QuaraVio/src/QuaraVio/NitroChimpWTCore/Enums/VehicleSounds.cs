namespace QuaraVio.NitroChimpWTCore.Enums
{
    /// <summary>
    /// Clip indexes in the audio manager of a vehicle's acceleration sound controller.
    /// </summary>
    public enum VehicleSounds
    {
        /// <summary>
        /// The engine loop played while the vehicle moves; its pitch follows the acceleration.
        /// </summary>
        VehicleMove = 0
    }
}
