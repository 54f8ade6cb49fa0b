using System;
using System.Collections.Generic;

namespace QuaraVio.Contracts.Trace
{
    /// <summary>
    /// The parameters of one analytics event, in the order they were added.
    /// </summary>
    public class TraceContextParameterCollection : List<TraceContextParameter>
    {
        /// <summary>
        /// Adds the value as it is.
        /// </summary>
        public void AddAnalytic(string key, object value)
        {
            Add(new TraceContextParameter(key, value));
        }

        /// <summary>
        /// Adds a count; when ranged, as AddRanged does.
        /// </summary>
        public void AddAnalytic(string key, int value, bool ranged)
        {
            if (ranged)
            {
                AddRanged(key, value);
            }
            else
            {
                AddAnalytic(key, (object)value);
            }
        }

        /// <summary>
        /// Adds a count as the range it falls in, so reports group into a few buckets.
        /// </summary>
        public void AddRanged(string key, int value)
        {
            Add(new TraceContextParameter(key, RangedValue(value)));
        }

        /// <summary>
        /// Adds a race time (a DateTime counted from DateTime.MinValue) as the range it falls in.
        /// </summary>
        public void AddRanged(string key, DateTime time)
        {
            Add(new TraceContextParameter(key, RangedValue(time)));
        }

        /// <summary>
        /// What AddRanged sends for a count. The core knows no ranges and sends the count itself;
        /// the game's collections send the label of its band.
        /// </summary>
        protected virtual object RangedValue(int value)
        {
            return value;
        }

        /// <summary>
        /// What AddRanged sends for a race time; the time itself here, its band in the game's
        /// collections.
        /// </summary>
        protected virtual object RangedValue(DateTime time)
        {
            return time;
        }
    }
}
