using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Vehicle Restoration.
    /// </summary>
    public class VehicleRestoreCrashEvent : CompositeUnityBaseEvent<bool> {}
}
