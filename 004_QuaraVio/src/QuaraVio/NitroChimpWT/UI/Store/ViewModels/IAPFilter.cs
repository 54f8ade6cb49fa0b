namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    /// <summary>
    /// Which in-app purchase packs the IAP store lists.
    /// </summary>
    public enum IAPFilter
    {
        /// <summary>
        /// Every pack.
        /// </summary>
        Full,

        /// <summary>
        /// Only the bundles (packs holding catalogue items).
        /// </summary>
        Bundle,

        /// <summary>
        /// Only the currency packs.
        /// </summary>
        Currency
    }
}
