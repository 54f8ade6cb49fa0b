using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The path animation toward the point has finished.
    /// </summary>
    public class PathAnimationEndEvent : CompositeUnityBaseEvent<MapPoint>
    {
    }
}
