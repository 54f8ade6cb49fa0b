namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Identifies one subscription to an event.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
