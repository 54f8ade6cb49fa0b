/*
 * Event carrying the pickup effect type that the item generator should switch to.
 */
namespace QuaraVio.NitroChimpWTCore.Events
{
    using QuaraVio.Core.EventAggregator;

    public class ChangePickupItemGeneratorEvent : CompositeUnityBaseEvent<PickupEffectType>
    {
    }


}
