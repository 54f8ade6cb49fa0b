// Stand-in for EZ GUI's UIListItemContainer: a list item made of several controls. It carries a
// data object. Nothing raycasts here, so no pointer input reaches it and its input delegate is never
// called.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIContainer, IUIListObject
{
    public object Data { get; set; }

    public void AddChild(GameObject child)
    {
    }

    public void SetInputDelegate(EZInputDelegate del)
    {
    }
}
