/*
 * Defines the event-fact event; its payload flags a time-running-out state and gives an eliminated
 * racer id.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class EventFactArgument
	{
		public bool TimeIsRunningOut { get; set; }
		public int EliminatedRacerId { get; set; }
	}

	public class EventFactAriseEvent : CompositeUnityBaseEvent<EventFactArgument> {}
}
