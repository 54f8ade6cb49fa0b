/*
 * Reports whether the inventory bag classes an item as a power-up. It accepts a SingleStoreItem,
 * and then checks its contained item, or a bare repository item. The bag is resolved from Quavarel
 * on first use and cached until destroy.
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

    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item to Power-Up Bool")]
    public class StoreItemToPowerUpBoolValueConverter : ValueConverterBase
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
            // Stays false when there is no bag or when the value is neither kind of item.
            bool result = false;
            
            if (InventoryBag != null)
            {
                SingleStoreItem storeItem = originalValue as SingleStoreItem;
                
                if (storeItem != null && storeItem.ContainedItem != null)
                {
                    result = InventoryBag.IsPowerUp(storeItem.ContainedItem);
                }
                else
                {
                    // Also reached for a SingleStoreItem with no contained item; the value is then
                    // checked only if it is itself an IItem.
                    var item = originalValue as Contracts.Repository.IItem;
                    if (item != null)
                    {
                        result = InventoryBag.IsPowerUp(item);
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
