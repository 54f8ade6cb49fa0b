/*
 * Counts how many of an item the inventory bag holds, returning the count boxed as an int. It
 * accepts either a SingleStoreItem, and then counts its contained item, or a bare repository item.
 * The bag is resolved from Quavarel on first use and cached until the component is destroyed.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using Core.Binding;
    using Contracts.Store;
    using QuaraVio.Store.StoreEntities;
    #endregion

    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item to Item Cuantity")]
    public class StoreItemToItemCuantitylValueConverter : ValueConverterBase
    {
        #region Private Variables
        private IInventoryBag inventoryBag;
        #endregion

        #region Properties
        public IInventoryBag InventoryBag
        {
            get
            {
                if (inventoryBag == null && Quavarel.CanResolve<IInventoryBag>())
                {
                    inventoryBag = Quavarel.Resolve<IInventoryBag>();
                }

                return inventoryBag;
            }
        }
        #endregion

        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            // Stays 0 when there is no bag or when the value is neither kind of item.
            int result = 0;

            if (InventoryBag != null)
            {
                SingleStoreItem storeItem = originalValue as SingleStoreItem;
                if (storeItem != null && storeItem.ContainedItem != null)
                {
                    result = InventoryBag.ItemQuantity(storeItem.ContainedItem);
                }
                else
                {
                    // Also reached for a SingleStoreItem without a contained item; the value is
                    // then counted only if it is itself an IItem.
                    var item = originalValue as Contracts.Repository.IItem;
                    if (item != null)
                    {
                        result = InventoryBag.ItemQuantity(item);
                    }
                }
            }

            return result;
        }
        private void OnDestroy()
        {
            // Releases the cached bag when the component is destroyed.
            this.inventoryBag = null;
        }
        #endregion
    }
}
