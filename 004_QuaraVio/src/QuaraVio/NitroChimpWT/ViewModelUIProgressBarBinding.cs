/*
 * Pushes a float view-model value, after the serialized converter, into a UIProgressBar's Value.
 */
using QuaraVio.Contracts.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel UI progress bar binding")]
    public class ViewModelUIProgressBarBinding : Core.Binding.ViewModelPropertyBaseBinding
    {
        #region Fields
        [SerializeField]
        UIProgressBar targetObject;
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

                // Only boxed floats pass this check, so an int or double result, for example from
                // a converter, is ignored and the bar does not change.
                if (result is float)
                {
                    // Clamped to 0–1, so 1.4 shows as a full bar and -0.2 as an empty one.
                    targetObject.Value = Mathf.Clamp((float)result, 0, 1);
                }
            }
        }
        protected override void Reset()
        {
            // Fills targetObject from the same GameObject on reset.
            targetObject = GetComponent<UIProgressBar>();
        }
        #endregion
    }
}
