/*
 * Declares the store menu loading event, which carries no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class LoadStoreMenuEvent : CompositeUnityBaseEvent
    {

    }
}
