using System;
using System.Collections.Generic;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Keeps one instance of each event type: the first instance asked for becomes the shared one.
    /// </summary>
    public class CompositeEventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public EventBase GetEvent(EventBase input)
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(input.GetType(), out existing))
                {
                    existing = input;
                    events.Add(input.GetType(), input);
                }
                return existing;
            }
        }

        public void Dispose()
        {
            lock (events)
            {
                events.Clear();
            }
        }
    }
}
