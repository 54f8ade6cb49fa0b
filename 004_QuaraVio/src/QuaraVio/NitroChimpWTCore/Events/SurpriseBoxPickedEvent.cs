/*
 * Declares the surprise box pickup event, carrying PickupDetailArguments as its payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class SurpriseBoxPickedEvent : CompositeUnityBaseEvent<PickupDetailArguments>
    {
        
    }
}
