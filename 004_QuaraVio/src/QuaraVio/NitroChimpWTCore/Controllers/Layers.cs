namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Physics layer indices for layer comparisons and assignments. Every racer, the player's and
    /// the AI's, is on the vehicle layer 9 (as Motorcycle.Reset sets it); missiles and bombs are on
    /// the projectile layer 20.
    /// </summary>
    public static class Layers
    {
        /// <summary>
        /// The layer of the racers.
        /// </summary>
        public const int Vehicle = 9;

        /// <summary>
        /// The layer of the racers driven on this device.
        /// </summary>
        public const int Player = Vehicle;

        /// <summary>
        /// Track hazards (and dropped oil, see LayerUsage.DynamicHazard).
        /// </summary>
        public const int Hazard = (int)LayerUsage.DynamicHazard;

        /// <summary>
        /// Racers driven elsewhere; they are not repositioned here.
        /// </summary>
        public const int RemoteVehicle = (int)LayerUsage.NonRepositionableDynamic;

        /// <summary>
        /// Missiles, bombs and other fired items.
        /// </summary>
        public const int Projectile = 20;
    }
}
