/*
 * Declares the overtake UI event, carrying OvertakeUIArgument as its payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class OvertakeUIEvent : CompositeUnityBaseEvent<OvertakeUIArgument>
    {
        
    }
}
