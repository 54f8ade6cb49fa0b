using System;
using System.Globalization;

namespace QuaraVio.Contracts.Util
{
    /// <summary>
    /// Dates kept as text in saved data, in a form that reads back to the same value.
    /// </summary>
    public static class DateTimeSerializationExtensions
    {
        public static string ConvertToSerializedString(this DateTime dateTime)
        {
            return dateTime.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Empty or unreadable text gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseSerializedStringToDateTime(this string serializedDate)
        {
            DateTime result;
            return DateTime.TryParse(serializedDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result) ? result : DateTime.MinValue;
        }
    }
}
