/*
 * Declares the effect-enabling event as an aggregator event with no payload type.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class EnableEffectEvent : CompositeUnityBaseEvent
	{

	}
}
