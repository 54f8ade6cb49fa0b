/*
 * Applies a bound Color to a SpriteText through SetColor. A non-Color result, or no SpriteText,
 * logs a warning instead.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel binding text color")]
    public class ViewModelTextColorBinding : ViewModelPropertyBaseBinding
    {
        #region FieldsNotSerialized

        /// <summary>
        /// Filled by Reset from the same GameObject; when it is null, every value only produces the
        /// warning.
        /// </summary>
        [SerializeField]
        private SpriteText spriteControl;

        [SerializeField]
        private ValueConverterBase valueConverter;

        #endregion FieldsNotSerialized

        #region Properties

        protected override IValueConverter ValueConverter => this.valueConverter;

        protected override bool IsUpdateable
        {
            get { return spriteControl != null; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// References are dropped before the base cleanup runs.
        /// </summary>
        protected override void OnDestroy()
        {
            this.spriteControl = null;
            this.valueConverter = null;

            base.OnDestroy();
        }

        protected override void AssignValue(object result)
        {
            // Color is a struct, so this test also rejects null results.
            if (IsUpdateable && result is Color)
            {
                spriteControl.SetColor((Color)result);
            }
            else
            {
                Quavarel.LogWarning(string.Format("No sutable color for binding in object {0}", this.gameObject.name));
            }
        }

        #endregion Methods

        #region Member

        /// <summary>
        /// When the component is added or reset in the Editor, the SpriteText on the same
        /// GameObject is picked up.
        /// </summary>
        protected override void Reset()
        {
            spriteControl = base.gameObject.GetComponent<SpriteText>();
        }

        #endregion Member
    }
}
