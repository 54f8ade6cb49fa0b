using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The finger has left the map point.
    /// </summary>
    public class FingerExitPointEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
