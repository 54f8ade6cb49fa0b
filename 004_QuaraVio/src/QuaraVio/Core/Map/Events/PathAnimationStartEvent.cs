using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// A path animation on the map has started.
    /// </summary>
    public class PathAnimationStartEvent : CompositeUnityBaseEvent
    {
    }
}
