using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Vehicle crashed event.
    /// </summary>
	public class VehicleCrashedEvent : CompositeUnityBaseEvent<CrashDetail> {}
}
