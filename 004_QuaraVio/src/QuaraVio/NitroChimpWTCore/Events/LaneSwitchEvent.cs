using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Lane switch event.
	/// </summary>
	public class LaneSwitchEvent : CompositeUnityBaseEvent<int> {}
}
