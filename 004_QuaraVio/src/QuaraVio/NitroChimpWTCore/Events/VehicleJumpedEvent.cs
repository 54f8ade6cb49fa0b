/*
 * Declares the vehicle jumped event, an aggregator event without payload.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class VehicleJumpedEvent : CompositeUnityBaseEvent{}
}
