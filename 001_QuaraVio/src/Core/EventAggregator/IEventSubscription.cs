/*
 * A subscription holding a settable SubscriptionToken that yields an Action<object[]> execution
 * strategy.
 */
using System;

namespace QuaraVio.Core.EventAggregator
{
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }
        Action<object[]> GetExecutionStrategy();
    }
}
