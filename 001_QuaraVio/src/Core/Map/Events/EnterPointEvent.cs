using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The player enters the current point's event.
    /// </summary>
    public class EnterPointEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
