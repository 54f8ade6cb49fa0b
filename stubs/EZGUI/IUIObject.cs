// Stand-in for EZ GUI (Above and Beyond Software): the interface of a UI control that carries a
// data object and reports pointer input to a delegate.
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
    GameObject gameObject { get; }

    object Data { get; set; }

    void SetInputDelegate(EZInputDelegate del);
}
