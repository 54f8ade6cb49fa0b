using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The player arrived at the point.
    /// </summary>
    public class MapPointArrivalEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
