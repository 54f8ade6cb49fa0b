using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Map.Events
{
    /// <summary>
    /// Holds (true) or releases (false) the map's flow of panels while another UI is shown.
    /// </summary>
    public class StopMapFlowEvent : CompositeUnityBaseEvent<bool>
    {
    }
}
