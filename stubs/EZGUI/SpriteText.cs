// Stand-in for EZ GUI's SpriteText: a text label. Nothing is drawn; it holds its text and hidden
// state.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public string text = string.Empty;

    bool hidden;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public void Hide(bool tf)
    {
        hidden = tf;
    }

    public bool IsHidden()
    {
        return hidden;
    }

    public void SetColor(Color c)
    {
    }
}
