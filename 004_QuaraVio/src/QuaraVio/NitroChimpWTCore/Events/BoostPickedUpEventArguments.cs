namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Holds the event values for a boost pick up event.
    /// </summary>
    public class BoostPickedUpEventArguments
    {
        /// <summary>
        /// BoostAwarded is the boost amount granted by the pickup.
        /// </summary>
        public float BoostAwarded { get; set; }
        public bool IsPlayer { get; set; }
    }
}
