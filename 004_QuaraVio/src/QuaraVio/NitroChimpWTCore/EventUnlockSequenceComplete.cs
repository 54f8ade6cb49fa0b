/*
 * Declares an aggregator event with no payload type for unlock-sequence completion.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	public class EventUnlockSequenceComplete : CompositeUnityBaseEvent {}
}
