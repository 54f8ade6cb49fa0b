/*
 * Plays a visual effect's intro when a bool view-model value, optionally inverted, comes through
 * as true. The UIButton field only decides whether values are applied at all.
 */
using QuaraVio.Core.Effects;
using QuaraVio.Contracts.UI;

using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel UI button pulse binding")]
    public class ViewModelUIButtonPulseBinding : Core.Binding.ViewModelPropertyBaseBinding
    {
        #region Fields
        [SerializeField]
        UIButton targetObject;
        [SerializeField]
        Core.Binding.ValueConverterBase valueConverter;
        [SerializeField]
        bool inverse;

        [SerializeField]
        VisualEffectBase buttonVFX;
        /// <summary>
        /// Holds the play decision for the latest value, and each bool value overwrites it.
        /// </summary>
        bool enableAnim;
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
                if (result is bool)
                {
                    bool resutlValue = (bool)result;
                    // For example, with inverse set, false makes enableAnim true and plays the
                    // effect.
                    enableAnim = inverse ? !resutlValue : resutlValue;

                    // Unlike the one-shot play binding, the intro replays on every true value, and
                    // false never stops it.
                    if (enableAnim && buttonVFX != null)
                    {
                        buttonVFX.PlayIntro();
                    }

                }
            }
        }
        protected override void Reset()
        {
            // Reset fills only the button, so buttonVFX must be assigned by hand.
            targetObject = GetComponent<UIButton>();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion
    }
}
