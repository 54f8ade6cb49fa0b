namespace QuaraVio.NitroChimpWTCore
{
    using QuaraVio.Core.EventAggregator;
    using QuaraVio.NitroChimpWTCore.Events;

    /// <summary>
    /// Event triggered when a vehicle has collected an ATS power-up pick-up item.
    /// </summary>
    public class BoostPickupEvent : CompositeUnityBaseEvent<BoostPickedUpEventArguments>
    {
    }
}
