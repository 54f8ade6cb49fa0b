namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// The Currency.Type values of a store item's price that the store library tells apart.
    /// </summary>
    public static class PriceTypes
    {
        /// <summary>
        /// Paid with real money through the platform store.
        /// </summary>
        public const int Currency = 0;
    }
}
