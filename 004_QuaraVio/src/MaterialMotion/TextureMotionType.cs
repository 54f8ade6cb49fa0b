/*
 * Texture animation modes: scroll, scale or flipbook, numbered 0 to 2.
 */
namespace MaterialMotion
{
    public enum TextureMotionType
    {
        scroll, 
        scale,
        flipbook
    }
}
