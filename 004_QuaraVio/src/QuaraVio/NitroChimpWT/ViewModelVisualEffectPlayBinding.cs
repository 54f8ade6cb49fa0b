/*
 * Plays a visual effect's intro at most once: the first time a bool view-model value, optionally
 * inverted, comes through as true.
 */
using QuaraVio.Core.Effects;
using QuaraVio.Contracts.UI;

using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel Play visual effect binding")]
    public class ViewModelVisualEffectPlayBinding : Core.Binding.ViewModelPropertyBaseBinding
    {
        #region Fields
        [SerializeField]
        VisualEffectBase targetObject;
        [SerializeField]
        Core.Binding.ValueConverterBase valueConverter;
        [SerializeField]
        private bool inverse;
        #endregion

        #region Properties
        /// <summary>
        /// Latch that stops replays. It is set just before PlayIntro and cleared only by Reset.
        /// </summary>
        public bool PlayedVisualEffect { get; protected set; }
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
                    bool enableAnim;

                    // For example, with inverse set, a false value gives true and plays the
                    // effect.
                    enableAnim = inverse ? !(bool)result : (bool)result;

                    // After the effect has played, every later value is ignored. False values that
                    // arrive before that leave the latch open.
                    if (targetObject != null && !PlayedVisualEffect)
                    {
                        if (enableAnim)
                        {
                            PlayedVisualEffect = true;
                            targetObject.PlayIntro();
                        }
                    }
                }
            }
        }
        protected override void Reset()
        {
            // Reset clears the latch but, unlike the other bindings, does not look up
            // targetObject.
            PlayedVisualEffect = false;
        }
        #endregion
    }
}
