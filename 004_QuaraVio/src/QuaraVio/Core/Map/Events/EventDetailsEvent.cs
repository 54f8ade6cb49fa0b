using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// Shows the details of the point's event; the avatar heads for the point.
    /// </summary>
    public class EventDetailsEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
