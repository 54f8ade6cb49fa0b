namespace QuaraVio.NitroChimpWT.UI
{
    /// <summary>
    /// The sections of the store screen. The value is the store loader's ActiveSceneIndex and the
    /// index sent with StoreSectionLoadedEvent; the navigation bar lists the sections from 1 on.
    /// </summary>
    public enum StoreSection
    {
        Characters = 1,
        Parts = 2,
        Bikes = 3,
        PowerUps = 4,
        Accessorires = 5,
        Resources = 6,
        PreRace = 7,
        Profile = 8,
        Upgrades = 9
    }
}
