/*
 * Shows category icons on a store entry for what its bundle contains. Awake hides all four icons,
 * and ToggleContentIcons switches on the icon for each category found among the bundled items of
 * the entry's first contained VirtualStoreItem.
 */
using UnityEngine;

using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Model;

public class StoreListItemContentToggler : MonoBehaviour
{
    [SerializeField] private StoreListItem listItem;
    [SerializeField] private GameObject bikeIconGO;
    [SerializeField] private GameObject helmetIconGO;
    [SerializeField] private GameObject suitIconGO;
    [SerializeField] private GameObject accesoryIconGO;

    private StoreItem item;

    /// <summary>
    /// Reads listItem.Item until it returns something non-null, then keeps that item until
    /// OnDestroy clears it.
    /// </summary>
    private StoreItem Item
    {
        get
        {
            if (item == null && listItem != null)
            {
                item = listItem.Item;
            }
            return item;
        }
    }

    /// <summary>
    /// This method only turns icons on; hiding them happens in Awake.
    /// </summary>
    public void ToggleContentIcons()
    {

        if (Item != null)
        {
            if (Item.ContainedItems != null && Item.ContainedItems.Length > 0)
            {
                VirtualStoreItem vsi = Item.ContainedItems[0] as VirtualStoreItem;
                if (vsi != null && vsi.BundledItems != null && vsi.BundledItems.Length > 0)
                {
                    for (int i = 0; i < vsi.BundledItems.Length; i++)
                    {
                        BundledItemData bd = vsi.BundledItems[i];
                        if (bd != null)
                        {
                            // Motorcycle bases use the named category, while the helmet, suit and
                            // accessory icons are chosen by category numbers 8, 10 and 9. Any
                            // other category shows no icon.
                            switch (bd.ItemCategory)
                            {
                                case ItemCategories.MotorcycleBase:
                                    ToggleIconGO(bikeIconGO, true);
                                    break;
                                case 8:
                                    ToggleIconGO(helmetIconGO, true);
                                    break;
                                case 10:
                                    ToggleIconGO(suitIconGO, true);
                                    break;
                                case 9:
                                    ToggleIconGO(accesoryIconGO, true);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }


    private void Awake()
    {
        ToggleIconGO(bikeIconGO, false);
        ToggleIconGO(helmetIconGO, false);
        ToggleIconGO(accesoryIconGO, false);
        ToggleIconGO(suitIconGO, false);
    }

    private void OnDestroy()
    {
        item = null;
    }

    /// <summary>
    /// Null targets are skipped, so any icon slot may be left unassigned in the inspector.
    /// </summary>
    private void ToggleIconGO(GameObject target, bool val = false)
    {
        if (target != null)
        {
            target.SetActive(val);
        }
    }
}
