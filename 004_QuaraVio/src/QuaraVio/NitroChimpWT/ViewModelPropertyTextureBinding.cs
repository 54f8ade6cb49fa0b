/*
 * Copies a bound Texture onto the cached material's main texture. Other values, or a missing
 * material, change nothing.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelPropertyTextureBinding : ViewModelTextureBinding
    {
        protected override void AssignValue(object result)
        {
            var newTexture = result as Texture;
            if (newTexture != null && MaterialCache != null)
            {
                MaterialCache.mainTexture = newTexture;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
