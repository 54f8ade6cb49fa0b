/*
 * Sets a UIButton's enabled state from a bool view-model value, optionally inverted, after the
 * value has passed through the serialized converter.
 */
using QuaraVio.Contracts.UI;

using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel UI button enable binding")]
    public class ViewModelUIButtonEnableBinding : Core.Binding.ViewModelPropertyBaseBinding
    {
        #region Fields
        [SerializeField]
        UIButton targetObject;
        [SerializeField]
        bool inverse;
        [SerializeField]
        Core.Binding.ValueConverterBase valueConverter;
        #endregion

        #region Properties
        protected override IValueConverter ValueConverter
        {
            get
            {
                return valueConverter;
            }
        }
        protected override bool IsUpdateable
        {
            get
            {
                return targetObject != null;
            }
        }

        #endregion

        #region Methods
        protected override void AssignValue(object result)
        {
            if (IsUpdateable)
            {
                // A result that is not a bool, such as another type returned by a converter, is
                // ignored and leaves the button as it was.
                if (result is bool)
                {
                    // With inverse set, true disables the button and false enables it.
                    if (inverse)
                    {
                        targetObject.controlIsEnabled = !(bool)result;
                    }
                    else
                    {
                        targetObject.controlIsEnabled = (bool)result;
                    }

                }
            }
        }
        protected override void Reset()
        {
            // Picks up a UIButton on the same GameObject when the component is reset.
            targetObject = GetComponent<UIButton>();
        }
        #endregion
    }
}
