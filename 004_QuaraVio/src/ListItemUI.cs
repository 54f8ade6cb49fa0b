/*
 * Component on each list entry, with a RectTransform cached on first use for ItemListUI's
 * scrolling and an untyped Data slot for whatever object the caller attaches.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ListItemUI : MonoBehaviour {

    private RectTransform myTransform;

    private object data;

    public RectTransform MyTransform
    {
        get
        {
            if (myTransform == null)
            {
                myTransform = GetComponent<RectTransform>();
            }

            return myTransform;
        }
    }

    public object Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }
}
