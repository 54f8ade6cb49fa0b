// Stand-in for EZ GUI: what a control's input delegate is told about a pointer event: the kind of
// event, the control it hit, and whether the pointer is still down.
public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        PRESS
    }

    public INPUT_EVENT evt;
    public IUIObject targetObj;
    public bool active;
}
