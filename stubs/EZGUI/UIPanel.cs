// Stand-in for EZ GUI's UIPanel: a group of controls that is brought in (shown: its object turns
// active) or dismissed (hidden: its object turns inactive). Transitions end at once.
using UnityEngine;

public class UIPanel : MonoBehaviour, IUIContainer
{
    public void BringIn()
    {
        gameObject.SetActive(true);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
    }

    public void DismissImmediate()
    {
        gameObject.SetActive(false);
    }

    public void AddChild(GameObject child)
    {
    }
}
