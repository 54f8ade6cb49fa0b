using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The point was completed or unlocked.
    /// </summary>
    public class MapPointSuccessEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
