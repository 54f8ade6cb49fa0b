using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// The map's saved state was loaded.
    /// </summary>
    public class LoadMapEvent : CompositeUnityBaseEvent
    {
    }
}
