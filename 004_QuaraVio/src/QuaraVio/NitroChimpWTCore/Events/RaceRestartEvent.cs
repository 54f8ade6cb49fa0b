using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Race restart event.
    /// </summary>
    public class RaceRestartEvent : CompositeUnityBaseEvent
    {
    }
}
