/*
 * Builds and serves a store catalog of vehicles, characters, accessories and power-ups for the
 * game's store screens. When the component starts, it registers itself as a singleton and runs the
 * FillCatalog coroutine. That coroutine asks the resolved StoreManager to load or refresh the data
 * for each of the four categories, and each category's callback stores its list in a static
 * property. The public retrieval methods read those static lists, filtering by category, by
 * accessory slot, and by the player's level and zone from the resolved ProfileManager. OnDestroy
 * clears the lists so that a later instance fills them again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using RestSharp;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class StoreCatalogController : MonoBehaviour
    {
        /// <summary>
        /// These lists are static, so every instance shares them. Only the FillCatalog callbacks
        /// assign them, the retrieval methods read them, and OnDestroy sets them back to null.
        /// </summary>
        protected static IList<StoreItem> VehiclesList { get; set; }
        protected static IList<StoreItem> PowerupsList { get; set; }
        protected static IList<StoreItem> CharactersList { get; set; }
        protected static IList<StoreItem> AccessoriesList { get; set; }

        /// <summary>
        /// This flag is static and becomes true only after all four category callbacks have counted
        /// in. While it is true, FillCatalog skips its whole loading block.
        /// </summary>
        private static bool listFilled = false;
        /// <summary>
        /// Each category callback increments this per-instance counter once per fill. The fourth
        /// increment sets listFilled.
        /// </summary>
        private int listFillCount = 0;
        
        private StoreManager storeManager = null;
        private ProfileManager profileManager = null;

        #region Properties
        /// <summary>
        /// The manager is resolved lazily on first access. While Quavarel cannot resolve a
        /// ProfileManager this returns null, and it tries again on the next access.
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;

            }
        }

        public StoreManager StoreManager
        {
            get
            {
                // StoreManagerBase is resolved and cast with 'as'. If the registered instance is
                // not a StoreManager, the field stays null, the property returns null, and the
                // resolve is retried on the next access.
                if (storeManager == null && Quavarel.CanResolve<StoreManagerBase>())
                {
                    storeManager = Quavarel.Resolve<StoreManagerBase>() as StoreManager;
                }
                return storeManager;
            }
        }
        #endregion

        #region PublicContent
        /// <summary>
        /// Calls to regenerate the different lists in case the data has changed since last</summary>
        /// <returns>
        /// void</returns>
        public void ReloadCatalog()
        {
            // Both values are reset so that FillCatalog's listFilled guard passes and the counter
            // can reach exactly 4 again during this reload.
            listFilled = false;
            listFillCount = 0;

            // Passing true makes every category fetch its data again, even when deserialized data
            // is already present.
            StartCoroutine(FillCatalog(true));
        }

        /// <summary>
        /// Retrieves an item from the catalog based on the provided key.</summary>
        /// <param name="itemKey">
        /// A <see cref="System.String"/>
        /// The key for which an item is being searched</param>
        /// <param name="category">
        /// A <see cref="StoreCategory"/>
        /// Category to retrieve item</param>
        /// <returns>
        /// The <see cref="StoreItem"/></returns>
        public StoreItem RetrieveItem(string itemKey, StoreCategory category)
        {
            StoreItem item = null;
            IList<StoreItem> targetList = null;

            // Only the three accessory slots, PowerUps and Vehicle are mapped here. For Character
            // or any other category, targetList stays null and the method returns null.
            switch (category)
            {
                case StoreCategory.CharacterGearBody:
                case StoreCategory.CharacterGearNeck:
                case StoreCategory.CharacterGearHead:
                    targetList = AccessoriesList;
                    break;
                case StoreCategory.PowerUps:
                    targetList = PowerupsList;
                    break;
                case StoreCategory.Vehicle:
                    targetList = VehiclesList;
                    break;
            }

            if (targetList != null && targetList.Count > 0)
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    StoreItem currentItem = targetList[i];
                    // Keys are compared exactly, and the first match in list order is returned, so
                    // a later item with the same key is never reached.
                    if (currentItem.Key == itemKey)
                    {
                        item = currentItem;
                        break;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// RetrieveItem first, then the whole category list (locked items included), which also
        /// covers the categories RetrieveItem does not map; null for an empty key.
        /// </summary>
        public StoreItem RetrieveItemFromCategory(string itemKey, StoreCategory category)
        {
            StoreItem item = null;

            // A null or empty key returns null without searching any list.
            if (!string.IsNullOrEmpty(itemKey))
            {
                item = RetrieveItem(itemKey, category);
                if (item == null)
                {
                    // The fallback passes hideLockedItems false, so an item the player has not
                    // unlocked is still found. It also covers Character, which RetrieveItem leaves
                    // unmapped.
                    item = RetrieveStoreItems(category, false, false).Find(listedItem => listedItem.Key == itemKey);
                }
            }

            return item;
        }

        /// <summary>
        /// Returns all vehicles and accessories from store that have a matching unlockLevel</summary>
        /// <param name="unlockLevel">
        /// A <see cref="System.Int32"/>
        /// Search for unlock level on item</param>
        /// <returns>
        /// The <see cref="List{StoreItem}"/></returns>
        public List<StoreItem> RetrieveUnlockedItemsOnLevel(int unlockLevel)
        {
            List<StoreItem> returnObj = new List<StoreItem>();

            // Results are concatenated in this order: vehicles, then body, neck and head
            // accessories. Power-ups and characters are not part of this result.
            returnObj.AddRange(RetrieveUnlockedItemsOnLevel(StoreCategory.Vehicle, unlockLevel));
            returnObj.AddRange(RetrieveUnlockedItemsOnLevel(StoreCategory.CharacterGearBody, unlockLevel));
            returnObj.AddRange(RetrieveUnlockedItemsOnLevel(StoreCategory.CharacterGearNeck, unlockLevel));
            returnObj.AddRange(RetrieveUnlockedItemsOnLevel(StoreCategory.CharacterGearHead, unlockLevel));

            return returnObj;
        }

        /// <summary>
        /// Retrieves store items from catalog list based on the provided category.</summary>
        /// <param name="category">
        /// A <see cref="StoreCategory"/>
        /// The category to filter on the catalog list.</param>
        /// <param name="hideLockedItems">
        /// A <see cref="System.Boolean"/>
        /// Parameter used to show/hide locked items (unlock items only).</param>
        /// <returns>
        /// The <see cref="List{StoreItem}"/>.</returns>
        public List<StoreItem> RetrieveStoreItems(StoreCategory category, bool filterAccessoriesByCharacters = false, bool hideLockedItems = true)
        {
            List<StoreItem> returnObj = new List<StoreItem>();
            IList<StoreItem> targetList = null;
            // Level and zone fall back to 0 when there is no profile. With hideLockedItems, only
            // items that require level 0 and zone 0 then pass.
            int currentPlayerLevel = (this.ProfileManager == null || this.ProfileManager.CurrentPlayerProfile == null) ? 0 : this.ProfileManager.CurrentPlayerProfile.CurrentLevel;
            int currentPlayerZone = (this.ProfileManager == null || this.ProfileManager.CurrentPlayerProfile == null) ? 0 : this.ProfileManager.CurrentPlayerProfile.LastUnlockedZone;

            // Between them, the two switches map five categories. Any other category leaves
            // targetList null, so an empty list is returned.
            switch (category)
            {
                case StoreCategory.CharacterGearBody:
                case StoreCategory.CharacterGearNeck:
                case StoreCategory.CharacterGearHead:
                    targetList = AccessoriesList;
                    break;
                case StoreCategory.PowerUps:
                    targetList = PowerupsList;
                    break;
            }

            switch (category)
            {
                case StoreCategory.Vehicle:
                    targetList = VehiclesList;
                    break;
                case StoreCategory.Character:
                    targetList = CharactersList;
                    break;
            }

            if (targetList != null && targetList.Count > 0)
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    StoreItem currentItem = targetList[i];

                    // Items that are null or have no contained items are skipped in every
                    // category.
                    if (currentItem != null && currentItem.ContainedItems != null && currentItem.ContainedItems.Length > 0)
                    {
                        switch (category)
                        {
                            //No need to filter by characters
                            case StoreCategory.Character:
                            case StoreCategory.Vehicle:
                                // Worked example: at player level 5 and zone 2, an item needing
                                // level 5 and zone 3 is left out while hideLockedItems is true.
                                // With hideLockedItems false, the else branch adds it anyway.
                                if (hideLockedItems && currentPlayerLevel >= currentItem.RequiredLevel && currentPlayerZone >= currentItem.RequiredZone)
                                {
                                    returnObj.Add(currentItem);
                                }
                                else if (!hideLockedItems)
                                {
                                    returnObj.Add(currentItem);
                                }
                                break;
                            case StoreCategory.CharacterGearHead:
                            case StoreCategory.CharacterGearNeck:
                            case StoreCategory.CharacterGearBody:
                                if (currentItem.ContainedItems != null && currentItem.ContainedItems.Length > 0)
                                {
                                    // An accessory is listed only when it belongs to the requested
                                    // slot and its first contained item is a CharacterPart.
                                    CharacterPart containedItem = currentItem.ContainedItems[0] as CharacterPart;
                                    // AccessoriesList holds all three slots. Comparing
                                    // ItemCategory with the enum's int value narrows it to the
                                    // requested slot, for example only head items for
                                    // CharacterGearHead.
                                    if (containedItem != null && currentItem.ItemCategory == (int)category)
                                    {
                                        if (hideLockedItems && currentPlayerLevel >= currentItem.RequiredLevel && currentPlayerZone >= currentItem.RequiredZone)
                                        {
                                            returnObj.Add(currentItem);
                                        }
                                        else if (!hideLockedItems)
                                        {
                                            returnObj.Add(currentItem);
                                        }
                                    }
                                }
                                break;
                            default:
                                returnObj.Add(currentItem);
                                break;
                        }
                    }
                }
            }

            return returnObj;
        }
        #endregion
        #region PrivateContent

        /// <summary>
        /// This coroutine refreshes or builds each category in turn: vehicles, characters,
        /// accessories, then power-ups. It waits on each data download before it starts the next.
        /// </summary>
        IEnumerator FillCatalog(bool overrideCheck = false)
        {
			// Yielding null here means the loading below starts on a later frame, not within the
			// same call that started the coroutine.
			yield return null;//Wait a frame
			
            // Loading is skipped when the lists are already filled or when no StoreManager can be
            // resolved.
            if (!listFilled && StoreManager != null)
            {
                string defaultBalanceDataUrl = string.Empty;
                string cachedDataUrl = string.Empty;
                string dataUrl = string.Empty;

                StoreCategory category = StoreCategory.None;
                //-------------------------------Vehicle--------------------------------------
                if (overrideCheck || StoreManager.DeserializedVehicleData == null && StoreManager.EnabledBalance)
                {
                    category = StoreCategory.Vehicle;
                    // The container coroutine is given three URLs for this category: the default
                    // balance URL, the cached URL (requested with true), and the regular data URL.
                    defaultBalanceDataUrl = StoreManager.GetDefaultDataUrl(category);
                    cachedDataUrl = StoreManager.GetCategoryDataUrl(category, true);
                
                    dataUrl = StoreManager.GetCategoryDataUrl(category);

                    // The yield return holds FillCatalog until the download coroutine finishes. A
                    // null collection leaves the previous deserialized data in place.
                    // GetVehiclesAsync still runs either way, and its callback may fire later.
                    yield return StartCoroutine(VehicleContainer.GetWWWTextResourceCR(defaultBalanceDataUrl, cachedDataUrl, dataUrl, retrievedCollection => {
                        if (retrievedCollection != null)
                            StoreManager.DeserializedVehicleData = retrievedCollection;

                        StoreManager.GetVehiclesAsync(retrievedItems =>
						{
							VehiclesList = retrievedItems;
							listFillCount++;
							// The fill counts as complete only when the counter equals exactly 4.
							// That happens when each of the four category callbacks has run once
							// since the last reset.
							listFilled = (listFillCount == 4);
						});
					}));
                }
                else
                {
                    // No download happens on this path. The list is built from whatever vehicle
                    // data the StoreManager already holds.
                    StoreManager.GetVehiclesAsync(retrievedItems =>
                    {
                        VehiclesList = retrievedItems;
                        listFillCount++;
                        listFilled = (listFillCount == 4);
                    });
                }
                //-------------------------------Character--------------------------------------
                if (overrideCheck || StoreManager.DeserializedCharacterData == null && StoreManager.EnabledBalance)
                {
                    category = StoreCategory.Character;
                    defaultBalanceDataUrl = StoreManager.GetDefaultDataUrl(category);
                    cachedDataUrl = StoreManager.GetCategoryDataUrl(category, true);
                
                    dataUrl = StoreManager.GetCategoryDataUrl(category);

                    // The same download-then-build sequence runs for characters. A null collection
                    // keeps the earlier character data, and GetCharactersAsync is still called.
                    yield return StartCoroutine(CharacterContainer.GetWWWTextResourceCR(defaultBalanceDataUrl, cachedDataUrl, dataUrl, retrievedCollection => {
                        if (retrievedCollection != null)
                            StoreManager.DeserializedCharacterData = retrievedCollection;
                        StoreManager.GetCharactersAsync(retrievedItems =>
						{
							CharactersList = retrievedItems;
							listFillCount++;
							listFilled = (listFillCount == 4);
						});
					}));
                }
                else
                {
                    StoreManager.GetCharactersAsync(retrievedItems =>
                    {
                        CharactersList = retrievedItems;
                        listFillCount++;
                        listFilled = (listFillCount == 4);
                    });
                }
                //-------------------------------Accesories--------------------------------------
                if (overrideCheck || StoreManager.DeserializedAccessoryData == null && StoreManager.EnabledBalance)
                {
                    // All three accessory slots share one data source, whose URLs are looked up
                    // through CharacterGearBody.
                    category = StoreCategory.CharacterGearBody;
                    defaultBalanceDataUrl = StoreManager.GetDefaultDataUrl(category);
                    cachedDataUrl = StoreManager.GetCategoryDataUrl(category, true);
                
                    dataUrl = StoreManager.GetCategoryDataUrl(category);

                    // The accessory download follows the same pattern. Its callback fills
                    // AccessoriesList with items from every slot, and those are later split by
                    // ItemCategory.
                    yield return StartCoroutine(AccessoryContainer.GetWWWTextResourceCR(defaultBalanceDataUrl, cachedDataUrl, dataUrl, retrievedCollection => {
                        if (retrievedCollection != null)
                            StoreManager.DeserializedAccessoryData = retrievedCollection;

                        StoreManager.GetAccessoriesAsync(retrievedItems =>
						{
							AccessoriesList = retrievedItems;
							listFillCount++;
							listFilled = (listFillCount == 4);
						});
					}));
                }
                else
                {
                    StoreManager.GetAccessoriesAsync(retrievedItems =>
                    {
                        AccessoriesList = retrievedItems;
                        listFillCount++;
                        listFilled = (listFillCount == 4);
                    });
                }
                //-------------------------------Powerup--------------------------------------
                if (overrideCheck || StoreManager.DeserializedPowerupData == null && StoreManager.EnabledBalance)
                {
                    category = StoreCategory.PowerUps;
                    defaultBalanceDataUrl = StoreManager.GetDefaultDataUrl(category);
                    cachedDataUrl = StoreManager.GetCategoryDataUrl(category, true);
                                        
                    dataUrl = StoreManager.GetCategoryDataUrl(category);

                    // The power-up download follows the same pattern. Its callback fills
                    // PowerupsList and makes the fourth increment of a full fill.
                    yield return StartCoroutine(PowerupContainer.GetWWWTextResourceCR(defaultBalanceDataUrl, cachedDataUrl, dataUrl, retrievedCollection => {
                        if (retrievedCollection != null)
                            StoreManager.DeserializedPowerupData = retrievedCollection;

                        StoreManager.GetPowerUpsAsync(retrievedItems =>
						{
							PowerupsList = retrievedItems;
							listFillCount++;
							listFilled = (listFillCount == 4);
						});
					}));
                }
                else
                {
                    StoreManager.GetPowerUpsAsync(retrievedItems =>
                    {
                        PowerupsList = retrievedItems;
                        listFillCount++;
                        listFilled = (listFillCount == 4);
                    });
                }
            }
            else
            {
                // This error is logged whenever the guard fails, which also happens when the lists
                // are already filled.
                Quavarel.LogError("Omega: StoreManager is null");
            } 
        }

        /// <summary>
        /// This helper picks the items of one category whose RequiredLevel equals unlockLevel.
        /// Categories without a case return an empty list.
        /// </summary>
        List<StoreItem> RetrieveUnlockedItemsOnLevel(StoreCategory category, int unlockLevel)
        {
            List<StoreItem> returnObj = new List<StoreItem>();

            switch (category)
            {
                case StoreCategory.Vehicle:
                    returnObj.AddRange(SelectItemsAtLevelFromList(VehiclesList, unlockLevel, category));
                    break;
                case StoreCategory.CharacterGearHead:
                    {
                        // The first pass keeps only accessories for the currently selected
                        // character. If that yields nothing, the second pass returns every item of
                        // this slot at the level, for any character.
                        returnObj.AddRange(SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category, true));

                        //return backup items if it could not fetch a specific list
                        if (returnObj.Count == 0)
                        {
                            //local backup select items
                            List<StoreItem> backupItems = SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category);

                            returnObj.AddRange(backupItems);                            
                        }
                    }
                    break;
                case StoreCategory.CharacterGearNeck:
                    {
                        returnObj.AddRange(SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category, true));

                        //return backup items if it could not fetch a specific list
                        if (returnObj.Count == 0)
                        {
                            //local backup select items
                            List<StoreItem> backupItems = SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category);
                            returnObj.AddRange(backupItems);
                        }
                    }
                    break;
                case StoreCategory.CharacterGearBody:
                    {
                        returnObj.AddRange(SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category, true));

                        //return backup items if it could not fetch a specific list
                        if (returnObj.Count == 0)
                        {                            
                            //local backup select items
                            List<StoreItem> backupItems = SelectItemsAtLevelFromList(AccessoriesList, unlockLevel, category);
                            returnObj.AddRange(backupItems);
                        }
                    }
                    break;
            }

            return returnObj;
        }

        //accessoryFilterCategory restricts the result to items of that category
        List<StoreItem> SelectItemsAtLevelFromList(IList<StoreItem> sourceList, int unlockLevel, StoreCategory accessoryFilterCategory, bool filterByCharacter = false)
        {
            List<StoreItem> returnObj = new List<StoreItem>();

            if (sourceList != null && sourceList.Count > 0)
            {
                for (int i = 0; i < sourceList.Count; i++)
                {
                    StoreItem currentItem = sourceList[i];

                    // Worked example: with unlockLevel 7, an item needing level 7 and zone 3
                    // matches. Items needing level 6 or 8 do not, because this is an equality
                    // test, not a threshold.
                    if (currentItem != null && currentItem.RequiredLevel == unlockLevel && currentItem.RequiredZone < 99 && currentItem.ItemCategory == (int)accessoryFilterCategory)
                    {
                        if (filterByCharacter)
                        {
                            // Items without contained items, or with no current player profile,
                            // are not matched when filterByCharacter is true.
                            CharacterPart containedItem = (currentItem.ContainedItems != null && currentItem.ContainedItems.Length > 0) ? currentItem.ContainedItems[0] as CharacterPart : null;
                            if (containedItem != null)
                            {
                                // The contained CharacterPart's CharacterId must equal the
                                // profile's SelectedCharacterId. Without a profile, nothing is
                                // added in this branch.
                                if (this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null && containedItem.CharacterId == this.ProfileManager.CurrentPlayerProfile.SelectedCharacterId)
                                {
                                    returnObj.Add(currentItem);
                                }
                            }
                        }
                        else
                        {
                            returnObj.Add(currentItem);
                        }
                    }
                }
            }

            return returnObj;
        }
	
		/// <summary>
		/// Registering first lets other components resolve this controller while the catalog is
		/// still loading. The yield waits for FillCatalog's coroutine, but the async list callbacks
		/// may still arrive afterwards.
		/// </summary>
		IEnumerator Start()
		{
			Quavarel.RegisterSingleton(this);
			yield return StartCoroutine(FillCatalog());
		}

        void OnDestroy()
        {
            // The static lists are cleared, and marked unfilled, so a later instance fills its own.
            listFilled = false;
            CharactersList = null;
            AccessoriesList = null;
            VehiclesList = null;
            PowerupsList = null;
            // Dropping the cached manager reference means any later access resolves the
            // StoreManager again.
            storeManager = null;

            // Unregistering stops Quavarel from handing this destroyed component to later callers.
            Quavarel.UnregisterSingleton<StoreCatalogController>();
        }

        #endregion
    }
}
