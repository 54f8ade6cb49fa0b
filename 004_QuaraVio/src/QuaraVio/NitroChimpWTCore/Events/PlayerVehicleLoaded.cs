/*
 * Declares the player vehicle loaded event, with no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class PlayerVehicleLoaded : CompositeUnityBaseEvent
    {

    }
}
