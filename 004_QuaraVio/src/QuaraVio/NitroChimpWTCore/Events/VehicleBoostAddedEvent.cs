using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Vehicle boost added event.
	/// </summary>
	public class VehicleBoostAddedEvent : CompositeUnityBaseEvent<BoostAddedArgument> {}
}
