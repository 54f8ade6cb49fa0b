/*
 * Declares the start animation finished event, with no payload type.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class StartAnimationFinishedEvent : CompositeUnityBaseEvent{}
}
