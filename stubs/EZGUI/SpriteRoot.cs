// Stand-in for EZ GUI / SpriteManager 2: the base of a sprite. Nothing is drawn; the sprite holds
// its size, colour and clipping.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    public Color color = Color.white;

    bool clippingIgnored;
    Rect3D clippingRect;

    public bool ignoreClipping
    {
        get { return clippingIgnored; }
        set { clippingIgnored = value; }
    }

    public Rect3D ClippingRect
    {
        get { return clippingRect; }
        set { clippingRect = value; }
    }

    public virtual void Hide(bool tf)
    {
    }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public virtual void SetColor(Color c)
    {
        color = c;
    }

    public void SetMaterial(Material mat)
    {
    }

    public void SetLowerLeftPixel(float x, float y)
    {
    }

    public void SetPixelDimensions(float x, float y)
    {
    }
}
