/*
 * Declares the overtake event as an aggregator event without payload.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class OvertakeEvent : CompositeUnityBaseEvent{}
}
