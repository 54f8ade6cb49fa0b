namespace QuaraVio.Core.Binding
{
    #region Using Statements
    using Contracts.UI;
    using UnityEngine;
    #endregion

    /// <summary>
    /// Base class for this project's IValueConverter interface.
    /// </summary>
    public class ValueConverterBase : MonoBehaviour, IValueConverter
    {
        #region Main methods
        /// <summary>
        /// The base returns null, which bindings that check for a bool result simply ignore.
        /// </summary>
        public virtual object ConvertTo(object originalValue)
        {
            return null;
        }
        #endregion
    }
}
