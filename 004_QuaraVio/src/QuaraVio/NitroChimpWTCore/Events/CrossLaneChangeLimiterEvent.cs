/*
 * Defines the lane-change limiter event; its payload is a bool array of enabled lanes.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
    public class CrossLaneChangeLimiterArguments
    {
        public bool[] EnabledLanes { get; set; }
    }
    public class CrossLaneChangeLimiterEvent : CompositeUnityBaseEvent<CrossLaneChangeLimiterArguments> {}
}
