// Stand-in for EZ GUI's UIScrollList: a list of items made from templates. CreateItem copies the
// template under the list (an item must carry an IUIListObject, as in EZ GUI, else null comes
// back); ScrollPosition runs from 0 (top) to 1 (end) and scrolling reaches its target at once.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    public Camera renderCamera;

    readonly List<IUIListObject> items = new List<IUIListObject>();
    float scrollPosition;

    public int Count
    {
        get { return items.Count; }
    }

    public float ScrollPosition
    {
        get { return scrollPosition; }
        set { scrollPosition = Mathf.Clamp01(value); }
    }

    public IUIListObject CreateItem(GameObject prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject copy = (GameObject)Instantiate(prefab, transform);
        IUIListObject item = copy.GetComponent<IUIListObject>();
        if (item == null)
        {
            Debug.LogError("The list item " + prefab.name + " has no IUIListObject component.");
            Destroy(copy);
            return null;
        }
        items.Add(item);
        return item;
    }

    public void ClearList(bool destroy)
    {
        foreach (IUIListObject item in items)
        {
            if (destroy && item.gameObject != null)
            {
                Destroy(item.gameObject);
            }
        }
        items.Clear();
    }

    public void ScrollListTo(float pos)
    {
        ScrollPosition = pos;
    }

    public void ScrollToItem(int index, float scrollTime, EZAnimation.EASING_TYPE easing)
    {
        ScrollPosition = items.Count > 1 ? (float)index / (items.Count - 1) : 0f;
    }

    public void SetSelectedItem(int index)
    {
    }
}
