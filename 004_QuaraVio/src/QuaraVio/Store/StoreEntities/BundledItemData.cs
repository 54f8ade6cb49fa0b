using System;

namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// One catalogue item contained in a bundle: the key it is looked up by and its category.
    /// </summary>
    [Serializable]
    public class BundledItemData
    {
        public string ItemId { get; set; }
        public int ItemCategory { get; set; }
    }
}
