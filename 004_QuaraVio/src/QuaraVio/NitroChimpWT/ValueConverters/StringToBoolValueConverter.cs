/*
 * Compares the text of any value with a configured string, with an option to flip the answer.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using QuaraVio.Core;
    using UnityEngine;
    using QuaraVio.Core.Binding;
    #endregion
    /// <summary>
    /// this converter will return true if the original value is equal to a string given
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/String to compare bool converter")]
    public class StringToBoolValueConverter : ValueConverterBase
    {
        #region Private variables
        /// <summary>
        /// Flips the match result, but a null value still gives false whichever way this is set.
        /// </summary>
        [SerializeField] private bool inverse = false;
        [SerializeField] private string comparison = string.Empty;
        #endregion

        #region Main methods
        public override object ConvertTo(object originalValue)
        {
            bool returnValue = false;

            if (originalValue != null)
            {
                string returnString = originalValue.ToString();

                // Uses string.Compare, which is case-sensitive and culture-aware, so "Gold" does
                // not match "gold"; a result of 0 means equal.
                returnValue = string.Compare(returnString, comparison) == 0;
                if (inverse)
                {
                    returnValue = !returnValue;
                }
            }

            return returnValue;
        }
        #endregion
    }
}
