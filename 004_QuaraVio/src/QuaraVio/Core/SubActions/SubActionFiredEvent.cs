using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.SubActions
{
    /// <summary>
    /// Published when a sub-action (pickup) is handed to an entity; the payload says which one,
    /// for how long and whether it activates by itself.
    /// </summary>
    public class SubActionFiredEvent : CompositeUnityBaseEvent<SubActionFiredArgument>
    {
    }
}
