/*
 * Scrolls a store list so that the first item not yet purchased comes into view, using a 0.5
 * scroll time and spring easing.
 */
using QuaraVio.Store.StoreEntities;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    [AddComponentMenu("NitroChimpWT/UI/ViewModel store items source binding selector")]
    public class ViewModelStoreItemSourceBinding : ViewModelItemSourceBinding
    {   
        protected override void CustomScrollPositionItem(IList bindableList)
        {
            if (bindableList != null)
            {
                // Stays 0 when every item is purchased or none is a StoreItem. Example: a list of
                // purchased, purchased, unpurchased scrolls to index 2.
                var eventIndex = 0;
                StoreItem storeItem = null;
                for (int i = 0; i < bindableList.Count; i++)
                {
                    storeItem = bindableList[i] as StoreItem;
                    if (storeItem != null && !storeItem.IsItemPurchased)
                    {
                        eventIndex = i;
                        break;
                    }                    
                }

                if (DisplayList != null)
                {
                    DisplayList.ScrollToItem(eventIndex, 0.5f, EZAnimation.EASING_TYPE.Spring);
                }
            }
        }
    }
}
