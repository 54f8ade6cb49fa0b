/*
 * Binds a texture property onto a sprite's material. When a sprite is assigned, it sets the
 * sprite's pixel region to the full texture and can rescale the sprite to the texture's aspect
 * ratio.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class ViewModelPropertySpriteTextureBinding : ViewModelTextureBinding
    {
        [SerializeField]
        private bool keepAspectRatio;

        [SerializeField]
        private bool keepWidth;

        [SerializeField]
        private SimpleSprite sprite;

        protected override void AssignValue(object result)
        {
            var newTexture = result as Texture;
            if (newTexture != null && MaterialCache != null)
            {
                MaterialCache.mainTexture = newTexture;

                if (sprite != null)
                {
                    // The region spans the whole texture: its lower-left corner is given as x 0
                    // and y equal to the texture height.
                    sprite.SetLowerLeftPixel(0, newTexture.height);
                    sprite.SetPixelDimensions(newTexture.width, newTexture.height);
                    sprite.SetMaterial(MaterialCache);

                    // Keeping aspect ration
                    if (keepAspectRatio)
                    {
                        // Example: a 200×100 texture gives a ratio of 2. For a 50×40 sprite,
                        // keepWidth sets the size to 50×25; otherwise the size becomes 80×40.
                        float ratio = (float)newTexture.width / (float)newTexture.height;
                        float spriteRatio = (float)sprite.width / (float)sprite.height;

                        float newWidth = (float)sprite.width / ratio;
                        float newHeight = ratio * (float)sprite.height;

                        if (keepWidth)
                        {
                            sprite.SetSize((float)sprite.width, newWidth);
                        }
                        else
                        {
                            sprite.SetSize(newHeight, (float)sprite.height);
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void Reset()
        {
            base.Reset();

            // An editor reset picks up a SimpleSprite on the same GameObject after applying the
            // base defaults.
            sprite = GetComponent<SimpleSprite>();
        }
    }
}
