using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Stop oil event.
	/// </summary>
	public class StopOilEvent : CompositeUnityBaseEvent {}
}
