using System.Collections.Generic;
using QuaraVio.Store.Controllers;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Commons
{
    /// <summary>
    /// What the game's platform stores (Google Play, the dummy store) share on top of the store
    /// library's virtual store: the products a restore found.
    /// </summary>
    public abstract class VirtualStoreCommons : VirtualStoreManagerBase
    {
        /// <summary>
        /// Product ids, without the build prefix, of the non-consumable purchases (bundles, ad
        /// removal) that RestorePurchases found on the account. Null until a restore has found one;
        /// the store view model hands them out again and takes them off the list.
        /// </summary>
        public List<string> RestorableProductIds { get; protected set; }
    }
}
