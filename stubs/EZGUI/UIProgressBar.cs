// Stand-in for EZ GUI's UIProgressBar: holds its fill value (0..1) and colour.
using UnityEngine;

public class UIProgressBar : AutoSpriteBase
{
    float value;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }

    public Color Color
    {
        get { return color; }
        set { SetColor(value); }
    }
}
