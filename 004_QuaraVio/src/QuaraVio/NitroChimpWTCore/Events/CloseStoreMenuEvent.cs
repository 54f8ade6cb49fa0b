/*
 * Parameterless event published to close the store menu.
 */
namespace QuaraVio.NitroChimpWTCore.Events
{
    using QuaraVio.Core.EventAggregator;

    public class CloseStoreMenuEvent : CompositeUnityBaseEvent
    {
    }
}
