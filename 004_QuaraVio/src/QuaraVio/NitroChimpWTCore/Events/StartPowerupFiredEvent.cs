/*
 * Declares the start powerup fired event, carrying a SubActionFiredArgument payload.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.SubActions;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class StartPowerupFiredEvent : CompositeUnityBaseEvent<SubActionFiredArgument>
    {
    }
}
