/*
 * Wraps a single non-null bound value in a one-element list and passes that list to the base
 * AssignValue, so the value is shown through one item template. A null value is ignored and leaves
 * whatever is already displayed.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel binding with template")]
    public class ViewModelPropertyTemplateBinding : ViewModelItemSourceBinding
    {
        #region Methods

        protected override void AssignValue(object result)
        {
            if (result != null)
            {
                // A fresh list is built for every value.
                IList bindableList = new List<object>();

                bindableList.Add(result);
                base.AssignValue(bindableList);
            }
        }

        #endregion Methods
    }
}
