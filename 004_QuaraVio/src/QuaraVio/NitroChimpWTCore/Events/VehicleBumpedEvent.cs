using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Vehicle bumped event.
    /// </summary>
    public class VehicleBumpedEvent : CompositeUnityBaseEvent{}
}
