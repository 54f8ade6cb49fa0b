/*
 * Writes a bound string into a UnityEngine.UI Text component, assigning only when the text
 * differs. Updates are allowed only while that component is set and enabled. The ContextMenu
 * overrides only call their base methods, so Bind, ForceBind and ParsePropertyPath can be run by
 * hand from the Inspector.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core.Binding;
using UnityEngine;
using UnityEngine.UI;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel 4.6 property binding")]
    public class ViewModelPropertyBindingNewUI : ViewModelPropertyBaseBinding
    {
        #region FieldsNotSerialized

        /// <summary>
        /// Despite its name, this field holds a UnityEngine.UI Text component.
        /// </summary>
        [SerializeField]
        private Text spriteText;

        [SerializeField]
        private ValueConverterBase valueConverter;

        #endregion FieldsNotSerialized

        #region Properties

        protected override IValueConverter ValueConverter => this.valueConverter;

        protected override bool IsUpdateable
        {
            // A missing or disabled Text makes the binding skip its updates.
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
            if (spriteText != null && spriteText.text != value)
            {
                spriteText.text = value;
            }
        }

        #endregion Methods

        #region Member

        /// <summary>
        /// When the component is added or reset in the Editor, the Text on the same GameObject is
        /// picked up.
        /// </summary>
        protected override void Reset()
        {
            spriteText = base.gameObject.GetComponent<Text>();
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
