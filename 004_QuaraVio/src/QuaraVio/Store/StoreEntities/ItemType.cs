namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// Kinds of store item read from StoreItem.ItemCategory.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Manager items are not part of this game's catalogue, so the value lies outside the
        /// category numbers and no item of the catalogue is one.
        /// </summary>
        Manager = -1
    }
}
