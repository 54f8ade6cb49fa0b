using System;
using QuaraVio.Contracts.Repository;

namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// Base for virtual store items that can be purchased with real money. Intended to be inherited by
    /// other classes that add virtual item-specific data.
    /// </summary>
    [Serializable]
    public abstract class VirtualStoreItemBase : IItem
    {
        /// <summary>
        /// No public setter, so the id only changes through this class.
        /// </summary>
        private string id;
        
        /// <summary>
        /// Represents a numeric ItemVersion. 
        /// Defaults to 0.
        /// </summary>
        private int itemVersion;
        
        /// <summary>
        /// The currency code of the currency used to retrieve this item's localized price, when available.
        /// </summary>
        private string currencyCode;
        
        /// <summary>
        /// The item's localized price, when available.
        /// </summary>
        private string localPrice;

        /// <summary>
        /// Represents the IAP item id of this virtual store item. Can be different than the store item id, if one
        /// needs IAP item ids that cannot or should not be represented by <see cref="Id"/>
        /// </summary>
        public string IapItemId { get; set; }

        /// <summary>
        /// Denotes if the item is consumable (i.e., enables getting repurchased) or not.
        /// </summary>
        public bool IsConsumable { get; set; }

        /// <summary>
        /// Protected so only subclasses create items.
        /// </summary>
        protected VirtualStoreItemBase()
        {
        }

        /// <summary>
        /// The item ID for this store item.
        /// </summary>
        public string Id
        {
            get { return id; }
            private set { id = value; }
        }

        /// <summary>
        /// Represents a numeric ItemVersion. 
        /// Defaults to 0.
        /// </summary>
        public int ItemVersion
        {
            get { return itemVersion; }
            set { itemVersion = value; }
        }

        /// <summary>
        /// If data is available, the item's localized price.
        /// </summary>
        public string LocalPrice
        {
            // Null until SetLocalizedPrice runs, which happens only once store data is available.
            get { return localPrice; }
        }

        /// <summary>
        /// If data is available, the code of the currency used to determine this item's price.
        /// </summary>
        public string CurrencyCode
        {
            get { return currencyCode; }
        }

        /// <summary>
        /// Sets the localized price and the currency code fields for this item.
        /// </summary>
        /// <param name="retrievedCurrencyCode">The three letter currency code.</param>
        /// <param name="retrievedPrice">The item's localized price.</param>
        public virtual void SetLocalizedPrice(string retrievedCurrencyCode, string retrievedPrice)
        {
            // Both fields are set together so the price never pairs with a stale currency code;
            // values are stored as given, with no format check.
            currencyCode = retrievedCurrencyCode;
            localPrice = retrievedPrice;
        }
    }
}
