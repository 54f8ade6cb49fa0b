namespace QuaraVio.Core.EventAggregator.Events
{
    using QuaraVio.Core.EventAggregator;

    /// <summary>
    /// Published by loaders, bundle downloads and list bindings as a background process starts,
    /// progresses and ends.
    /// </summary>
    public class BackgroundProcessEvent : CompositeUnityBaseEvent<BackgroundProcessArguments>
    {
    }
}
