/*
 * Converts between DateTime and a short "mm:ss.fff" stopwatch string, and formats a TimeSpan as
 * its two largest non-zero units with localized suffixes. Both formatting methods reuse one static
 * StringBuilder, locking on it so that concurrent callers do not mix their output.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuaraVio.Core.Util
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Initial and maximum capacity are both 15 characters, and the builder is shared by every
        /// call.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(15, 15);

        static char[] shortStopWatchTimeChars = new char[] { ':', '.' };
        static string stopWatchFormat = "{0:00}:{1:00}.{2:000}";

        /// <summary>
        /// Only the Minute, Second and Millisecond components are written, so hours and the date
        /// are dropped; 3 min 7 s 45 ms gives "03:07.045".
        /// </summary>
        public static string ConvertToShortStopWatchString(this DateTime time)
        {
            lock (stringBuilder)
            {
                stringBuilder.Remove(0, stringBuilder.Length);

                return stringBuilder.AppendFormat(stopWatchFormat, time.Minute, time.Second, time.Millisecond).ToString();
            }
        }

        /// <summary>
        /// Splitting "03:07.045" on ':' and '.' gives "03", "07" and "045", which are added to
        /// DateTime.MinValue. Empty input or any part count other than three returns
        /// DateTime.MinValue unchanged.
        /// </summary>
        public static DateTime ConvertFromShortStopWatchString(this string shortStopWatchString)
        {
            DateTime backConvertedTime = DateTime.MinValue;
            if (!string.IsNullOrEmpty(shortStopWatchString))
            {
                string[] list = shortStopWatchString.Split(shortStopWatchTimeChars, StringSplitOptions.RemoveEmptyEntries);
                if (list.Length == 3)
                {
                    // Convert.ToInt16 throws on parts that are not numbers or do not fit in a
                    // short.
                    int minute = Convert.ToInt16(list[0]);
                    int second = Convert.ToInt16(list[1]);
                    int millisecond = Convert.ToInt16(list[2]);
                    backConvertedTime = DateTime.MinValue.AddMinutes(minute).AddSeconds(second).AddMilliseconds(millisecond);
                }
            }

            return backConvertedTime;
        }

        /// <summary>
        /// Picks the largest non-zero unit and shows it with the next smaller one, e.g. 1 day 5
        /// hours gives "1" + day suffix + " 05" + hour suffix. The month suffix is fetched but not
        /// used in any format.
        /// </summary>
        public static string ConvertToSmallTimeString(this TimeSpan timeSpanConvert)
        {
            lock (stringBuilder)
            {
                stringBuilder.Length = 0;

                string month_suffix = Quavarel.Language.Get("MONTH_SUFFIX", "General");
                string day_suffix = Quavarel.Language.Get("DAY_SUFFIX", "General");
                string minutes_suffix = Quavarel.Language.Get("MINUTES_SUFFIX", "General");
                string seconds_suffix = Quavarel.Language.Get("SECONDS_SUFFIX", "General");
                string hour_suffix = Quavarel.Language.Get("HOUR_SUFFIX", "General");

                string format = "{0:0}{1} {2:00}{3}";

                // TimeSpan components carry the span's sign, so a negative span fails every test
                // and falls through to "0".
                if (timeSpanConvert.Days > 0)
                {
                    return stringBuilder.AppendFormat(format, timeSpanConvert.Days, day_suffix, timeSpanConvert.Hours, hour_suffix).ToString();
                }
                else if (timeSpanConvert.Hours > 0)
                {
                    return stringBuilder.AppendFormat(format, timeSpanConvert.Hours, hour_suffix, timeSpanConvert.Minutes, minutes_suffix).ToString();
                }
                else if (timeSpanConvert.Minutes > 0)
                {
                    return stringBuilder.AppendFormat(format, timeSpanConvert.Minutes, minutes_suffix, timeSpanConvert.Seconds, seconds_suffix).ToString();
                }
                else if (timeSpanConvert.Seconds > 0)
                {
                    // Under a minute, only the seconds are shown, padded to two digits.
                    return stringBuilder.AppendFormat("{0:00}{1}", timeSpanConvert.Seconds, seconds_suffix).ToString();
                }
                else
                {
                    // Spans under one second, zero or negative return "0" with no suffix.
                    return "0";
                }
            }
        }
    }
}
