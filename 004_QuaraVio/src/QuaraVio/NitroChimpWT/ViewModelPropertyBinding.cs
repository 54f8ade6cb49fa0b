/*
 * Writes a bound string into a SpriteText, assigning only when the text actually differs. Updates
 * are allowed only while the SpriteText is set and enabled. The ContextMenu overrides only call
 * their base methods, so Bind, ForceBind and ParsePropertyPath can be run by hand from the
 * Inspector.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core.Binding;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel binding")]
    public class ViewModelPropertyBinding : ViewModelPropertyBaseBinding
    {
        #region FieldsNotSerialized

        [SerializeField]
        private SpriteText spriteText;

        [SerializeField]
        private ValueConverterBase valueConverter;

        #endregion FieldsNotSerialized

        #region Properties

        protected override IValueConverter ValueConverter => this.valueConverter;

        /// <summary>
        /// A missing or disabled SpriteText makes the binding skip its updates.
        /// </summary>
        protected override bool IsUpdateable
        {
            get { return spriteText != null && spriteText.enabled == true; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// References are dropped before the base cleanup runs.
        /// </summary>
        protected override void OnDestroy()
        {
            this.spriteText = null;
            this.valueConverter = null;

            base.OnDestroy();
        }

        protected override void SetValue(string value)
        {
            // The comparison avoids assigning text that has not changed.
            if (spriteText != null && spriteText.Text != value)
            {
                spriteText.Text = value;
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
            spriteText = base.gameObject.GetComponent<SpriteText>();
        }

        // Follow the attribute "ContextMenu" on Unity for more information
        [ContextMenu("Update Bind")]
        public override void Bind()
        {
            base.Bind();
        }

        // Follow the attribute "ContextMenu" on Unity for more information
        [ContextMenu("Update Froce Bind")]
        protected override void ForceBind()
        {
            base.ForceBind();
        }

        // Follow the attribute "ContextMenu" on Unity for more information
        [ContextMenu("Parse path")]
        protected override void ParsePropertyPath()
        {
            base.ParsePropertyPath();
        }

        #endregion Member
    }
}
