/*
 * Returns true when a VehicleParameterType value equals the type set in the inspector.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using QuaraVio.Core;
    using UnityEngine;
    using QuaraVio.Core.Binding;
    using QuaraVio.NitroChimpWTCore.Model;
    using QuaraVio.NitroChimpWTCore.Controllers;
    #endregion
    /// <summary>
    /// Converts a VehicleParameterType into a boolean returning true if the conditions are satisfied
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/Vehicle parameter to boolean filter")]
    public class VehicleParameterToBooleanFilterValueConverter : ValueConverterBase
    {
        #region Private Variables
        /// <summary>
        /// The single type that passes this filter; it is set per component.
        /// </summary>
        [SerializeField]
        private VehicleParameterType typeToCompare;
        #endregion

        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            bool result = false;

            // Values that are not this enum, including null, give false.
            if (originalValue is VehicleParameterType)
            {
                result = (VehicleParameterType)originalValue == typeToCompare;
            }

            return result;
        }
        #endregion
    }
}
