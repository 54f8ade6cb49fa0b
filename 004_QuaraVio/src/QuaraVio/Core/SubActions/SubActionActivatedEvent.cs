using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.SubActions
{
    /// <summary>
    /// Published when the held sub-action (pickup) is used: on a vehicle's own aggregator to
    /// trigger it, and on the global one for the counters and tutorials that watch item use.
    /// </summary>
    public class SubActionActivatedEvent : CompositeUnityBaseEvent
    {
    }
}
