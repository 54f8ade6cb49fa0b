/*
 * Store item that adds optional bundle contents, a local IAP flag and a list of contained virtual
 * currencies to VirtualStoreItemBase. Its resource accessors read the Resource of a contained
 * currency and return null instead of going out of range.
 */
using System;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.Adapters.Store
{
    [Serializable]
    public class VirtualStoreItem : VirtualStoreItemBase
    {
		private BundledItemData[] bundledItems = null;

		private bool isLocalIAP = false;

		/// <summary>
		/// This starts as an empty array, so index checks work before any currencies are assigned.
		/// </summary>
		private VirtualCurrency[] containedCurrencies = new VirtualCurrency[0];

        public VirtualStoreItem()
        {

        }

        /// <summary>
        /// Returns false both when no bundle array is set and when the array is empty.
        /// </summary>
        public bool IsBundleItem
        {
            get
                {
                return bundledItems != null && bundledItems.Length > 0;
            }
        }

        public VirtualCurrency[] ContainedCurrencies
        {
            get
                {
                return containedCurrencies;
            }
            set
                {
                containedCurrencies = value;
            }
        }

        /// <summary>
        /// Returns the first currency's resource, or null when there are no currencies.
        /// </summary>
        public Resource ContainedResource
        {
            get
                {
                    return  ContainedResourceAt(0);
            }
        }

        public BundledItemData[] BundledItems
        {
            get
                {
                return bundledItems;
            }
            set
                {
                bundledItems = value;
            }
        }

        public bool IsLocalIAP
        {
            get
                {
                return isLocalIAP;
            }
            set
                {
                isLocalIAP = value;
            }
        }

        public Resource ContainedResourceAt(int index)
        {
            Resource ret = null;

			// With two currencies, index 1 returns the second resource, while index 2 or -1
			// returns null. ContainedCurrencies must not be null at this point.
			if (index > -1 && index < ContainedCurrencies.Length)
			{
				ret = this.ContainedCurrencies[index].Resource;
			}
            return ret;
        }
    }
}
