using System;
using QuaraVio.Contracts.Trace;

namespace QuaraVio.NitroChimpWTCore.Controllers.Analytics
{
    /// <summary>
    /// Parameters of an analytics event about the game as a whole rather than one race. AddRanged
    /// sends the label of the game's band (ReportAnalytics.RangeIntValue, RangeTimeValue).
    /// </summary>
    public class GameContextParameterCollection : TraceContextParameterCollection
    {
        protected override object RangedValue(int value)
        {
            return value.RangeIntValue();
        }

        protected override object RangedValue(DateTime time)
        {
            return time.Minute.RangeTimeValue(time.Second);
        }
    }
}
