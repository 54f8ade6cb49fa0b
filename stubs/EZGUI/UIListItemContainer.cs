// Stand-in for EZ GUI's UIListItemContainer: a list item made of several controls. It carries a
// data object and keeps the controls added to it. Pointer input reaches it only through OnInput
// (called by a test or host in place of EZ GUI's UIManager), which passes it to the input delegate.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIContainer, IUIListObject
{
    readonly List<GameObject> children = new List<GameObject>();
    EZInputDelegate inputDelegate;

    public object Data { get; set; }

    public void AddChild(GameObject child)
    {
        if (!children.Contains(child))
        {
            children.Add(child);
        }
    }

    public void SetInputDelegate(EZInputDelegate del)
    {
        inputDelegate = del;
    }

    public void OnInput(POINTER_INFO ptr)
    {
        ptr.targetObj = this;
        if (inputDelegate != null)
        {
            inputDelegate(ref ptr);
        }
    }
}
