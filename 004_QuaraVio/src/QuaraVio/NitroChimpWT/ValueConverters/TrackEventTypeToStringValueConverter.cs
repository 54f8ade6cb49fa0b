/*
 * Turns a TrackEventType into localised text by building the key "EVENT_TYPE_" plus the enum name
 * in upper case and looking it up in the "General" table; other values give an empty string.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using Core.Binding;
    using System.Text;
    using NitroChimpWTCore.Model;
    #endregion
    /// <summary>
    /// Converts a TrackEventType into a string equivalent
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/TrackEventType To String")]
    public class TrackEventTypeToStringValueConverter : ValueConverterBase
    {
        #region Private Variables
        /// <summary>
        /// Its capacity is capped at 25 characters; the 11-character prefix leaves room for a name
        /// of up to 14 characters before AppendFormat throws.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder(25, 25);
        #endregion
        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            // Clears the reused builder so that text from the previous call is not carried over.
            stringBuilder.Length = 0;

            string result = string.Empty;

            if (originalValue is TrackEventType)
            {
                // For example, SpeedCup becomes the key EVENT_TYPE_SPEEDCUP.
                stringBuilder.AppendFormat("EVENT_TYPE_{0}", originalValue.ToString().ToUpper());
                result = Quavarel.Language.Get(stringBuilder.ToString(), "General");
            }

            return result;
        }
        #endregion
    }
}
