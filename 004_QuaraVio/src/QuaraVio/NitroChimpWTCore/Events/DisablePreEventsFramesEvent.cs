using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Disable pre events frames event.
	/// </summary>
    public class DisablePreEventsFramesEvent : CompositeUnityBaseEvent<bool> {}
}
