// Stand-in for EZ GUI's UIPanel: a group of controls that is brought in (shown: its object turns
// active) or dismissed (hidden: its object turns inactive). Transitions end at once.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour, IUIContainer
{
    readonly List<GameObject> children = new List<GameObject>();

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
        if (!children.Contains(child))
        {
            children.Add(child);
        }
    }
}
