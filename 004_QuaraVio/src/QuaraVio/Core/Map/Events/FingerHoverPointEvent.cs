using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// A finger is over the map point.
    /// </summary>
    public class FingerHoverPointEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
