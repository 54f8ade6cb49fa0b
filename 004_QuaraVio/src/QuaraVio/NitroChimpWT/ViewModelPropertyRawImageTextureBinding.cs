/*
 * Binds a view-model property to a UI RawImage. It supplies the converter assigned in the
 * inspector to the base binding and writes the result only when that result is a Texture. Updates
 * are skipped while the RawImage is missing or disabled.
 */
using QuaraVio.Core.Binding;
using QuaraVio.Contracts.UI;
using UnityEngine.UI;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelPropertyRawImageTextureBinding : ViewModelPropertyBaseBinding
    {
        [SerializeField]
        private RawImage rawImage;

        [SerializeField]
        private ValueConverterBase valueConverter;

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
                return rawImage != null && rawImage.enabled;
            }
        }

        protected override void OnDestroy()
        {
            this.rawImage = null;
            this.valueConverter = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Null or non-texture results keep the texture already shown rather than clearing it.
        /// </summary>
        protected override void AssignValue(object result)
        {
            var newTexture = result as Texture;
            if (newTexture != null && rawImage != null)
            {
                rawImage.texture = newTexture;
            }
        }

        // Reset to default values.
        protected override void Reset()
        {
            // When the component is reset in the editor, picks up a RawImage on the same
            // GameObject; stays null if there is none.
            rawImage = gameObject.GetComponent<RawImage>();
        }

        /// <summary>
        /// These overrides add inspector context-menu entries that call the matching base methods.
        /// </summary>
        [ContextMenu("Update Bind")]
        public override void Bind()
        {
            base.Bind();
        }

        [ContextMenu("Update Froce Bind")]
        protected override void ForceBind()
        {
            base.ForceBind();
        }

        [ContextMenu("Parse path")]
        protected override void ParsePropertyPath()
        {
            base.ParsePropertyPath();
        }
    }
}
