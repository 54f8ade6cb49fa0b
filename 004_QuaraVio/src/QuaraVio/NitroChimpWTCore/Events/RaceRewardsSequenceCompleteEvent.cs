/*
 * Declares the event for completion of the race rewards sequence.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class RaceRewardsSequenceCompleteEvent : CompositeUnityBaseEvent {}
}
