using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Race Start Countdown Event.
	/// Countdown that starts off a race. (Manual boost point for players)
    /// </summary>
    public class RaceStartCountdownEvent : CompositeUnityBaseEvent
    {
    }
}
