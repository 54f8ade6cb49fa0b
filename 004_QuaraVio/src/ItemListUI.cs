/*
 * Keeps a list of ListItemUI children made from prefabs, grows its own RectTransform as items are
 * added, and moves itself inside a ScrollRect to bring an item into view. Start reads the attached
 * HorizontalOrVerticalLayoutGroup to decide the orientation. CreateItem uses that orientation and
 * the group's spacing to set the list's width or height. Removing and clearing update the internal
 * list and can also destroy the item objects, and the scrolling methods write the list's
 * anchoredPosition directly.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ItemListUI : UIBehaviour {




    public UnityEvent OnItemSelected;

    public ScrollRect scrollRect;

    public float scrollpos;

    private Transform myTransform;

    private RectTransform myRectTransform;

    private RectTransform scrollRectTransform;

    public enum LIST_ORIENTATION { HORIZONTAL = 0, VERTICAL = 1};

    private LIST_ORIENTATION listOrientation;

    /// <summary>
    /// Created in Awake. Count treats a null list as empty, but the other methods assume Awake has
    /// run.
    /// </summary>
    private List<ListItemUI> items;

    private HorizontalOrVerticalLayoutGroup layoutGroup;

    public Transform MyTransform
    {
        get
        {
            if (myTransform == null)
            {
                myTransform = GetComponent<Transform>();
            }

            return myTransform;
        }
    }

    public RectTransform MyRectTransform
    {
        get
        {
            if (myRectTransform == null)
            {
                myRectTransform = GetComponent<RectTransform>();
            }

            return myRectTransform;
        }
    }

    /// <summary>
    /// Stays null while scrollRect is unassigned, and ScrollToItem then throws when it calls
    /// InverseTransformPoint.
    /// </summary>
    public RectTransform ScrollRectTransform
    {
        get
        {
            if (scrollRectTransform == null && scrollRect != null)
            {
                scrollRectTransform = scrollRect.GetComponent<RectTransform>();
            }

            return scrollRectTransform;
        }
    }

    public int Count
    {
        get
        {
            if (items == null)
            {
                return 0;
            }

            return items.Count;
        }
    }

    public float ScrollPosition
    {
        get
        {
            return scrollpos;
        }
    }

    public LIST_ORIENTATION ListOrientation
    {
        get
        {
            return listOrientation;
        }
    }


    protected override void Awake()
    {
        base.Awake();

        items = new List<ListItemUI>();
    }

    protected override void Start()
    {

        // The group is read before base.Start. If none is attached, or it is a
        // HorizontalLayoutGroup, the list is treated as horizontal.
        layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();

        base.Start();

        if (layoutGroup is VerticalLayoutGroup)
        {
            listOrientation = LIST_ORIENTATION.VERTICAL;
        }
        else
        {
            listOrientation = LIST_ORIENTATION.HORIZONTAL;
        }

    }

    /// <summary>
    /// Instantiates the prefab and adds a ListItemUI if it has none. It then records the item,
    /// sizes the list along its axis to spacing times item count, and parents the item here. The
    /// prefab needs a RectTransform, since newObjectTransform is used without a check.
    /// </summary>
    public ListItemUI CreateItem(GameObject listItem)
    {


        var newObject = Instantiate(listItem, MyTransform.localPosition, MyTransform.localRotation);

        var newObjectTransform = newObject.GetComponent<RectTransform>();

        var listItemUI=newObject.GetComponent<ListItemUI>();

        if (listItemUI == null)
        {
            listItemUI = newObject.AddComponent<ListItemUI>();
        }

        items.Add(listItemUI);

        if (listOrientation == LIST_ORIENTATION.VERTICAL)
        {
            if (layoutGroup != null && MyRectTransform != null)
            {
                // With spacing 40 and a third item, the height becomes 40 * 3 = 120 and the width
                // is kept. The size depends only on spacing, not on the items' own sizes.
                MyRectTransform.sizeDelta = new Vector2(MyRectTransform.sizeDelta.x, layoutGroup.spacing * (items.Count));
            }           
        }
        else
        {
            if (layoutGroup != null && MyRectTransform != null)
            {
                MyRectTransform.sizeDelta = new Vector2(layoutGroup.spacing * (items.Count), MyRectTransform.sizeDelta.y);
            }                       
        }

        // Only a horizontal list gets its width set to spacing times count here.
        if (layoutGroup != null)
        {
            if (listOrientation == LIST_ORIENTATION.HORIZONTAL)
            {
                MyRectTransform.sizeDelta = new Vector2(layoutGroup.spacing * (items.Count), MyRectTransform.sizeDelta.y);
            }
        }
        else
        {
            // Reached when no layout group was found, including when CreateItem runs before Start;
            // the list is then not resized.
            QuaraVio.Core.Quavarel.Log("-->> transform gameobject name " + MyTransform.name);
        }

        // SetParent keeps the world placement by default, so scale and local position are reset
        // afterwards to put the item at the list's origin at scale 1.
        newObjectTransform.SetParent(MyTransform);
        newObjectTransform.localScale = Vector3.one;
        newObjectTransform.localPosition = Vector3.zero;

        return listItemUI;
    }

    public GameObject CreateItemObject(GameObject listItem)
    {
        return CreateItem(listItem).gameObject;       
    }

    public void RemoveItem(ListItemUI listItem,bool destroyItem=true)
    {
        int index=items.IndexOf(listItem);

        if (index >= 0)
        {
            RemoveItem(index, destroyItem);
        }
    }

    /// <summary>
    /// An index outside 0..Count-1 throws from the List indexer. The list's RectTransform size is
    /// left as it was.
    /// </summary>
    public void RemoveItem(int itemIndex,bool destroyItem=true)
    {
        if (destroyItem == true)
        {
            Destroy(items[itemIndex].gameObject);
        }

        items.RemoveAt(itemIndex);
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so the objects stay until then even
    /// though the list is already empty.
    /// </summary>
    public void ClearList(bool destroyItems=true)
    {
        if (destroyItems == true)
        {
            for (int i=0; i < items.Count; i++)
            {
                Destroy(items[i].gameObject);
            }
        }

        items.Clear();
    }

    /// <summary>
    /// Throws on an empty list, since items[0] is read without a check; ScrollToBottom reads
    /// items[Count-1] the same way.
    /// </summary>
    [ContextMenu("ScrollToTop")]
    public void ScrollToTop()
    {
        Debug.Log("scroll to top");
        ScrollToItem(items[0]);
    }

    [ContextMenu("ScrollToBottom")]
    public void ScrollToBottom()
    {
        Debug.Log("scroll to bottom");
        ScrollToItem(items[items.Count-1]);
    }

    public void ScrollToItem(ListItemUI item)
    {
        // Both positions are taken in the ScrollRect's local space, and their difference becomes
        // the list's anchoredPosition. With the list at (0, 0) and the item at (0, -150) in that
        // space, the result is (0, 150).
        MyRectTransform.anchoredPosition = (Vector2)ScrollRectTransform.InverseTransformPoint(MyRectTransform.position)- (Vector2)ScrollRectTransform.InverseTransformPoint(item.MyTransform.position);
    }

    public void ScrollToItem(int index)
    {
        ScrollToItem(items[index]);
    }

    public void ScrollListTo(float position)
    {
        ScrollTo(new Vector2(0, position));
    }

    public void ScrollTo(Vector2 position)
    {
        Debug.Log("scroll to " + position);
        MyRectTransform.anchoredPosition=position;
    }

    public void SetSelectedItem(int itemIndex)
    {

    }
}
