using System;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Represents the message aggregation service.
    /// </summary>
    public interface IEventAggregator : IDisposable
    {
        /// <summary>
		/// Gets an event object used for subscriptions and publication.
		/// </summary>
        EventBase GetEvent(EventBase input);
    }
}
