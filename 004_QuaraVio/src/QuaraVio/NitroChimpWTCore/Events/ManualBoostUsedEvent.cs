using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// Manual boost used event.
    /// </summary>
    public class ManualBoostUsedEvent : CompositeUnityBaseEvent
    {
    }
}
