/*
 * Both subscription kinds give EventBase.InternalPublish one execution strategy per publish. The
 * generic kind casts the first argument to its payload; the other ignores the arguments. Action
 * and filter are read through IDelegateReference. When a weakly held subscriber has been
 * collected, the read yields null, no strategy is returned, and EventBase removes the
 * subscription.
 */
using System;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// A subscription to an event with a payload: the action runs for each published payload that
    /// the filter accepts. Once either delegate's subscriber is collected, the subscription is
    /// pruned on the next publish.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        /// <summary>
        /// Either reference may be weak; its Target turns null once the subscriber is collected.
        /// </summary>
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public Action<object[]> GetExecutionStrategy()
        {
            // Reading both targets into locals holds them strongly, and the lambda below captures
            // them, so they stay alive until the strategy has run.
            Action<TPayload> action = Action;
            Predicate<TPayload> filter = Filter;
            if (action == null || filter == null)
            {
                return null;
            }

            return arguments =>
            {
                // With no arguments, an empty array or a null first argument, the payload is
                // default(TPayload): null for a MapPoint, 0 for an int. Extra arguments are
                // ignored.
                TPayload payload = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    // A first argument of another type throws InvalidCastException here, inside
                    // InternalPublish's loop.
                    payload = (TPayload)arguments[0];
                }

                // The filter sees the same payload as the action, a default payload included.
                if (filter(payload))
                {
                    action(payload);
                }
            };
        }
    }

    /// <summary>
    /// A subscription to an event without a payload; the filter always receives null.
    /// </summary>
    public class EventSubscription : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action Action
        {
            get { return (Action)actionReference.Target; }
        }

        public Predicate<object> Filter
        {
            get { return (Predicate<object>)filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public Action<object[]> GetExecutionStrategy()
        {
            Action action = Action;
            Predicate<object> filter = Filter;
            if (action == null || filter == null)
            {
                return null;
            }

            // A fresh lambda is built on each publish, over the delegates read just above.
            return arguments =>
            {
                // There is no payload, so the filter always gets null and the published arguments
                // are unused.
                if (filter(null))
                {
                    action();
                }
            };
        }
    }
}
