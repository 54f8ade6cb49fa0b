/*
 * Declares the punch hit event as an aggregator event without payload.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	public class PunchHitEvent : CompositeUnityBaseEvent { }
}
