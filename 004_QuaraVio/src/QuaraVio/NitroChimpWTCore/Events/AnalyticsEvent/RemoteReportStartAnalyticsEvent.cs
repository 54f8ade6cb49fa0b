/*
 * Parameterless event raised to mark the start of a remote report.
 */
namespace QuaraVio.NitroChimpWTCore.Events.AnalyticsEvent
{
    using QuaraVio.Core.EventAggregator;


    public class RemoteReportStartAnalyticsEvent : CompositeUnityBaseEvent
    {
    }
}
