// Stand-in for EZ GUI: a control that holds other controls (panels, list items).
using UnityEngine;

public interface IUIContainer
{
    void AddChild(GameObject child);
}
