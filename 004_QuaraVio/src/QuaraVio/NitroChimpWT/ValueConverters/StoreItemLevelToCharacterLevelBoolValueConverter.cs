/*
 * Returns true while a store item stays locked by the player's level, for use as a binding
 * converter. The profile experience manager comes from Quavarel on first use and is cached until
 * the component is destroyed. An item counts as unlocked once the player's level reaches its
 * required level or once it has been bought.
 */
using QuaraVio.ObmeZaWTCore.Controllers;
namespace QuaraVio.NitroChimpWT.ValueConverters
{
    #region Using Statements
    using Core;
    using UnityEngine;
    using Core.Binding;
    using QuaraVio.Store.StoreEntities;
    using NitroChimpWTCore.Controllers;
    #endregion
    /// <summary>
    /// Returns true while a store item is still locked by the player's level
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Value Converters/Store Item level to Character level bool")]
    public class StoreItemLevelToCharacterLevelBoolValueConverter : ValueConverterBase
    {
        #region Private Variables
        private ProfileExperienceManager profileExperienceManager;
        #endregion
        #region Properties
        /// <summary>
        /// Resolves from Quavarel on the first read that finds a registration and caches it; while
        /// nothing is registered it stays null and the lookup is retried on each read.
        /// </summary>
        public ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                }

                return profileExperienceManager;
            }
        }
        #endregion
        #region Main Methods
        public override object ConvertTo(object originalValue)
        {
            // Starts as true, so a missing manager or a value that is not a SingleStoreItem reads
            // as locked.
            bool result = true;
            
            if (ProfileExperienceManager != null)
            {
                SingleStoreItem storeItem = originalValue as SingleStoreItem;
                if (storeItem != null)
                {
                    Quavarel.Log("player exp: " + ProfileExperienceManager.CurrentExperienceRow.Level + "store level: " + storeItem.RequiredLevel);
                    // For example, player level 5 and required level 7 on an unbought item keeps
                    // true; level 7, or any bought item, gives false.
                    if (ProfileExperienceManager.CurrentExperienceRow.Level >= storeItem.RequiredLevel || storeItem.IsItemPurchased)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }
        private void OnDestroy()
        {
            // Drops the cached manager so the destroyed component holds no reference to it.
            this.profileExperienceManager = null;
        }
        #endregion
    }
}
