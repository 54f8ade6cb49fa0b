namespace QuaraVio.NitroChimpWTCore.Events
{
    using QuaraVio.Core.EventAggregator;
    using QuaraVio.NitroChimpWTCore.Interfaces;

    /// <summary>
    /// Published with CheckpointPassedArguments, which hold the vehicle and the time to add.
    /// </summary>
    public class CheckpointCrossedEvent : CompositeUnityBaseEvent<CheckpointPassedArguments>
    {
    }

    public class CheckpointPassedArguments
    {
        /// <summary>
        /// Gets or sets the Vehicle which passed the checkpoint.
        /// </summary>
        public IVehicleActionObject Vehicle { get; set; }

        /// <summary>
        /// Gets or sets the amount of time that needs to be added.
        /// </summary>
        public float TimeToAdd { get; set; }

    }
}
