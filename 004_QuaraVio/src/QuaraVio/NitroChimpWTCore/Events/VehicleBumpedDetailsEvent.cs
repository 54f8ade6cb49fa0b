using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Vehicle bumped details.
    /// </summary>
    public class VehicleBumpedDetailsEvent : CompositeUnityBaseEvent<BumpDetails> {}
}
