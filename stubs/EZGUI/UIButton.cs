// Stand-in for EZ GUI's UIButton. Nothing raycasts here, so a button gets pointer input only
// through OnInput (called by a test or host in place of EZ GUI's UIManager): an enabled button
// passes it to its input delegate and, for a press, tells its value-changed delegate.
using UnityEngine;

public class UIButton : AutoSpriteBase, IUIListObject
{
    public bool controlIsEnabled = true;
    public bool repeat;

    EZInputDelegate inputDelegate;
    EZValueChangedDelegate changeDelegate;

    public object Data { get; set; }

    public Camera RenderCamera { get; set; }

    public void SetInputDelegate(EZInputDelegate del)
    {
        inputDelegate = del;
    }

    public void SetValueChangedDelegate(EZValueChangedDelegate del)
    {
        changeDelegate = del;
    }

    public void OnInput(POINTER_INFO ptr)
    {
        if (!controlIsEnabled)
        {
            return;
        }
        ptr.targetObj = this;
        if (inputDelegate != null)
        {
            inputDelegate(ref ptr);
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && changeDelegate != null)
        {
            changeDelegate(this);
        }
    }
}
