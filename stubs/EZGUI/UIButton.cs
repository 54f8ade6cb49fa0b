// Stand-in for EZ GUI's UIButton. Nothing raycasts here, so no pointer input reaches a button and
// its delegates are never called.
using UnityEngine;

public class UIButton : AutoSpriteBase, IUIListObject
{
    public bool controlIsEnabled = true;
    public bool repeat;

    public object Data { get; set; }

    public Camera RenderCamera { get; set; }

    public void SetInputDelegate(EZInputDelegate del)
    {
    }

    public void SetValueChangedDelegate(EZValueChangedDelegate del)
    {
    }
}
