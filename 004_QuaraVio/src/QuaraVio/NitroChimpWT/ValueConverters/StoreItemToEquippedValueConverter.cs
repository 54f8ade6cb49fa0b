/*
 * Turns a store item into whether the inventory bag reports its contained item as equipped. The
 * bag is resolved from Quavarel on first use and cached until the component is destroyed.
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

    /// <summary>
    /// Converts a store item into a bool telling whether its contained item is equipped
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item to equipped value")]
    public class StoreItemToEquippedValueConverter : ValueConverterBase
    {
        #region Private Variables
        private IInventoryBag inventoryBag;
        #endregion

        #region Properties
        /// <summary>
        /// Resolves from Quavarel on the first read that finds a registration; stays null, and is
        /// retried on each read, until one exists.
        /// </summary>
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
            // Returns false when there is no bag, when the value is not a SingleStoreItem, or when
            // the item holds nothing.
            bool result = false;
            
            if (InventoryBag != null)
            {
                SingleStoreItem storeItem = originalValue as SingleStoreItem;

                if (storeItem != null && storeItem.ContainedItem != null)
                {
                    result = InventoryBag.IsItemEquipped(storeItem.ContainedItem);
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
