namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// The StoreItem.ItemCategory values the store library itself tells apart.
    /// </summary>
    public static class ItemCategories
    {
        public const int MotorcycleBase = 1;
        public const int InAppPurchase = 11;

        /// <summary>
        /// Items that are handed out in quantity and never count as owned.
        /// </summary>
        public const int Bundle = 12;
    }
}
