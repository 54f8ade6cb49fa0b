using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The avatar has finished a leg of its move along the map graph.
    /// </summary>
    public class StopPlayerMoveEvent : CompositeUnityBaseEvent
    {
    }
}
