/*
 * Declares the event marking the start of competitor loading, without a payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class EventCompetitorsLoadBegin : CompositeUnityBaseEvent
    {

    }
}
