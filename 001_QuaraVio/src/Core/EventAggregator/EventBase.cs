using System;
using System.Collections.Generic;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Base of every event: keeps the subscriptions and runs them on publish, dropping those whose
    /// subscriber is gone.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (Subscriptions)
            {
                Subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Runs the subscriptions present when the publish starts; one that subscribes or
        /// unsubscribes meanwhile changes only later publishes.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> strategies = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> strategy = subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        strategies.Insert(0, strategy);
                    }
                }
            }

            foreach (Action<object[]> strategy in strategies)
            {
                strategy(arguments);
            }
        }
    }
}
