/*
 * Holds one product's data as delivered by RequestProductDataAsync, which fills the store cache
 * and availability checks; values are set only through the constructor and read back through
 * getters.
 */
namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// A structure containing data from virtual store items.
    /// </summary>
    public struct VirtualStoreItemData
    {
        private string iapId;
        private string price;
        private string localCurrencyCode;
        private string itemName;

        public VirtualStoreItemData(string newIapId, string newPrice, string newCurrencyCode, string newName)
        {
            iapId = newIapId;
            price = newPrice;
            localCurrencyCode = newCurrencyCode;
            itemName = newName;
        }

        /// <summary>
        /// Compared by exact string equality with the full ID from GetFullIapItemId, so it must
        /// carry the prefix, e.g. "shop" and "gems" give "shop.gems".
        /// </summary>
        public string IapId
        {
            get { return iapId; }
        }

        public string Price
        {
            get { return price; }
        }

        public string LocalCurrencyCode
        {
            get { return localCurrencyCode; }
        }

        public string ItemName
        {
            get { return itemName; }
        }
    }
}
