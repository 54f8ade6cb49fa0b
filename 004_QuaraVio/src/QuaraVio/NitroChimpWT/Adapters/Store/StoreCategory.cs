namespace QuaraVio.NitroChimpWT.Adapters.Store
{
    /// <summary>
    /// The store catalogue categories. StoreItem.ItemCategory holds the int value of one of these,
    /// so the values are fixed: the per-category counters and PlayerPrefs keys of the player stats
    /// are indexed by them, and ItemCategories gives the same numbers to the store library.
    /// </summary>
    public enum StoreCategory
    {
        None = 0,
        Vehicle = 1,
        Character = 2,
        VehicleTires = 3,
        VehicleExhaust = 4,
        VehicleChassis = 5,
        VehicleEngine = 6,
        VehicleSuspension = 7,
        CharacterGearHead = 8,
        CharacterGearNeck = 9,
        CharacterGearBody = 10,
        InAppPurchase = 11,

        /// <summary>
        /// Currency packs are sold as in-app purchases, so they share that category.
        /// </summary>
        Currency = InAppPurchase,

        /// <summary>
        /// Consumable power-ups (chilli, super chilli...).
        /// </summary>
        PowerUps = 12,
        Hats = 13
    }
}
