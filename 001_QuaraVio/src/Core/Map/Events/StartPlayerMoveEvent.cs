using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The player starts moving toward the point.
    /// </summary>
    public class StartPlayerMoveEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
