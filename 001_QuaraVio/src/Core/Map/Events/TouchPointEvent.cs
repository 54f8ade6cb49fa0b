using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// A map point was touched.
    /// </summary>
    public class TouchPointEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
