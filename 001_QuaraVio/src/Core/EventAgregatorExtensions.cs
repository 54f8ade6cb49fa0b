/*
 * Fetches an event by type, passing GetEvent a new instance and casting the result with as.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core
{
	public static class EventAgregatorExtensions
	{
		public static TEventType GetEvent<TEventType>(this IEventAggregator evt) where TEventType : EventBase, new()
		{
			return evt.GetEvent(new TEventType()) as TEventType;
		}
	}
}
