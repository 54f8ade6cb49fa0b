/*
 * Returns true when the value is a null or empty string.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using Core.Binding;
    #endregion
    /// <summary>
    /// Checks if a string is either empty or null
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/String to empty boolean")]
    public class StringToBooleanValueConverter : ValueConverterBase
    {
        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            bool returnValue = false;

            // The as cast turns any value that is not a string into null, so such values also give
            // true.
            string valueString = originalValue as string;
            returnValue = string.IsNullOrEmpty(valueString);

            return returnValue;
        }
        #endregion
    }
}
