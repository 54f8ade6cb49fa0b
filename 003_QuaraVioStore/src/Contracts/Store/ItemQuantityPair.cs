using System;

namespace QuaraVio.Contracts.Store
{
    /// <summary>
    /// How many of a store item the player holds, when it was bought, and, once its delivery was
    /// cut short, how long it had waited (as an offset from DateTime.MinValue).
    /// </summary>
    [Serializable]
    public class ItemQuantityPair
    {
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public DateTime PurchasedTime { get; set; }
        public DateTime TimeToDeliverItem { get; set; }
    }
}
