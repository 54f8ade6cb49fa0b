/*
 * Declares the leave-race event as an aggregator event with no payload.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class LeaveRaceEvent : CompositeUnityBaseEvent {}
}
