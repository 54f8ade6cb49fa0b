namespace QuaraVio.NitroChimpWTCore.Events.AnalyticsEvents
{
    using QuaraVio.Core.EventAggregator;
    using QuaraVio.NitroChimpWTCore.Model;


    /// <summary>
    /// A collection of values related to trick combo completion.
    /// </summary>
    public class TrickComboCompletedEvent : CompositeUnityBaseEvent<TrickComboItem>
    {
    }
}
