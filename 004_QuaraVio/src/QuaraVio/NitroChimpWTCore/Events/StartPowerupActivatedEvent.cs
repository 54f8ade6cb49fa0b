/*
 * Declares the start powerup activated event, with no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class StartPowerupActivatedEvent : CompositeUnityBaseEvent
    {
    }
}
