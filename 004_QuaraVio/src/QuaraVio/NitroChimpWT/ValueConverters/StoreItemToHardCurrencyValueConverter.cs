/*
 * Turns a store item into a display string of its hard-currency cost for fast delivery. The price
 * comes from a store time price manager, which is resolved from Quavarel on first use and cached
 * until the component is destroyed.
 */
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using QuaraVio.Store.Controllers;
    using Core.Binding;
    using QuaraVio.Store.StoreEntities;
    #endregion
    /// <summary>
    /// Converts a store item into a string containing its cost for deliver fast
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item to hard currency value")]
    public class StoreItemToHardCurrencyValueConverter : ValueConverterBase
    {
        #region Private Variables
        private StoreTimePriceManagerBase storeTimePriceManager;
        #endregion

        #region Properties
        /// <summary>
        /// Resolves from Quavarel on the first read that finds a registration; until then it
        /// returns null and retries on each read.
        /// </summary>
        protected StoreTimePriceManagerBase StoreTimePriceManager
        {
            get
            {
                if (storeTimePriceManager == null && Quavarel.CanResolve<StoreTimePriceManagerBase>())
                {
                    storeTimePriceManager = Quavarel.Resolve<StoreTimePriceManagerBase>();
                }

                return storeTimePriceManager;
            }
        }
        #endregion

        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            // Returned when the value is not a StoreItem or when no price manager can be resolved.
            string result = "0";

            StoreItem originalItem = originalValue as StoreItem;
            
            if (originalItem != null && StoreTimePriceManager != null)
            {
                // The N0 format rounds to whole numbers and groups thousands in the current
                // culture; for example, 12500 shows as "12,500" under an English culture.
                result = StoreTimePriceManager.HardCurrencyValueDeliverFastStoreItem(originalItem).ToString("N0");
            }

            return result;
        }
        private void OnDestroy()
        {
            this.storeTimePriceManager = null;
        }
        #endregion
    }
}
