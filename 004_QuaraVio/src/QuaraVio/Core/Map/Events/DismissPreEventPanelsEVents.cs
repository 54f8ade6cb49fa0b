using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// Closes the panels shown before entering an event.
    /// </summary>
    public class DismissPreEventPanelsEVents : CompositeUnityBaseEvent
    {
    }
}
