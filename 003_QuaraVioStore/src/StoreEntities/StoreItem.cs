using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Util;
using QuaraVio.Core.Util;
using QuaraVio.Store.Currencies;

namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// An entry of the store catalogue: what it contains, its price, and its purchase and delivery
    /// state. An item takes TimeToDeliverItem (an offset from DateTime.MinValue) to arrive after
    /// it is bought; DateTime.MinValue as PurchasedTime means never bought.
    /// </summary>
    [Serializable]
    public class StoreItem : IRepositoryEntityBase
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public int ItemVersion { get; set; }
        public string ModifiedDateString { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// With ReadIdAsLocalizationKey the name shown is the Id looked up in this sheet.
        /// </summary>
        public bool ReadIdAsLocalizationKey { get; set; }
        public string LocalizationSheetId { get; set; }
        public int ItemCategory { get; set; }
        public int ItemClass { get; set; }
        public int Cuantity { get; set; }
        public bool IsNew { get; set; }
        public int RequiredLevel { get; set; }
        public int RequiredZone { get; set; }
        /// <summary>
        /// The control groups that see this item.
        /// </summary>
        public ControlGroup ControlGroup { get; set; }
        public string DisplayItemPath { get; set; }
        public string DisplayLocalItemPath { get; set; }
        /// <summary>
        /// The discount, as a fraction of the price.
        /// </summary>
        public float DealValue { get; set; }
        public string DealText { get; set; }
        public string OffText { get; set; }
        public string IapBonus { get; set; }
        /// <summary>
        /// The item is not on sale before this date; DateTime.MinValue means always.
        /// </summary>
        public DateTime DateToEnableItem { get; set; } = DateTime.MinValue;
        public Currency Price { get; set; } = new Currency();
        public IItem[] ContainedItems { get; set; } = new IItem[0];
        public Currency[] ContainedCurrency { get; set; } = new Currency[0];
        public DateTime PurchasedTime { get; set; } = DateTime.MinValue;
        public DateTime DeliveredTime { get; set; } = DateTime.MinValue;
        public DateTime TimeToDeliverItem { get; set; } = DateTime.MinValue;

        public DateTime ModifiedDate
        {
            get { return ModifiedDateString.ParseSerializedStringToDateTime(); }
        }

        /// <summary>
        /// Now less the delivery date: negative while the item is on its way.
        /// </summary>
        public TimeSpan TimeToDeliverTime
        {
            get { return DateTime.Now - DeliveredTime; }
        }

        public bool IsItemPurchased
        {
            get { return PurchasedTime > DateTime.MinValue; }
        }

        public bool IsItemDelivered
        {
            get { return IsItemPurchased && DeliveredTime <= DateTime.Now; }
        }

        public bool IsItemPurchasedNotDelivered
        {
            get { return IsItemPurchased && !IsItemDelivered; }
        }

        /// <summary>
        /// The delivery date follows from the purchase time and the time to deliver.
        /// </summary>
        public void RecalculateDeliveryDate()
        {
            DeliveredTime = IsItemPurchased ? PurchasedTime + (TimeToDeliverItem - DateTime.MinValue) : DateTime.MinValue;
        }

        /// <summary>
        /// Delivers the item at once.
        /// </summary>
        public void RecalculateDeliverNow()
        {
            DeliveredTime = DateTime.Now;
        }
    }
}
