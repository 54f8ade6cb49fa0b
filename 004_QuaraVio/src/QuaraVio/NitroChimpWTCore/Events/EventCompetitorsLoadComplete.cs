/*
 * Declares the event marking completed competitor loading, without a payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class EventCompetitorsLoadComplete : CompositeUnityBaseEvent
    {

    }
}
