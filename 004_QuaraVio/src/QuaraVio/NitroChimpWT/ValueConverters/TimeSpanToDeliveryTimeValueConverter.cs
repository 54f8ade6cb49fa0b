/*
 * Formats a negative TimeSpan, such as time left counted below zero, as text built from its
 * largest non-zero unit and the next smaller unit. Unit suffixes are looked up in the "General"
 * language table on every call. Zero or positive spans give "0".
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using System;
    using UnityEngine;
    using System.Text;
    using Core.Binding;
    #endregion
    /// <summary>
    /// Converts a TimeSpan into a equivalent readable string
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/Time span to delivery time")]
    public class TimeSpanToDeliveryTimeValueConverter : ValueConverterBase
    {
        #region Private Variables
        private StringBuilder stringBuilder = new StringBuilder(15, 15);
        #endregion
        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            // Unboxing throws when the value is null or not a TimeSpan.
            TimeSpan originalTimeSpan = (TimeSpan)originalValue;
            StringBuilder builder = new StringBuilder();
            string MONTH_SUFFIX = Quavarel.Language.Get("MONTH_SUFFIX", "General");
            string DAY_SUFFIX = Quavarel.Language.Get("DAY_SUFFIX", "General");
            string MINUTES_SUFFIX = Quavarel.Language.Get("MINUTES_SUFFIX", "General");
            string SECONDS_SUFFIX = Quavarel.Language.Get("SECONDS_SUFFIX", "General");
            string HOUR_SUFFIX = Quavarel.Language.Get("HOUR_SUFFIX", "General");
            string _format = "{0:0}{1} {2:00}{3}";
            TimeSpan timeToParse = originalTimeSpan;
            // Only negative spans go on to be formatted; for these, every component is zero or
            // negative, so each test below finds the largest unit in use.
            if (!(timeToParse.TotalSeconds < 0d))
            {
                return "0";
            }
  
            if (timeToParse.Days < 0)
            {
                // For example, minus 1 day 3 hours gives "1" followed by the day suffix, a space,
                // then "03" and the hour suffix.
                return builder.AppendFormat(_format, Math.Abs(timeToParse.Days),
                    DAY_SUFFIX, Math.Abs(timeToParse.Hours), HOUR_SUFFIX).ToString();
            }

            if(timeToParse.Hours < 0)
            {
                // For example, minus 2h 5m 30s gives "2", the hour suffix, then "05" and the
                // minutes suffix; the seconds are dropped.
                return builder.AppendFormat(_format, Math.Abs(timeToParse.Hours),
                    HOUR_SUFFIX, Math.Abs(timeToParse.Minutes), MINUTES_SUFFIX).ToString();
            }

            if (timeToParse.Minutes < 0)
            {
                return builder.AppendFormat(_format, Math.Abs(timeToParse.Minutes),
                    MINUTES_SUFFIX, Math.Abs(timeToParse.Seconds), SECONDS_SUFFIX).ToString();
            }

            if(timeToParse.Seconds < 0)
            {
                // For example, minus 7 seconds gives "07" and the seconds suffix.
                return builder.AppendFormat("{0:00}{1}", Math.Abs(timeToParse.Seconds),
                    SECONDS_SUFFIX).ToString();
            }

            // Reached by a span under one second below zero, where every whole component is 0.
            return "0";
        }
        #endregion
    }
}
