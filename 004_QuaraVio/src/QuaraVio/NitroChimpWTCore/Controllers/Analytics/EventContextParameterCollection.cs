using System;
using QuaraVio.Contracts.Trace;

namespace QuaraVio.NitroChimpWTCore.Controllers.Analytics
{
    /// <summary>
    /// Parameters of an analytics event about the race being run. AddRanged sends the label of
    /// the game's band (ReportAnalytics: counts 0 to 5 exact, then "6-10", "11-15"... "&gt; 100";
    /// times in 10-second bands, "1m:11s - 1m:20s"), or, made with rangeValues false, the exact
    /// value.
    /// </summary>
    public class EventContextParameterCollection : TraceContextParameterCollection
    {
        private readonly bool rangeValues;

        public EventContextParameterCollection()
            : this(true)
        {
        }

        public EventContextParameterCollection(bool rangeValues)
        {
            this.rangeValues = rangeValues;
        }

        protected override object RangedValue(int value)
        {
            if (this.rangeValues)
            {
                return value.RangeIntValue();
            }

            return base.RangedValue(value);
        }

        protected override object RangedValue(DateTime time)
        {
            if (this.rangeValues)
            {
                return time.Minute.RangeTimeValue(time.Second);
            }

            return base.RangedValue(time);
        }
    }
}
