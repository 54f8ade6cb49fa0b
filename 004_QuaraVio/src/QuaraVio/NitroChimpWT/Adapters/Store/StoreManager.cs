/*
 * Adapts the shared store base to this game's catalogue. Repositories for vehicles, characters,
 * vehicle parts, accessories, power-ups and in-app purchases are created on first use. The
 * character, vehicle, accessory and power-up listings overlay each item with deserialized data
 * (locks, prices, stats, sort index), fill the shared sortableItems list and sort it by index
 * before calling back; the first three also apply discounts. Services come from the Quavarel
 * locator on first access and stay cached until UnloadStore clears some of them. Profile sync
 * chains four repository loads, each inside the previous callback, then rebuilds profile arrays
 * from copies of store definitions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;


using UnityEngine;

using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.Adapters.Repository;

using QuaraVio.Contracts;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Store;

using QuaraVio.Core;
using QuaraVio.Core.Interfaces;

using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;

using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;

using QuaraVio.Store;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Store.Repository;

using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT.Adapters.Store
{
    /// <summary>
    /// Store Manager.
    /// </summary>
    public class StoreManager : StoreManagerBase, IStoreProfileUpdater
    {
        /// <summary>
        /// Required level that GetCharactersAsync gives a character whose unlock zone is above 1
        /// and beyond the player's last unlocked zone. At 999 it makes the level half of the hide
        /// test true for any current level below 999, so such a character counts as locked even
        /// when its data level is low.
        /// </summary>
        public const int LOCKED_LEVEL_BY_ZONE = 999;
        /// <summary>
        /// Store item keys that MissingDefaultItemInInventory treats as the default vehicle and the
        /// default character; the character and vehicle listings buy either one again when the
        /// profile inventory has no entry for it.
        /// </summary>
        private const string DEFAULT_VEHICLE_KEY = "Rusty Bike";
        private const string DEFAULT_CHARACTER_KEY = "Nitro";
        /// <summary>
        /// Passing this value as the character id makes the filtered GetAccessoriesAsync accept
        /// accessories of every character in the category instead of one character's accessories.
        /// </summary>
        public const string ANY_CHARACTER_FILTER = "ANY_CHARACTER";

        #region members

        /// <summary>
        /// The accessories repository.
        /// </summary>
        private StoreAccessoriesRepository accessoriesRepository;

        /// <summary>
        /// Read by UpdateIAPStoreItems to reset each in-app item's resource quantity before any
        /// bonus is added; when null, quantities stay as loaded and ApplyDiscountForIAP is not
        /// called at all. No code in this class assigns it.
        /// </summary>
        public IAPContainer DeserializedIAPData { get; set; }

        /// <summary>
        /// Vehicle, character, accessory and power-up data containers read by the matching listing
        /// methods. While a container or its ItemList is null, items keep their repository level,
        /// zone and price and get the fallback sort index 1000000, so they keep repository order.
        /// </summary>
        public VehicleContainer DeserializedVehicleData { get; set; }

        public CharacterContainer DeserializedCharacterData { get; set; }

        public AccessoryContainer DeserializedAccessoryData { get; set; }

        public PowerupContainer DeserializedPowerupData { get; set; }

        /// <summary>
        /// The characters repository.
        /// </summary>
        private StoreCharactersRepository characterRepository;

        /// <summary>
        /// True only when SROptions.Current exists and its BypassItemLocking flag is set. The
        /// accessory, character and vehicle listings then set RequiredLevel to 1, leave
        /// RequiredZone as loaded and make the price zero instead of using data values.
        /// </summary>
        public bool BypassItemLocking
        {
            get
            {
                return SROptions.Current != null && SROptions.Current.BypassItemLocking;
            }
        }

        /// <summary>
        /// Fixed at true; no option or state changes it.
        /// </summary>
        public bool EnabledBalance
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The currency bag.
        /// </summary>
        private ICurrencyBag currencyBag;

        /// <summary>
        /// The notifications.
        /// </summary>
        private INotifications notifications;

        /// <summary>
        /// The in app purchase repository.
        /// </summary>
        private StoreInAppPurchasesRepository inAppPurchaseRepository;

        /// <summary>
        /// The inventory bag.
        /// </summary>
        private IInventoryBag inventoryBag;

        /// <summary>
        /// The parts repository.
        /// </summary>
        private StorePartsRepository partsRepository;

        /// <summary>
        /// The power up repository.
        /// </summary>
        private StorePowerUpRepository powerUpRepository;

        /// <summary>
        /// The profile experience manager.
        /// </summary>
        private ProfileExperienceManager profileExperienceManager;

        /// <summary>
        /// The profile manager.
        /// </summary>
        private ProfileManager profileManager;

        /// <summary>
        /// The time price manager.
        /// </summary>
        private StoreTimePriceManagerBase storeTimePriceManager;

        /// <summary>
        /// The vehicle repository.
        /// </summary>
        private StoreVehiclesRepository vehicleRepository;

        /// <summary>
        /// The virtual store.
        /// </summary>
        private VirtualStoreManagerBase virtualStore;

        private MessageOfTheDayIntegration messageOfTheDay;

        /// <summary>
        /// The list that will contain temporarily unsorted items
        /// </summary>
        private List<SortableStoreItem> sortableItems;

        private bool enableLockedRemoval = false;

        private DiscountManager discountManager;

        #endregion

        #region SROptions

        public MessageOfTheDayIntegration MessageOfTheDay
        {
            get
            {
                // Resolved from the Quavarel locator on the first access and cached in the field.
                // When nothing is registered the getter returns null and tries again on the next
                // access, so callers have to handle a null result.
                if (messageOfTheDay == null && Quavarel.CanResolve<MessageOfTheDayIntegration>())
                {
                    messageOfTheDay = Quavarel.Resolve<MessageOfTheDayIntegration>();
                }
                return messageOfTheDay;
            }
        }
        #endregion

        #region events
        public delegate void LoadCategoryItemsComplete(StoreCategory category);

        /// <summary>
        /// Static, so the handler is shared by every StoreManager instance. GetCharactersAsync
        /// raises it with StoreCategory.Character once for each character item that matched an
        /// entry in DeserializedCharacterData and was not hidden, so one listing can raise it many
        /// times.
        /// </summary>
        public static LoadCategoryItemsComplete onStoreCategoryLoadFinished;
        #endregion

        #region Properties

        public DiscountManager DiscountManager
        {
            get
            {
                // Ignores the discountManager field and returns the DiscountManager singleton on
                // each access, so discount tables changed there are seen by the next listing.
                return DiscountManager.Instance;
            }
        }

        public ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                // Same lazy resolve-and-cache pattern as MessageOfTheDay; UnloadStore leaves this
                // cached instance in place.
                if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                }
                return profileExperienceManager;
            }
        }

        public override VirtualStoreManagerBase VirtualStore
        {
            get
            {
                // Overrides the base accessor with the lazy Quavarel lookup. GetIAPItemsAsync and
                // UpdateIAPStoreItems reach IapProductsIdsList, StoreItemsDataCache,
                // GetFullIapItemId and LoadStoreItemsDataAsync through it.
                if (virtualStore == null && Quavarel.CanResolve<VirtualStoreManagerBase>())
                {
                    virtualStore = Quavarel.Resolve<VirtualStoreManagerBase>();
                }
                return virtualStore;
            }
        }

        public VirtualStoreCommons VirtualStoreCommons
        {
            // The as cast yields null both when the resolved virtual store is some other subclass
            // and when no virtual store could be resolved.
            get { return VirtualStore as VirtualStoreCommons; }
        }

        protected override ICurrencyBag CurrencyBag
        {
            get
            {
                // Cached after the first successful resolve; UnloadStore sets the field back to
                // null so the next access resolves it again.
                if (currencyBag == null && Quavarel.CanResolve<ICurrencyBag>())
                {
                    currencyBag = Quavarel.Resolve<ICurrencyBag>();
                }
                return currencyBag;
            }
        }

        protected override INotifications Notifications
        {
            get
            {
                // Resolved lazily like the other services; UnloadStore does not clear this field,
                // so the instance survives an unload.
                if (notifications == null && Quavarel.CanResolve<INotifications>())
                {
                    notifications = Quavarel.Resolve<INotifications>();
                }
                return notifications;
            }
        }

        protected override IInventoryBag InventoryBag
        {
            get
            {
                // Gates SyncProfileStoreInventoryAsync and ItemExistsInBag, both of which fall
                // back to a false result when it cannot be resolved. UnloadStore resets it to null
                // like the currency bag.
                if (inventoryBag == null && Quavarel.CanResolve<IInventoryBag>())
                {
                    inventoryBag = Quavarel.Resolve<IInventoryBag>();
                }
                return inventoryBag;
            }
        }

        protected ProfileManager ProfileManager
        {
            get
            {
                // The hide checks in the listing methods, the zone lock in GetCharactersAsync and
                // the equip helpers dereference ProfileManager.CurrentPlayerProfile directly, so
                // they need this lookup to succeed and a current profile to exist. UnloadStore
                // clears the cached instance.
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;
            }
        }

        protected override StoreTimePriceManagerBase StoreTimePriceManager
        {
            get
            {
                // Overrides the base accessor with the same lazy lookup; UnloadStore clears it so
                // it is resolved again later.
                if (storeTimePriceManager == null && Quavarel.CanResolve<StoreTimePriceManagerBase>())
                {
                    storeTimePriceManager = Quavarel.Resolve<StoreTimePriceManagerBase>();
                }
                return storeTimePriceManager;
            }
        }

        #endregion

        /// <summary>
        /// Determines if application should use cached data due to offline status
        /// </summary>
        /// <returns></returns>
        protected bool IsOfflineLoading()
        {
            // Any exception, such as no network, gives true. It returns false only when the
            // response has headers.
            try
            {
                // Blocking request made on the calling thread; the using blocks dispose the
                // response stream and the client before the result leaves the method.
                using (var webClient = new System.Net.WebClient())
                {
                    using (webClient.OpenRead("http://connectivity.example/files/internet_connection.txt"))
                    {
                        return webClient.ResponseHeaders == null || webClient.ResponseHeaders.Count == 0;
                    }
                }
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Callback form of the connectivity probe. The callback receives true when the
        /// asynchronous read completes with an error and false when it completes without one. If
        /// building the client or URI, or starting the read, throws, the callback receives false at
        /// once.
        /// </summary>
        protected void TestOfflineLoadingAsync(Action<bool> actionResult)
        {
            try
            {
                WebClient client = new WebClient();
                Uri uri = new Uri("http://connectivity.example/files/internet_connection.txt", UriKind.RelativeOrAbsolute);

                client.OpenReadCompleted += delegate(object sender, OpenReadCompletedEventArgs eventArguments)
                {
                    if (actionResult != null)
                    {
                        if (eventArguments.Error != null)
                        {
                            // Only the error message is logged; the downloaded stream in the event
                            // arguments is never read.
                            Quavarel.Log(string.Format("Error with async method: {0}", eventArguments.Error.Message));
                        }

                        // A non-null Error is the only offline signal here; response headers are
                        // not inspected as they are in IsOfflineLoading.
                        actionResult(eventArguments.Error != null);
                    }
                };

                client.OpenReadAsync(uri);
            }
            catch
            {
                // Setup failures report false, the online value, whereas a failed read reports
                // true; IsOfflineLoading reports true for any exception.
                if (actionResult != null)
                {
                    actionResult(false);
                }
            }
        }

        /// <summary>
        /// Gets the category data URL.
        /// Offline mode will return the data cached in the device
        /// </summary>
        /// <returns>The category data URL.</returns>
        /// <param name="category">Category.</param>
        public string GetCategoryDataUrl(StoreCategory category, bool getCachePath = false)
        {
            // Passes the category and getCachePath through to SerializedDataManager unchanged;
            // this class adds no path logic of its own.
            return SerializedDataManager.GetCategoryDataUrl(category, getCachePath);
        }

        public string GetDefaultDataUrl(StoreCategory category)
        {
            return SerializedDataManager.GetDefaultDataUrl(category);
        }

        /// <summary>
        /// Buys the store item.
        /// </summary>
        /// <param name="storeItem">Store item.</param>
        /// <param name="quantity">Quantity.</param>
        /// <param name="completedAction">Completed action.</param>
        public override void BuyStoreItem(StoreItem storeItem, int quantity, Action<StoreItem, bool> completedAction)
        {
            // Wraps the caller's callback so the vehicle adjustment runs after the base purchase
            // finishes and before the caller sees the item. Failed purchases and items of other
            // categories pass straight through, and a null completedAction is tolerated.
            base.BuyStoreItem(storeItem, quantity, delegate(StoreItem processedStoreItem, bool operationCompleted)
                {
                    if (operationCompleted && processedStoreItem.ItemCategory == (int)StoreCategory.Vehicle)
                    {
                        processedStoreItem.PurchasedTime = DateTime.MinValue; //In order to force negative number to Time remaining
                        // Recomputed after the reset, so the delivery date is derived from the
                        // DateTime.MinValue purchase time rather than the time of purchase.
                        processedStoreItem.RecalculateDeliveryDate();
                    }

                    if (completedAction != null)
                    {
                        completedAction(processedStoreItem, operationCompleted);
                    }
                });
        }

        protected override bool AddStoreItemInventory(QuaraVio.Store.StoreEntities.StoreItem storeItem, int quantity)
        {
            // Hats skip the base inventory add and report success, so buying a hat never adds it
            // to the inventory through this path; every other category uses the base behaviour.
            return storeItem.ItemCategory != (int)StoreCategory.Hats ? base.AddStoreItemInventory(storeItem, quantity) : true;
        }

        /// <summary>
        /// Gets the accessories async.
        /// </summary>
        /// <param name="actionResult">Completed action.</param>
        public void GetAccessoriesAsync(Action<IList<StoreItem>> actionResult)
        {
            // Created once and reused by later calls; UnloadStore disposes and nulls it, so the
            // next call builds a fresh repository.
            if (accessoriesRepository == null)
            {
                accessoriesRepository = new StoreAccessoriesRepository();
            }

            if (accessoriesRepository != null)
            {
                // Hands back a new list holding the same StoreItem references in repository order,
                // with no filtering, data overlay, discounts or sorting, so callers can change the
                // list without touching the one passed in.
                accessoriesRepository.GetStoreItemsAsync(unsortedStoreItems =>
                {
                    IList<StoreItem> storeItems = new List<StoreItem>();

                    for (int i = 0; i < unsortedStoreItems.Count; i++)
                    {
                        storeItems.Add(unsortedStoreItems[i]);
                    }

                    if (actionResult != null)
                    {
                        actionResult(storeItems);
                    }
                });
            }
        }

        /// <summary>
        /// Gets the accessories for character id async.
        /// </summary>
        /// <param name="characerId">Characer id.</param>
        /// <param name="actionResult">Completed action.</param>
        public void GetAccessoriesAsync(StoreCategory filterCategory, string characerId, Action<IList<StoreItem>> actionResult, bool hideElements = true)
        {
            if (accessoriesRepository == null)
            {
                accessoriesRepository = new StoreAccessoriesRepository();
            }

            if (accessoriesRepository != null)
            {

                // Keeps accessories of filterCategory that belong to one character, or to any
                // character with ANY_CHARACTER_FILTER, overlays data from
                // DeserializedAccessoryData, applies discounts, drops hidden locked items and
                // sorts by the data index.
                accessoriesRepository.GetStoreItemsAsync(unsortedStoreItems =>
                {
                    IList<StoreItem> storeItems = new List<StoreItem>();
                    if (unsortedStoreItems != null)
                    {
                        // sortableItems is shared with the character, vehicle and power-up
                        // listings; clearing it first makes the sort below contain only the items
                        // this callback adds.
                        if (sortableItems == null)
                        {
                            sortableItems = new List<SortableStoreItem>();
                        }
                        else
                        {
                            sortableItems.Clear();
                        }

                        CharacterPart characterPart = null;
                        for (var i = 0; i < unsortedStoreItems.Count; i++)
                        {
                            StoreItem currentItem = unsortedStoreItems[i];
                            var goAhead = true;

                            if (currentItem != null)
                            {
                                // Fallback sort index for items that find no data entry; 1000000
                                // places them after indexed items, and OrderBy keeps their
                                // relative order.
                                var index = 1000000;

                                if (currentItem.ItemCategory == (int)filterCategory && currentItem.ContainedItems != null)
                                {
                                    for (var index2 = 0; index2 < currentItem.ContainedItems.Length; index2++)
                                    {
                                        characterPart = currentItem.ContainedItems[index2] as CharacterPart;

                                        if (characterPart != null)
                                        {
                                            // Accessories of the given character, or all of them with the any-character filter
                                            if (String.Compare(characterPart.CharacterId, characerId, ignoreCase: false) == 0 || characerId == ANY_CHARACTER_FILTER)
                                            {
                                                // The match above uses String.Compare with
                                                // ignoreCase false, a case-sensitive, culture-aware
                                                // comparison; the item is added as soon as one
                                                // contained part matches.
                                                storeItems.Add(currentItem);
                                                // Pushing index2 to the array length ends the
                                                // contained-items loop after this pass, so an item
                                                // holding several matching parts is added, priced
                                                // and sorted only once.
                                                index2 = currentItem.ContainedItems.Length;

                                                // Without accessory data the item keeps its
                                                // repository level, zone and price, its deal is
                                                // still recomputed, and it gets the fallback index.
                                                if (DeserializedAccessoryData != null && DeserializedAccessoryData.ItemList != null)
                                                {


                                                    //Deserialize the index of the item
                                                    for (var i2 = 0; i2 < DeserializedAccessoryData.ItemList.Length; i2++)
                                                    {
                                                        var itemS = DeserializedAccessoryData.ItemList[i2];
                                                        if (currentItem.Key.Equals(itemS.Id))
                                                        {
                                                            // Earn modifier from the data entry is copied onto
                                                            // the CharacterPart that matched the character, not
                                                            // onto other contained parts.
                                                            characterPart.PercentCashAdd = itemS.EarnMod;

                                                            // Bypass sets level 1 but leaves RequiredZone as
                                                            // loaded. Without bypass the zone always comes from
                                                            // data, while the level is overwritten only when
                                                            // UnlockLevel is positive, so 0 in the data keeps
                                                            // the loaded level.
                                                            if (BypassItemLocking)
                                                            {
                                                                currentItem.RequiredLevel = 1;
                                                            }
                                                            else
                                                            {
                                                                currentItem.RequiredZone = itemS.UnlockZone;

                                                                if (itemS.UnlockLevel > 0)
                                                                {
                                                                    currentItem.RequiredLevel = itemS.UnlockLevel;
                                                                }
                                                            }

                                                            // Owned items have both requirements cleared after
                                                            // the data step, so they never count as locked in
                                                            // the hide test below, whatever the data says.
                                                            if (currentItem.IsItemPurchased)
                                                            {
                                                                currentItem.RequiredLevel = 0;
                                                                currentItem.RequiredZone = 0;
                                                            }

                                                            if (hideElements)
                                                            {
                                                                // Example: RequiredLevel 10 with player level 8, or
                                                                // RequiredZone 4 with last unlocked zone 3, marks
                                                                // the item locked. It is dropped only if its data
                                                                // entry also has Hide above 0; otherwise it stays
                                                                // listed and callers see the requirement values.
                                                                if (currentItem.RequiredLevel > ProfileManager.CurrentPlayerProfile.CurrentLevel || currentItem.RequiredZone > ProfileManager.CurrentPlayerProfile.LastUnlockedZone)
                                                                {
                                                                    if (itemS.Hide > 0)
                                                                    {
                                                                        // Removed from the result, kept out of sortableItems
                                                                        // through goAhead, and break leaves the data scan
                                                                        // before price and index are set.
                                                                        storeItems.Remove(currentItem);
                                                                        goAhead = false;
                                                                        break;
                                                                    }
                                                                }
                                                            }

                                                            // CurrencyCode is cast straight to PriceType; Coin
                                                            // takes CoinCost and every other price type takes
                                                            // CashCost.
                                                            currentItem.Price.Type = (PriceType)itemS.CurrencyCode;

                                                            if (BypassItemLocking)
                                                            {
                                                                // Bypass makes the accessory free regardless of its
                                                                // data cost.
                                                                currentItem.Price.CurrencyUnits = 0.0f;
                                                            }
                                                            else
                                                            {
                                                                switch (currentItem.Price.Type)
                                                                {
                                                                    case PriceType.Coin:
                                                                        currentItem.Price.CurrencyUnits = itemS.CoinCost;
                                                                        break;
                                                                    default:
                                                                        currentItem.Price.CurrencyUnits = itemS.CashCost;
                                                                        break;
                                                                }
                                                            }

                                                            // Ends the data scan at the first entry whose Id
                                                            // equals the item key, so later duplicate ids are
                                                            // ignored.
                                                            i2 = DeserializedAccessoryData.ItemList.Length;

                                                            // The data entry's Index becomes this item's
                                                            // position in the sorted result.
                                                            index = itemS.Index;
                                                        }
                                                    }
                                                }

                                                // Deal text and value are cleared before discounts
                                                // are recomputed, so a deal set on this StoreItem
                                                // object by an earlier listing does not remain once
                                                // the discount stops applying.
                                                ResetDiscount(currentItem);
                                                ApplyDiscounts(currentItem);

                                                if (goAhead)
                                                    sortableItems.Add(new SortableStoreItem { Index = index, Item = currentItem });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // We sort the sortableStoreItem list in the storeItems
                    SortStoreItems(delegate(List<StoreItem> returnledList, bool listSorted)
                    {
                        // SortStoreItems runs this callback synchronously. When sortableItems was
                        // empty the list built above is kept; otherwise the index-ordered list
                        // replaces it.
                        if (listSorted)
                        {
                            storeItems = returnledList;
                        }

                        // The base-class SortUpdateItemsWithInventory pass runs on either list
                        // before the caller receives it.
                        storeItems = SortUpdateItemsWithInventory(storeItems);

                        if (actionResult != null)
                        {
                            actionResult(storeItems);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Gets the characters async.
        /// </summary>
        /// <param name="actionResult">Completed action.</param>
        public void GetCharactersAsync(Action<IList<StoreItem>> actionResult, bool hideElements = true)
        {
            if (characterRepository == null)
            {
                characterRepository = new StoreCharactersRepository();
            }

            if (characterRepository != null)
            {
                // Unlike the filtered accessory listing, this works directly on the list passed to
                // the callback: hidden characters are removed from that list in place and the
                // sorted result replaces it.
                characterRepository.GetStoreItemsAsync(
                    repositoryStoreItems =>
                    {
                        var storeItems = repositoryStoreItems;


                        if (sortableItems == null)
                        {
                            sortableItems = new List<SortableStoreItem>();
                        }
                        else
                        {
                            sortableItems.Clear();
                        }

                        // Characters are not filtered by category; every non-null item goes
                        // through the default-item check, the data overlay and discounts.
                        for (var itemIndex = 0; itemIndex < storeItems.Count; itemIndex++)
                        {
                            var currentItem = storeItems[itemIndex];
                            var goAhead = true;

                            if (currentItem != null)
                            {
                                var index = 1000000;

                                // If the player lost the default item for any reason we provide it again
                                if (MissingDefaultItemInInventory(StoreCategory.Character, currentItem))
                                {
                                    // Restores the default character through the base
                                    // four-argument BuyStoreItem overload with quantity 1 and no
                                    // callback, before the item's data is applied.
                                    BuyStoreItem(currentItem, 1, true, null);
                                }

                                if (DeserializedCharacterData != null && DeserializedCharacterData.ItemList != null)
                                {
                                    //Deserialize the index of the item
                                    for (var index2 = 0; index2 < DeserializedCharacterData.ItemList.Length; index2++)
                                    {
                                        var itemS = DeserializedCharacterData.ItemList[index2];
                                        // Items whose name contains "- Mod" are never matched to
                                        // data, so they keep repository values, are never hidden
                                        // and get the fallback index.
                                        if (currentItem.Key.Equals(itemS.Id) && !currentItem.ItemName.Contains("- Mod"))
                                        {
                                            if (BypassItemLocking)
                                            {
                                                currentItem.RequiredLevel = 1;
                                            }
                                            else
                                            {
                                                currentItem.RequiredZone = itemS.UnlockZone;
                                                // Zone lock example: UnlockZone 3 with
                                                // LastUnlockedZone 2 sets RequiredLevel to
                                                // LOCKED_LEVEL_BY_ZONE (999). Zone 1 never triggers
                                                // it, and a positive UnlockLevel applies only when
                                                // the zone lock did not.
                                                if (itemS.UnlockZone > 1 && itemS.UnlockZone > ProfileManager.CurrentPlayerProfile.LastUnlockedZone)
                                                {
                                                    currentItem.RequiredLevel = LOCKED_LEVEL_BY_ZONE;
                                                }
                                                else if (itemS.UnlockLevel > 0)
                                                {
                                                    currentItem.RequiredLevel = itemS.UnlockLevel;
                                                }
                                            }

                                            if (currentItem.IsItemPurchased)
                                            {
                                                // Forcing to reset required level in case it's already unlocked. Does not affect original item required level
                                                currentItem.RequiredLevel = 0;
                                                currentItem.RequiredZone = 0;
                                            }

                                            if (hideElements)
                                            {
                                                if (currentItem.RequiredLevel > ProfileManager.CurrentPlayerProfile.CurrentLevel || currentItem.RequiredZone > ProfileManager.CurrentPlayerProfile.LastUnlockedZone)
                                                {
                                                    if (itemS.Hide > 0)
                                                    {
                                                        storeItems.Remove(currentItem);
                                                        // Stepping the index back compensates for the
                                                        // removal, so the character that shifts into this
                                                        // slot is still processed.
                                                        itemIndex--;
                                                        goAhead = false;
                                                        break;
                                                    }
                                                }
                                            }

                                            // Price type and cost follow the same rules as
                                            // accessories: Coin uses CoinCost, any other type uses
                                            // CashCost, bypass makes it free.
                                            currentItem.Price.Type = (PriceType)itemS.CurrencyCode;

                                            if (BypassItemLocking)
                                            {
                                                currentItem.Price.CurrencyUnits = 0.0f;
                                            }
                                            else
                                            {
                                                switch (currentItem.Price.Type)
                                                {
                                                    case PriceType.Coin:
                                                        currentItem.Price.CurrencyUnits = itemS.CoinCost;
                                                        break;
                                                    default:
                                                        currentItem.Price.CurrencyUnits = itemS.CashCost;
                                                        break;
                                                }
                                            }

                                            // Setting index2 to the length ends the scan and,
                                            // through the check just below, raises
                                            // onStoreCategoryLoadFinished for this character.
                                            index2 = DeserializedCharacterData.ItemList.Length;

                                            index = itemS.Index;
                                        }
                                        // Inside the loop body index2 reaches the array length
                                        // only through the assignment above, so the event fires
                                        // once per matched and unhidden character, not once per
                                        // listing.
                                        if (index2 >= DeserializedCharacterData.ItemList.Length && onStoreCategoryLoadFinished != null)
                                        {
                                            onStoreCategoryLoadFinished(StoreCategory.Character);
                                        }
                                    }
                                }

                                // Discounts are applied to every non-null character, including
                                // those without a data match and those just removed as hidden.
                                ResetDiscount(currentItem);
                                ApplyDiscounts(currentItem);

                                if (goAhead)
                                {
                                    sortableItems.Add(new SortableStoreItem { Index = index, Item = currentItem });
                                }
                            }
                        }

                        // We sort the sortableStoreItem list in the storeItems
                        SortStoreItems(delegate(List<StoreItem> returnledList, bool listSorted)
                        {
                            if (listSorted)
                            {
                                storeItems = returnledList;
                            }

                            storeItems = SortUpdateItemsWithInventory(storeItems);

                            if (actionResult != null)
                            {
                                actionResult(storeItems);
                            }
                        });
                    });
            }
        }

        /// <summary>
        /// Gets the in app purchase items async.
        /// </summary>
        /// <param name="filterCategory">Filter category.</param>
        /// <param name="isConnected">Whether the device is connected.</param>
        /// <param name="actionResult">Completed action.</param>
        public void GetIAPItemsAsync(StoreCategory filterCategory, bool isConnected, Action<IList<StoreItem>> actionResult)
        {
            if (inAppPurchaseRepository == null)
            {
                inAppPurchaseRepository = new StoreInAppPurchasesRepository();
            }

            if (inAppPurchaseRepository != null)
            {
                // Collects every contained in-app id into the virtual store's product list, then
                // fills the result through UpdateIAPStoreItems, loading the virtual store's item
                // data cache first when it is empty.
                inAppPurchaseRepository.GetStoreItemsAsync(virtualStoreItems =>
                {
                    IList<StoreItem> storeItems = new List<StoreItem>();

                    if (virtualStoreItems != null)
                    {
                        VirtualStoreItem containedVirtualStoreItem = null;

                        if (VirtualStore != null)
                        {
                            // The product id list is rebuilt from scratch on each call and holds
                            // the full id from GetFullIapItemId for every contained
                            // VirtualStoreItem of every item.
                            VirtualStore.IapProductsIdsList.Clear();

                            for (var itemIndex = 0; itemIndex < virtualStoreItems.Count; itemIndex++)
                            {
                                var currentItem = virtualStoreItems[itemIndex];

                                for (var containedIndex = 0; containedIndex < currentItem.ContainedItems.Length; containedIndex++)
                                {
                                    containedVirtualStoreItem = currentItem.ContainedItems[containedIndex] as VirtualStoreItem;
                                    if (containedVirtualStoreItem != null)
                                    {
                                        string fullIapItemId = VirtualStore.GetFullIapItemId(containedVirtualStoreItem.IapItemId);
                                        VirtualStore.IapProductsIdsList.Add(fullIapItemId);
                                    }
                                }
                            }

                            // A missing or empty StoreItemsDataCache triggers
                            // LoadStoreItemsDataAsync, and UpdateIAPStoreItems runs from its
                            // completion callback; otherwise it runs at once on this callback.
                            if (VirtualStore.StoreItemsDataCache == null || VirtualStore.StoreItemsDataCache.Count < 1)
                            {
                                VirtualStore.LoadStoreItemsDataAsync(delegate
                                {
                                    // containedVirtualStoreItem is whatever the id loop found
                                    // last; UpdateIAPStoreItems reassigns it while scanning, so
                                    // the passed value does not affect the result.
                                    UpdateIAPStoreItems(storeItems, virtualStoreItems, containedVirtualStoreItem, isConnected, actionResult);
                                });
                            }
                            else
                            {
                                UpdateIAPStoreItems(storeItems, virtualStoreItems, containedVirtualStoreItem, isConnected, actionResult);
                            }
                        }
                        else
                        {
                            // Without a virtual store no items can be matched to prices, so the
                            // caller receives an empty list.
                            Quavarel.LogWarning("Orion: Virtual store is null. Can't retrieve item data.");

                            if (actionResult != null)
                            {
                                actionResult(storeItems);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Gets the parts for vehicle id async.
        /// </summary>
        /// <param name="filterCategory">Filter category.</param>
        /// <param name="vehicleId">Vehicle id.</param>
        /// <param name="actionResult">Completed action.</param>
        public void GetPartsAsync(StoreCategory filterCategory, string vehicleId, Action<IList<StoreItem>> actionResult)
        {
            if (partsRepository == null)
            {
                partsRepository = new StorePartsRepository();
            }

            if (partsRepository != null)
            {
                // Keeps items of filterCategory containing a VehiclePart for vehicleId
                // (case-sensitive, culture-aware match); the break adds each item once. Parts get
                // no data overlay, discounts or index sort.
                partsRepository.GetStoreItemsAsync(unsortedStoreItems =>
                {
                    IList<StoreItem> storeItems = new List<StoreItem>();

                    if (unsortedStoreItems != null)
                    {
                        VehiclePart vehiclePart = null;

                        for (var i = 0; i < unsortedStoreItems.Count; i++)
                        {
                            var currentItem = unsortedStoreItems[i];

                            if (currentItem.ItemCategory == (int)filterCategory && currentItem.ContainedItems != null)
                            {
                                for (var j = 0; j < currentItem.ContainedItems.Length; j++)
                                {
                                    vehiclePart = currentItem.ContainedItems[j] as VehiclePart;

                                    if (vehiclePart != null && String.Compare(vehiclePart.VehicleId, vehicleId, ignoreCase: false) == 0)
                                    {
                                        storeItems.Add(currentItem);
                                        break;
                                    }
                                }
                            }
                        }

                        // Only the base SortUpdateItemsWithInventory pass orders parts; an empty
                        // or filtered-out result still reaches the caller as an empty list.
                        storeItems = SortUpdateItemsWithInventory(storeItems);
                    }

                    if (actionResult != null)
                    {
                        actionResult(storeItems);
                    }
                });
            }
        }

        /// <summary>
        /// Gets the power ups async.
        /// </summary>
        /// <param name="actionResult">Completed action.</param>
        /// <param name="filterSingleItems">Whether single power ups are left out.</param>
        public void GetPowerUpsAsync(Action<IList<StoreItem>> actionResult, bool filterSingleItems = true)
        {
            if (powerUpRepository == null)
            {
                powerUpRepository = new StorePowerUpRepository();
            }

            if (powerUpRepository != null)
            {
                // Power-ups are overlaid with DeserializedPowerupData for level, price and sort
                // index, then sorted; they get no bypass, zone, hiding or discounts.
                powerUpRepository.GetStoreItemsAsync(repositoryStoreItems =>
                {
                    if (sortableItems == null)
                    {
                        sortableItems = new List<SortableStoreItem>();
                    }
                    else
                    {
                        sortableItems.Clear();
                    }

                    for (var itemIndex = 0; itemIndex < repositoryStoreItems.Count; itemIndex++)
                    {
                        var currentItem = repositoryStoreItems[itemIndex];

                        if (currentItem == null)
                        {
                            continue;
                        }

                        // Key test is a case-sensitive substring match; with filterSingleItems
                        // false these items are kept and processed like the rest.
                        if (currentItem.Key.Contains("Single") && filterSingleItems)
                        {
                            continue;
                        }

                        var index = 1000000;

                        // An empty data list is skipped like a null one; RequiredLevel changes
                        // only for a positive UnlockLevel, and the price follows the Coin-or-cash
                        // rule of the other listings.
                        if (DeserializedPowerupData != null && DeserializedPowerupData.ItemList != null && DeserializedPowerupData.ItemList.Length > 0)
                        {
                            for (var dataIndex = 0; dataIndex < DeserializedPowerupData.ItemList.Length; dataIndex++)
                            {
                                var itemS = DeserializedPowerupData.ItemList[dataIndex];

                                if (itemS != null && currentItem.Key.Equals(itemS.Id))
                                {
                                    if (itemS.UnlockLevel > 0)
                                    {
                                        currentItem.RequiredLevel = itemS.UnlockLevel;
                                    }

                                    currentItem.Price.Type = (PriceType)itemS.CurrencyCode;

                                    switch (currentItem.Price.Type)
                                    {
                                        case PriceType.Coin:
                                            currentItem.Price.CurrencyUnits = itemS.CoinCost;
                                            break;
                                        default:
                                            currentItem.Price.CurrencyUnits = itemS.CashCost;
                                            break;
                                    }

                                    index = itemS.Index;
                                    // The first data entry with the same Id wins; null entries in
                                    // the data are skipped.
                                    break;
                                }
                            }
                        }

                        sortableItems.Add(new SortableStoreItem { Index = index, Item = currentItem });
                    }

                    // We sort the sortableStoreItem list in the storeItems
                    SortStoreItems(delegate(List<StoreItem> returnledList, bool listSorted)
                    {
                        // If every item was null or filtered out, sortableItems is empty and the
                        // caller receives the repository list as passed in, filtered items
                        // included.
                        if (listSorted)
                        {
                            repositoryStoreItems = returnledList;
                        }

                        if (actionResult != null)
                        {
                            actionResult(repositoryStoreItems);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Gets the store item that contains the given item async.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="actionResult">Completed action.</param>
        [Obsolete("Is too slow", true)]
        public void GetStoreItemForItemAsync(IItem item, Action<StoreItem> actionResult)
        {
            // Marked obsolete with error set, so any call fails to compile. It maps the normalized
            // type name to a repository and scans it for a SingleStoreItem whose contained item
            // has the same id as the given item.
            StoreItem foundStoreItem = null;

            if (item != null)
            {
                StoreItemAssetRepository repository = null;
                var itemType = ProfileManager.NormalizeIItemType(item);

                switch (itemType)
                {
                    case "MotorcyleBaseDefinition":
                        if (vehicleRepository == null)
                        {
                            vehicleRepository = new StoreVehiclesRepository();
                        }
                        repository = vehicleRepository;
                        break;

                    case "CharacterBaseDefinition":
                        if (characterRepository == null)
                        {
                            characterRepository = new StoreCharactersRepository();
                        }
                        repository = characterRepository;
                        break;

                    case "VehiclePart":
                        if (partsRepository == null)
                        {
                            partsRepository = new StorePartsRepository();
                        }
                        repository = partsRepository;
                        break;

                    case "CharacterPart":
                        if (accessoriesRepository == null)
                        {
                            accessoriesRepository = new StoreAccessoriesRepository();
                        }
                        repository = accessoriesRepository;
                        break;

                    default:
                        if (actionResult != null)
                        {
                            actionResult(foundStoreItem);
                        }
                        break;
                }

                if (repository != null)
                {
                    repository.GetStoreItemsAsync(storeItemList =>
                    {
                        foundStoreItem = null;

                        if (storeItemList != null)
                        {
                            SingleStoreItem singleStoreItem = null;
                            var partName = string.Empty;
                            BasePart basePart = null;

                            for (var i = 0; i < storeItemList.Count; i++)
                            {
                                singleStoreItem = storeItemList[i] as SingleStoreItem;

                                // Ids are compared case-sensitively; the first match wins, and for
                                // parts the log line also includes the part name.
                                if (singleStoreItem != null && singleStoreItem.ContainedItem != null && String.Compare(singleStoreItem.ContainedItem.Id, item.Id, ignoreCase: false) == 0)
                                {
                                    foundStoreItem = singleStoreItem;
                                    basePart = item as BasePart;
                                    if (basePart != null)
                                    {
                                        partName = basePart.PartName;
                                    }

                                    Quavarel.Log(string.Format("Found store item {0} name {1} for item {2} name {3}", foundStoreItem.Id, foundStoreItem.Key, item.Id, partName));
                                    break;
                                }
                            }

                            if (actionResult != null)
                            {
                                actionResult(foundStoreItem);
                            }
                        }
                        else if (actionResult != null)
                        {
                            actionResult(foundStoreItem);
                        }
                    });
                }
                else if (actionResult != null)
                {
                    actionResult(foundStoreItem);
                }
            }
            else if (actionResult != null)
            {
                actionResult(foundStoreItem);
            }
        }

        /// <summary>
        /// Gets the vehicles async.
        /// </summary>
        /// <param name="actionResult">Completed action.</param>
        public void GetVehiclesAsync(Action<IList<StoreItem>> actionResult, bool hideElements = true)
        {
            if (vehicleRepository == null)
            {
                vehicleRepository = new StoreVehiclesRepository();
            }

            if (vehicleRepository != null)
            {
                // Vehicle listing: drops "EGB" keys when hiding, overlays lock, price and stat
                // data from DeserializedVehicleData, applies discounts to matched vehicles and
                // sorts by the data index.
                vehicleRepository.GetStoreItemsAsync(
                    repositoryStoreItems =>
                    {
                        var storeItems = repositoryStoreItems;

                        if (sortableItems == null)
                        {
                            sortableItems = new List<SortableStoreItem>();
                        }
                        else
                        {
                            sortableItems.Clear();
                        }

                        for (var itemIndex = 0; itemIndex < storeItems.Count; itemIndex++)
                        {
                            var currentItem = storeItems[itemIndex];
                            var goAhead = true;

                            if (currentItem != null)
                            {
                                var index = 1000000;

                                // If the player lost the default item for any reason we provide it again
                                if (MissingDefaultItemInInventory(StoreCategory.Vehicle, currentItem))
                                {
                                    // Restores the default vehicle with the same base BuyStoreItem
                                    // overload the character listing uses, before any filtering or
                                    // data step.
                                    BuyStoreItem(currentItem, 1, true, null);
                                }

                                // With hideElements, any key containing "EGB" is removed before
                                // data is applied and never sorted; the index step back keeps the
                                // next vehicle from being skipped.
                                if (hideElements && currentItem.Key.Contains("EGB"))
                                {
                                    storeItems.Remove(currentItem);
                                    goAhead = false;
                                    itemIndex--;
                                }
                                else
                                {
                                    if (DeserializedVehicleData != null && DeserializedVehicleData.ItemList != null)
                                    {
                                        // The MotorcyleBaseDefinition is reached only through a
                                        // SingleStoreItem; other store item types still get lock
                                        // and price data but no stat changes.
                                        var singleStoreItem = currentItem as SingleStoreItem;
                                        MotorcyleBaseDefinition vehicle = null;

                                        if (singleStoreItem != null)
                                        {
                                            vehicle = singleStoreItem.ContainedItem as MotorcyleBaseDefinition;
                                        }

                                        //Deserialize the index of the item
                                        for (var dataIndex = 0; dataIndex < DeserializedVehicleData.ItemList.Length; dataIndex++)
                                        {
                                            var itemS = DeserializedVehicleData.ItemList[dataIndex];

                                            if (currentItem.Key.Equals(itemS.Id))
                                            {
                                                // Lock rules match the accessory listing: bypass
                                                // sets level 1 and leaves the zone, otherwise the
                                                // zone comes from data and the level only from a
                                                // positive UnlockLevel.
                                                if (BypassItemLocking)
                                                {
                                                    currentItem.RequiredLevel = 1;
                                                }
                                                else
                                                {
                                                    currentItem.RequiredZone = itemS.UnlockZone;

                                                    if (itemS.UnlockLevel > 0)
                                                    {
                                                        currentItem.RequiredLevel = itemS.UnlockLevel;
                                                    }
                                                }

                                                // Owned vehicles have level and zone cleared so the
                                                // hide test below never removes them.
                                                if (currentItem.IsItemPurchased)
                                                {
                                                    currentItem.RequiredLevel = 0;
                                                    currentItem.RequiredZone = 0;
                                                }

                                                if (hideElements)
                                                {
                                                    // A locked vehicle is removed only when its data
                                                    // entry has Hide above 0; the break then skips
                                                    // stats, price, discounts and index for it.
                                                    if (currentItem.RequiredLevel > ProfileManager.CurrentPlayerProfile.CurrentLevel || currentItem.RequiredZone > ProfileManager.CurrentPlayerProfile.LastUnlockedZone)
                                                    {
                                                        if (itemS.Hide > 0)
                                                        {
                                                            storeItems.Remove(currentItem);
                                                            goAhead = false;
                                                            itemIndex--;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (vehicle != null)
                                                {
                                                    // Rating is clamped to the 1 to 5 range: a data
                                                    // rating of 7 becomes 5 and 0 becomes 1.
                                                    vehicle.Rating = Mathf.Clamp(itemS.Rating, 1, 5);

                                                    // Each parameter entry updates one of four stats
                                                    // chosen by ParameterType name; unknown names are
                                                    // ignored. Minimum and maximum values replace the
                                                    // loaded ones only when positive, so 0 in the data
                                                    // keeps the current value.
                                                    for (var parameterIndex = 0; parameterIndex < itemS.Parameters.Length; parameterIndex++)
                                                    {
                                                        var parameterData = itemS.Parameters[parameterIndex];
                                                        var hasUpgradeCosts = parameterData.UpgradeCosts != null && parameterData.UpgradeCosts.Length > 0;

                                                        switch (parameterData.ParameterType)
                                                        {
                                                            case "Speed":
                                                                if (hasUpgradeCosts)
                                                                {
                                                                    vehicle.SpeedParameter.UpgradeCosts = parameterData.UpgradeCosts;
                                                                    // MaxLevel is one more than the number of upgrade
                                                                    // costs: four costs give MaxLevel 5. An empty or
                                                                    // null cost array leaves both costs and MaxLevel as
                                                                    // loaded.
                                                                    vehicle.SpeedParameter.MaxLevel = vehicle.SpeedParameter.UpgradeCosts.Length + 1;
                                                                }
                                                                if (parameterData.MinValue > 0f)
                                                                {
                                                                    vehicle.SpeedParameter.FirstParameterValue = parameterData.MinValue;
                                                                }
                                                                if (parameterData.MaxValue > 0f)
                                                                {
                                                                    vehicle.SpeedParameter.LastParameterValue = parameterData.MaxValue;
                                                                }
                                                                break;

                                                            case "Acceleration":
                                                                if (hasUpgradeCosts)
                                                                {
                                                                    vehicle.AccelerationParameter.UpgradeCosts = parameterData.UpgradeCosts;
                                                                    vehicle.AccelerationParameter.MaxLevel = vehicle.AccelerationParameter.UpgradeCosts.Length + 1;
                                                                }
                                                                if (parameterData.MinValue > 0f)
                                                                {
                                                                    vehicle.AccelerationParameter.FirstParameterValue = parameterData.MinValue;
                                                                }
                                                                if (parameterData.MaxValue > 0f)
                                                                {
                                                                    vehicle.AccelerationParameter.LastParameterValue = parameterData.MaxValue;
                                                                }
                                                                break;

                                                            case "Handling":
                                                                if (hasUpgradeCosts)
                                                                {
                                                                    vehicle.HandlingParameter.UpgradeCosts = parameterData.UpgradeCosts;
                                                                    vehicle.HandlingParameter.MaxLevel = vehicle.HandlingParameter.UpgradeCosts.Length + 1;
                                                                }
                                                                if (parameterData.MinValue > 0f)
                                                                {
                                                                    vehicle.HandlingParameter.FirstParameterValue = parameterData.MinValue;
                                                                }
                                                                if (parameterData.MaxValue > 0f)
                                                                {
                                                                    vehicle.HandlingParameter.LastParameterValue = parameterData.MaxValue;
                                                                }
                                                                break;

                                                            case "Turbo":
                                                                if (hasUpgradeCosts)
                                                                {
                                                                    vehicle.TurboParameter.UpgradeCosts = parameterData.UpgradeCosts;
                                                                    vehicle.TurboParameter.MaxLevel = vehicle.TurboParameter.UpgradeCosts.Length + 1;
                                                                }
                                                                if (parameterData.MinValue > 0f)
                                                                {
                                                                    vehicle.TurboParameter.FirstParameterValue = parameterData.MinValue;
                                                                }
                                                                if (parameterData.MaxValue > 0f)
                                                                {
                                                                    vehicle.TurboParameter.LastParameterValue = parameterData.MaxValue;
                                                                }
                                                                break;
                                                        }
                                                    }

                                                    // A positive Category overrides the cylinder count;
                                                    // 0 or below keeps the loaded value.
                                                    if (itemS.Category > 0)
                                                    {
                                                        vehicle.Cylinders = itemS.Category;
                                                    }
                                                }

                                                currentItem.Price.Type = (PriceType)itemS.CurrencyCode;

                                                // The "Circus Bike" key is always free, as is every
                                                // vehicle while bypass is on.
                                                if (BypassItemLocking || currentItem.Key == "Circus Bike")
                                                {
                                                    currentItem.Price.CurrencyUnits = 0.0f;
                                                }
                                                else
                                                {
                                                    switch (currentItem.Price.Type)
                                                    {
                                                        case PriceType.Coin:
                                                            currentItem.Price.CurrencyUnits = itemS.CoinCost;
                                                            break;
                                                        default:
                                                            currentItem.Price.CurrencyUnits = itemS.CashCost;
                                                            break;
                                                    }
                                                }

                                                // Unlike characters, vehicle discounts are reset and
                                                // applied only for vehicles matched in the data;
                                                // unmatched ones keep whatever deal fields they had.
                                                ResetDiscount(currentItem);
                                                ApplyDiscounts(currentItem);

                                                // Stores the adjusted vehicle in the first
                                                // ContainedItems slot of the store item.
                                                currentItem.ContainedItems[0] = vehicle;

                                                index = itemS.Index;

                                                // Ends the data scan after the first entry whose Id
                                                // equals the key.
                                                dataIndex = DeserializedVehicleData.ItemList.Length;
                                            }
                                        }
                                    }

                                    if (goAhead)
                                    {
                                        sortableItems.Add(new SortableStoreItem { Index = index, Item = currentItem });
                                    }
                                }
                            }
                        }

                        // We sort the sortableStoreItem list in the storeItems
                        SortStoreItems(delegate(List<StoreItem> returnledList, bool listSorted)
                        {
                            if (listSorted)
                            {
                                storeItems = returnledList;
                            }

                            // The base SortUpdateItemsWithInventory pass runs on the sorted or
                            // unsorted list before the caller receives it.
                            storeItems = SortUpdateItemsWithInventory(storeItems);

                            if (actionResult != null)
                            {
                                actionResult(storeItems);
                            }
                        });
                    });
            }
        }

        /// <summary>
        /// Clears only the deal text and value; the price is left as it is.
        /// </summary>
        private void ResetDiscount(StoreItem currentItem)
        {
            currentItem.DealText = string.Empty;
            currentItem.DealValue = 0.0f;
        }

        /// <summary>
        /// Item discounts matched by key apply first; category discounts then apply only when
        /// larger than the deal already set. Each discount passes the current price through
        /// SetDealNewValue.
        /// </summary>
        private void ApplyDiscounts(StoreItem currentItem)
        {
            if (DiscountManager != null)
            {
                foreach (var itemDiscount in DiscountManager.itemsDiscounts)
                {
                    if (string.Equals(itemDiscount.Key, currentItem.Key) && itemDiscount.Value > 0)
                    {
                        currentItem.Price.CurrencyUnits = DiscountManager.SetDealNewValue(currentItem.Price.CurrencyUnits, itemDiscount.Value);
                        // Example: a value of 0.25 gives DealText "25 % off" and DealValue 0.25,
                        // with the new price from SetDealNewValue.
                        currentItem.DealText = (itemDiscount.Value * 100.0f).ToString("G7") + " % off";
                        currentItem.DealValue = itemDiscount.Value;
                    }
                    else if (!DiscountManager.itemsDiscounts.ContainsKey(currentItem.Key))
                    {
                        // Deal fields are cleared only when the dictionary has no entry for this
                        // key; a matching entry with value 0 or below leaves them as they are, and
                        // an empty dictionary skips this loop entirely.
                        currentItem.DealText = string.Empty;
                        currentItem.DealValue = 0.0f;
                    }
                }

                foreach (var catDiscount in DiscountManager.categoriesDiscounts)
                {
                    //Only apply discount if the item hasnt previously been discounted
                    if (currentItem.ItemCategory == catDiscount.Key && catDiscount.Value > 0 && currentItem.DealValue < catDiscount.Value)
                    {
                        // Example: item discount 0.1 then category discount 0.25: 0.25 exceeds
                        // 0.1, so SetDealNewValue runs again on the already reduced price and the
                        // text becomes "25 % off"; a category value of 0.05 would be skipped.
                        currentItem.Price.CurrencyUnits = DiscountManager.SetDealNewValue(currentItem.Price.CurrencyUnits, catDiscount.Value);
                        currentItem.DealText = (catDiscount.Value * 100.0f).ToString("G7") + " % off";

                        currentItem.DealValue = catDiscount.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Turns an item discount keyed by IapItemId into extra resource quantity rather than a
        /// lower price; nothing happens while the discount dictionary is empty.
        /// </summary>
        private void ApplyDiscountForIAP(StoreItem currentStoreItem, VirtualStoreItem containedVirtualStoreItem)
        {
            if (DiscountManager != null && DiscountManager.itemsDiscounts.Count > 0)
            {
                foreach (var itemDiscount in DiscountManager.itemsDiscounts)
                {
                    if (string.Equals(itemDiscount.Key, containedVirtualStoreItem.IapItemId) && itemDiscount.Value > 0)
                    {
                        currentStoreItem.DealText = "+ " + (itemDiscount.Value * 100.0f).ToString("G7") + "%";
                        currentStoreItem.DealValue = itemDiscount.Value;

                        // Example: Quantity 100 and discount 0.2 give 20 extra, DealText "+ 20%",
                        // IapBonus "+ 20 Gems" for HardCurrency, and Quantity floored to 120.
                        var discountedGems = containedVirtualStoreItem.ContainedResource.Quantity * itemDiscount.Value;

                        var discountedAmount =
                            containedVirtualStoreItem.ContainedResource.Quantity + discountedGems;

                        string discountedGemsValue = ((float)Math.Floor(discountedGems)).ToString();

                        string resourceType = containedVirtualStoreItem.ContainedResource.ResourceId;
                        // Only these two resource ids get a bonus label; other types keep their
                        // earlier IapBonus while the quantity still grows.
                        if (string.Equals(resourceType, "HardCurrency"))
                        {
                            currentStoreItem.IapBonus = "+ " + discountedGemsValue + " Gems";
                        }
                        else if (string.Equals(resourceType, "SoftCurrency"))
                        {
                            currentStoreItem.IapBonus = "+ " + discountedGemsValue + " Coins";
                        }

                        // The quantity is overwritten in place; UpdateIAPStoreItems first resets
                        // it from the data's Cash when an entry matches, so repeated listings do
                        // not stack the bonus in that case.
                        containedVirtualStoreItem.ContainedResource.Quantity = (float)Math.Floor(discountedAmount);
                    }
                    else if (!DiscountManager.itemsDiscounts.ContainsKey(containedVirtualStoreItem.IapItemId))
                    {
                        currentStoreItem.DealText = string.Empty;
                        currentStoreItem.DealValue = 0.0f;
                    }
                }
            }
        }


        /// <summary>
        /// Syncs the player profile async.
        /// </summary>
        /// <param name="profile">Profile.</param>
        /// <param name="actionResult">Completed action.</param>
        public void SyncPlayerProfilesAsync(List<PlayerProfile> profiles, Action<List<PlayerProfile>> actionResult)
        {
            // All four repositories used by the chained loads below are created here if an unload
            // or first use left them null.
            if (vehicleRepository == null)
            {
                vehicleRepository = new StoreVehiclesRepository();
            }
            if (characterRepository == null)
            {
                characterRepository = new StoreCharactersRepository();
            }
            if (accessoriesRepository == null)
            {
                accessoriesRepository = new StoreAccessoriesRepository();
            }
            if (partsRepository == null)
            {
                partsRepository = new StorePartsRepository();
            }

            var vehicles = new Dictionary<string, MotorcyleBaseDefinition>();
            var characters = new Dictionary<string, CharacterBaseDefinition>();
            var parts = new Dictionary<string, VehiclePart>();
            var accessories = new Dictionary<string, CharacterPart>();

            var vehiclesIds = new List<string>();
            var charactersIds = new List<string>();
            var partsIds = new List<string>();
            var accessoriesIds = new List<string>();

            #region Set Ids to compare different profiles

            // Collects, without duplicates, every profile's selected vehicle and character ids,
            // plus the parts of each selected vehicle and the accessories of each selected
            // character.
            for (int i = 0; i < profiles.Count; i++)
            {
                if (!vehiclesIds.Contains(profiles[i].SelectedVehicleId))
                {
                    vehiclesIds.Add(profiles[i].SelectedVehicleId);
                }
                if (!charactersIds.Contains(profiles[i].SelectedCharacterId))
                {
                    charactersIds.Add(profiles[i].SelectedCharacterId);
                }
                //We just need parts from selected vehicle
                for (int j = 0; j < profiles[i].Vehicles.Length; j++)
                {
                    if (string.Compare(profiles[i].Vehicles[j].Id, profiles[i].SelectedVehicleId, ignoreCase: false) == 0)
                    {
                        for (int k = 0; k < profiles[i].Vehicles[j].Parts.Length; k++)
                        {
                            if (!partsIds.Contains(profiles[i].Vehicles[j].Parts[k].Id))
                            {
                                partsIds.Add(profiles[i].Vehicles[j].Parts[k].Id);
                            }
                        }
                    }
                }
                //We just need accessories from selected character
                for (int j = 0; j < profiles[i].Characters.Length; j++)
                {
                    if (string.Compare(profiles[i].Characters[j].Id, profiles[i].SelectedCharacterId, ignoreCase: false) == 0)
                    {
                        for (int k = 0; k < profiles[i].Characters[j].Accesories.Length; k++)
                        {
                            if (!accessoriesIds.Contains(profiles[i].Characters[j].Accesories[k].Id))
                            {
                                accessoriesIds.Add(profiles[i].Characters[j].Accesories[k].Id);
                            }
                        }
                    }
                }
            }

            #endregion

            MotorcyleBaseDefinition defaultVehicle = null;
            CharacterBaseDefinition defaultCharacter = null;

            SingleStoreItem compareStoreItem = null;

            // The four loads are nested so each starts only after the previous one has called
            // back; the dictionaries are complete when SyncPlayerProfiles runs in the innermost
            // callback.
            vehicleRepository.GetStoreItemsAsync(delegate(IList<StoreItem> vehiclesStoreItemList)
                {
                    // The first store item of the vehicle list, and below of the character list,
                    // becomes the default used for profiles whose selection is not in the store.
                    compareStoreItem = vehiclesStoreItemList[0] as SingleStoreItem;
                    if (compareStoreItem != null)
                    {
                        defaultVehicle = compareStoreItem.ContainedItem as MotorcyleBaseDefinition;
                    }
                    // The scan stops once every wanted id is found; ids missing from the store
                    // keep the counts apart, so the whole list is scanned.
                    for (int i = 0; i < vehiclesStoreItemList.Count && vehicles.Count != vehiclesIds.Count; i++)
                    {
                        compareStoreItem = vehiclesStoreItemList[i] as SingleStoreItem;
                        if (compareStoreItem != null && compareStoreItem.ContainedItem != null && vehiclesIds.Contains(compareStoreItem.ContainedItem.Id))
                        {
                            vehicles.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as MotorcyleBaseDefinition);
                        }
                    }

                    characterRepository.GetStoreItemsAsync(delegate(IList<StoreItem> characterStoreItemList)
                        {
                            compareStoreItem = characterStoreItemList[0] as SingleStoreItem;
                            if (compareStoreItem != null)
                            {
                                defaultCharacter = compareStoreItem.ContainedItem as CharacterBaseDefinition;
                            }
                            for (int i = 0; i < characterStoreItemList.Count && characters.Count != charactersIds.Count; i++)
                            {
                                compareStoreItem = characterStoreItemList[i] as SingleStoreItem;
                                if (compareStoreItem != null && compareStoreItem.ContainedItem != null && charactersIds.Contains(compareStoreItem.ContainedItem.Id))
                                {
                                    characters.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as CharacterBaseDefinition);
                                }
                            }
                            // Parts and accessories have no default; ids not found are simply left
                            // out of their dictionaries.
                            partsRepository.GetStoreItemsAsync(delegate(IList<StoreItem> partsStoreItemList)
                                {
                                    for (int i = 0; i < partsStoreItemList.Count && parts.Count != partsIds.Count; i++)
                                    {
                                        compareStoreItem = partsStoreItemList[i] as SingleStoreItem;
                                        if (compareStoreItem != null && compareStoreItem.ContainedItem != null && partsIds.Contains(compareStoreItem.ContainedItem.Id))
                                        {
                                            parts.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as VehiclePart);
                                        }
                                    }
                                    accessoriesRepository.GetStoreItemsAsync(delegate(IList<StoreItem> accessoriesStoreItemList)
                                        {
                                            for (int i = 0; i < accessoriesStoreItemList.Count && accessories.Count != accessoriesIds.Count; i++)
                                            {
                                                compareStoreItem = accessoriesStoreItemList[i] as SingleStoreItem;
                                                if (compareStoreItem != null && compareStoreItem.ContainedItem != null && accessoriesIds.Contains(compareStoreItem.ContainedItem.Id))
                                                {
                                                    accessories.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as CharacterPart);
                                                }
                                            }
                                            if (actionResult != null)
                                            {
                                                // The profiles passed in are changed in place and
                                                // returned in the same order.
                                                actionResult(SyncPlayerProfiles(profiles, vehicles, characters, parts, accessories, defaultVehicle, defaultCharacter));
                                            }
                                        });
                                });
                        });
                });
        }
       
        /// <summary>
        /// Syncs the profile store inventory async.
        /// </summary>
        /// <param name="actionResult">Completed action.</param>
        public void SyncProfileStoreInventoryAsync(Action<bool> actionResult)
        {
            // Stays false and is passed to the callback at once when the profile manager, its
            // current profile or the inventory bag is missing.
            var returnedValue = false;

            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && InventoryBag != null)
            {
                // Only the current profile is synced, wrapped in a list so the id collection
                // mirrors SyncPlayerProfilesAsync.
                var profiles = new List<PlayerProfile>();
                profiles.Add(ProfileManager.CurrentPlayerProfile);

                if (vehicleRepository == null)
                {
                    vehicleRepository = new StoreVehiclesRepository();
                }
                if (characterRepository == null)
                {
                    characterRepository = new StoreCharactersRepository();
                }
                if (accessoriesRepository == null)
                {
                    accessoriesRepository = new StoreAccessoriesRepository();
                }
                if (partsRepository == null)
                {
                    partsRepository = new StorePartsRepository();
                }


                var vehicles = new Dictionary<string, MotorcyleBaseDefinition>();
                var characters = new Dictionary<string, CharacterBaseDefinition>();
                var parts = new Dictionary<string, VehiclePart>();
                var accessories = new Dictionary<string, CharacterPart>();

                var vehiclesIds = new List<string>();
                var charactersIds = new List<string>();
                var partsIds = new List<string>();
                var accessoriesIds = new List<string>();

                #region Set Ids to compare different profiles

                // Unlike SyncPlayerProfilesAsync, every owned vehicle, character, loose vehicle
                // part and accessory id is collected, not only the selected ones.
                for (int i = 0; i < profiles.Count; i++)
                {
                    for (int j = 0; j < profiles[i].Vehicles.Length; j++)
                    {
                        if (!vehiclesIds.Contains(profiles[i].Vehicles[j].Id))
                        {
                            vehiclesIds.Add(profiles[i].Vehicles[j].Id);
                        }
                    }

                    for (int j = 0; j < profiles[i].Characters.Length; j++)
                    {
                        if (!charactersIds.Contains(profiles[i].Characters[j].Id))
                        {
                            charactersIds.Add(profiles[i].Characters[j].Id);
                        }
                    }

                    for (int j = 0; j < profiles[i].VehicleParts.Length; j++)
                    {
                        if (!partsIds.Contains(profiles[i].VehicleParts[j].Id))
                        {
                            partsIds.Add(profiles[i].VehicleParts[j].Id);
                        }
                    }

                    for (int j = 0; j < profiles[i].CharacterAccessories.Length; j++)
                    {
                        if (!accessoriesIds.Contains(profiles[i].CharacterAccessories[j].Id))
                        {
                            accessoriesIds.Add(profiles[i].CharacterAccessories[j].Id);
                        }
                    }
                }
                #endregion



                SingleStoreItem compareStoreItem = null;

                // Same nested load chain and early-stopping scans as SyncPlayerProfilesAsync; no
                // default vehicle or character is captured here.
                vehicleRepository.GetStoreItemsAsync(delegate(IList<StoreItem> vehiclesStoreItemList)
                    {
                        for (int i = 0; i < vehiclesStoreItemList.Count && vehicles.Count != vehiclesIds.Count; i++)
                        {
                            compareStoreItem = vehiclesStoreItemList[i] as SingleStoreItem;
                            if (compareStoreItem != null && compareStoreItem.ContainedItem != null && vehiclesIds.Contains(compareStoreItem.ContainedItem.Id))
                            {
                                vehicles.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as MotorcyleBaseDefinition);
                            }
                        }

                        characterRepository.GetStoreItemsAsync(delegate(IList<StoreItem> characterStoreItemList)
                            {
                                for (int i = 0; i < characterStoreItemList.Count && characters.Count != charactersIds.Count; i++)
                                {
                                    compareStoreItem = characterStoreItemList[i] as SingleStoreItem;
                                    if (compareStoreItem != null && compareStoreItem.ContainedItem != null && charactersIds.Contains(compareStoreItem.ContainedItem.Id))
                                    {
                                        characters.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as CharacterBaseDefinition);
                                    }
                                }
                                partsRepository.GetStoreItemsAsync(delegate(IList<StoreItem> partsStoreItemList)
                                    {
                                        for (int i = 0; i < partsStoreItemList.Count && parts.Count != partsIds.Count; i++)
                                        {
                                            compareStoreItem = partsStoreItemList[i] as SingleStoreItem;
                                            if (compareStoreItem != null && compareStoreItem.ContainedItem != null && partsIds.Contains(compareStoreItem.ContainedItem.Id))
                                            {
                                                parts.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as VehiclePart);
                                            }
                                        }
                                        accessoriesRepository.GetStoreItemsAsync(delegate(IList<StoreItem> accessoriesStoreItemList)
                                            {
                                                for (int i = 0; i < accessoriesStoreItemList.Count && accessories.Count != accessoriesIds.Count; i++)
                                                {
                                                    compareStoreItem = accessoriesStoreItemList[i] as SingleStoreItem;
                                                    if (compareStoreItem != null && compareStoreItem.ContainedItem != null && accessoriesIds.Contains(compareStoreItem.ContainedItem.Id))
                                                    {
                                                        accessories.Add(compareStoreItem.ContainedItem.Id, compareStoreItem.ContainedItem as CharacterPart);
                                                    }
                                                }
                                                if (actionResult != null)
                                                {
                                                    // The callback receives UpdatePlayerProfile's
                                                    // result: true only when every owned id was found in
                                                    // the store.
                                                    actionResult(UpdatePlayerProfile(vehicles, characters, parts, accessories));
                                                }
                                            });
                                    });
                            });
                    });
            }
            else if (actionResult != null)
            {
                actionResult(returnedValue);
            }
        }

        /// <summary>
        /// Disposes the four catalogue repositories and nulls them together with the cached profile
        /// manager, time price manager, inventory bag and currency bag, so later calls create and
        /// resolve them again. The in-app purchase and power-up repositories and the other cached
        /// services stay as they are.
        /// </summary>
        public override void UnloadStore()
        {
            if (vehicleRepository != null)
            {
                vehicleRepository.Dispose();
            }

            if (characterRepository != null)
            {
                characterRepository.Dispose();
            }

            if (partsRepository != null)
            {
                partsRepository.Dispose();
            }

            if (accessoriesRepository != null)
            {
                accessoriesRepository.Dispose();
            }

            profileManager = null;
            storeTimePriceManager = null;
            inventoryBag = null;
            currencyBag = null;
            accessoriesRepository = null;
            partsRepository = null;
            characterRepository = null;
            vehicleRepository = null;
        }

        public bool ItemExistsInBag(string itemId)
        {
            // False for a null or empty id and when no inventory bag resolves; otherwise true when
            // FindItem returns an item.
            var itemExits = false;

            if (InventoryBag != null && !String.IsNullOrEmpty(itemId))
            {
                itemExits = (InventoryBag.FindItem(itemId) != null);
            }

            return itemExits;
        }

        protected override bool UnUseItem(IItem item, int quantity)
        {
            var flagSuccess = false;

            if (item != null)
            {
                // Only CharacterPart items can be removed; every other type, a null item or a null
                // type name reports false.
                var itemType = ProfileManager.NormalizeIItemType(item);
                if (itemType != null)
                {
                    switch (itemType)
                    {
                        case "CharacterPart":
                            flagSuccess = UnEquipCharacterAccessory(item as CharacterPart);
                            break;
                    }
                }
            }

            return flagSuccess;
        }

        protected override bool UseItem(IItem item, int quantity)
        {
            var flagSuccess = false;

            if (item != null)
            {
                // Routes by the normalized type name: vehicles and characters become the current
                // selection, parts and accessories are equipped on the selected vehicle or
                // character; any other type reports false.
                var itemType = ProfileManager.NormalizeIItemType(item);
                if (itemType != null)
                {
                    switch (itemType)
                    {
                        case "MotorcyleBaseDefinition":
                            if (ProfileManager != null && item != null)
                            {
                                var vehicle = ProfileManager.GetVehicleById(item.Id);

                                // The selection changes only when the profile manager finds this
                                // vehicle, but success is reported either way.
                                if (vehicle != null)
                                {
                                    ProfileManager.CurrentPlayerProfile.SelectedVehicleId = item.Id;
                                }
                            }

                            flagSuccess = true;
                            break;

                        case "CharacterBaseDefinition":
                            if (ProfileManager != null && item != null)
                            {
                                CharacterBaseDefinition character = ProfileManager.GetCharacterById(item.Id);

                                if (character != null)
                                {
                                    // As with vehicles, the character becomes selected only when
                                    // found, and true is returned regardless.
                                    ProfileManager.CurrentPlayerProfile.SelectedCharacterId = item.Id;
                                }
                            }

                            flagSuccess = true;
                            break;

                        case "VehiclePart":
                            flagSuccess = EquipVehiclePart(item as VehiclePart);
                            break;

                        case "CharacterPart":
                            flagSuccess = EquipCharacterAccessory(item as CharacterPart);
                            break;
                    }
                }
            }
            else
            {
                // A null item logs a warning and returns false.
                Quavarel.LogWarning("Item is null");
            }

            return flagSuccess;
        }

        private bool EquipCharacterAccessory(CharacterPart characterAccessory)
        {
            var opSucceded = false;

            // Needs a selected character id that GetCharacterById can resolve; otherwise nothing
            // changes and false is returned.
            if (characterAccessory != null && !String.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.SelectedCharacterId))
            {
                var character = ProfileManager.GetCharacterById(ProfileManager.CurrentPlayerProfile.SelectedCharacterId);

                if (character != null)
                {
                    character.Accesories = character.Accesories.EquipPart(characterAccessory);

                    // Neck and mid-spine accessories exclude each other when combining is not
                    // allowed: equipping a neck item removes parts at MidSpinePosition and the
                    // reverse. Other reference points skip this removal.
                    if (characterAccessory.AllowCombinedItems == false)
                    {
                        switch (characterAccessory.PartReferencePointName)
                        {
                            case "NeckPosition":
                                character.Accesories = character.Accesories.RemoveIncompatibleParts("MidSpinePosition");
                                break;
                            case "MidSpinePosition":
                                character.Accesories = character.Accesories.RemoveIncompatibleParts("NeckPosition");
                                break;
                        }
                    }

                    // Gear is refreshed with false for the newly equipped accessory;
                    // UnEquipCharacterAccessory passes true for the one it removes.
                    character.UpdateCurrentGear(characterAccessory, false);

                    opSucceded = true;
                }
            }

            return opSucceded;
        }

        private bool EquipVehiclePart(VehiclePart vehiclePart)
        {
            var opSucceded = false;

            // Equips onto the profile's selected vehicle; no selection or an unknown vehicle gives
            // false.
            if (vehiclePart != null && !String.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
            {
                var vehicle = ProfileManager.GetVehicleById(ProfileManager.CurrentPlayerProfile.SelectedVehicleId);

                if (vehicle != null)
                {
                    vehicle.Parts = vehicle.Parts.EquipPart(vehiclePart);

                    opSucceded = true;
                }
            }

            return opSucceded;
        }

        /// <summary>
        /// Rebuilds the current profile's vehicles, characters, loose parts and accessories from
        /// copies of store definitions, keeping character names and team names and re-equipping
        /// items that still exist. Owned ids missing from the store are dropped and make the result
        /// false, yet the arrays are still replaced. Example: three owned vehicles, one gone from
        /// the store, leave two vehicles and return false.
        /// </summary>
        private bool UpdatePlayerProfile(Dictionary<string, MotorcyleBaseDefinition> vehicles,
            Dictionary<string, CharacterBaseDefinition> characters, Dictionary<string, VehiclePart> parts,
            Dictionary<string, CharacterPart> accessories)
        {
            var profileUpdated = true;
            CharacterBaseDefinition characterInProfile = null;
            MotorcyleBaseDefinition vehicleInProfile = null;
            CharacterBaseDefinition characterInDevice = null;
            MotorcyleBaseDefinition vehicleInDevice = null;

            var base_profile = ProfileManager.CurrentPlayerProfile;
            var characterList = new List<CharacterBaseDefinition>();
            var vehicleList = new List<MotorcyleBaseDefinition>();
            var partList = new List<VehiclePart>();
            var accessoryList = new List<CharacterPart>();

            for (int i = 0; i < base_profile.Characters.Length; i++)
            {
                if (characters.ContainsKey(base_profile.Characters[i].Id))
                {
                    characterInProfile = base_profile.Characters[i];
                    // The store definition is copied with fastJSON's DeepCopy, so edits below
                    // leave the object held in the dictionary untouched.
                    characterInDevice = fastJSON.JSON.Instance.DeepCopy(characters[characterInProfile.Id]) as CharacterBaseDefinition;
                    characterInDevice.Name = characterInProfile.Name;
                    characterInDevice.RaceTeamName = characterInProfile.RaceTeamName;
                    for (int j = 0; j < characterInProfile.Accesories.Length; j++)
                    {
                        if (accessories.ContainsKey(characterInProfile.Accesories[j].Id))
                        {
                            // Only equipped accessories still present in the store are carried
                            // over; EquipPart returns the new array that replaces the old one.
                            characterInDevice.Accesories = characterInDevice.Accesories.EquipPart(accessories[characterInProfile.Accesories[j].Id]);
                        }
                    }
                    characterList.Add(characterInDevice);
                }
                else
                {
                    profileUpdated = false;
                }
            }

            for (int i = 0; i < base_profile.Vehicles.Length; i++)
            {
                if (vehicles.ContainsKey(base_profile.Vehicles[i].Id))
                {
                    vehicleInProfile = base_profile.Vehicles[i];
                    vehicleInDevice = fastJSON.JSON.Instance.DeepCopy(vehicles[vehicleInProfile.Id]) as MotorcyleBaseDefinition;
                    for (int j = 0; j < vehicleInProfile.Parts.Length; j++)
                    {
                        if (parts.ContainsKey(vehicleInProfile.Parts[j].Id))
                        {
                            // Vehicle parts are re-equipped the same way; parts no longer in the
                            // store are dropped from the vehicle without affecting the result
                            // flag.
                            vehicleInDevice.Parts = vehicleInDevice.Parts.EquipPart(parts[vehicleInProfile.Parts[j].Id]);
                        }
                    }
                    vehicleList.Add(vehicleInDevice);
                }
                else
                {
                    profileUpdated = false;
                }
            }

            for (int i = 0; i < base_profile.VehicleParts.Length; i++)
            {
                if (parts.ContainsKey(base_profile.VehicleParts[i].Id))
                {
                    partList.Add(fastJSON.JSON.Instance.DeepCopy(parts[base_profile.VehicleParts[i].Id]) as VehiclePart);
                }
                else
                {
                    profileUpdated = false;
                }
            }

            for (int i = 0; i < base_profile.CharacterAccessories.Length; i++)
            {
                if (accessories.ContainsKey(base_profile.CharacterAccessories[i].Id))
                {
                    accessoryList.Add(fastJSON.JSON.Instance.DeepCopy(accessories[base_profile.CharacterAccessories[i].Id]) as CharacterPart);
                }
                else
                {
                    profileUpdated = false;
                }
            }

            base_profile.Vehicles = vehicleList.ToArray();
            base_profile.VehicleParts = partList.ToArray();
            base_profile.Characters = characterList.ToArray();
            base_profile.CharacterAccessories = accessoryList.ToArray();

            return profileUpdated;
        }

        /// <summary>
        /// Reduces each profile to its selected character and vehicle, rebuilt from store copies
        /// with equipped items restored, or falls back to the default when the selection is not in
        /// the store. Profiles are changed in place and the same objects are returned in order.
        /// </summary>
        private List<PlayerProfile> SyncPlayerProfiles(List<PlayerProfile> profiles, Dictionary<string, MotorcyleBaseDefinition> vehicles,
            Dictionary<string, CharacterBaseDefinition> characters, Dictionary<string, VehiclePart> parts,
            Dictionary<string, CharacterPart> accessories, MotorcyleBaseDefinition defaultVehicle,
            CharacterBaseDefinition defaultCharacter)
        {
            var returnedList = new List<PlayerProfile>();
            PlayerProfile profileToSync = null;
            CharacterBaseDefinition characterInProfile = null;
            MotorcyleBaseDefinition vehicleInProfile = null;
            CharacterBaseDefinition characterInDevice = null;
            MotorcyleBaseDefinition vehicleInDevice = null;

            for (int i = 0; i < profiles.Count; i++)
            {
                profileToSync = profiles[i];

                if (characters.ContainsKey(profileToSync.SelectedCharacterId))
                {
                    // The profile's own character supplies name, team name and the list of
                    // equipped accessories; the store copy supplies everything else.
                    characterInProfile = LevelManager.GetCharacterById(profileToSync.Characters, profileToSync.SelectedCharacterId);
                    characterInDevice = fastJSON.JSON.Instance.DeepCopy(characters[profileToSync.SelectedCharacterId]) as CharacterBaseDefinition;
                    characterInDevice.Name = characterInProfile.Name;
                    characterInDevice.RaceTeamName = characterInProfile.RaceTeamName;
                    // Characters becomes a one-element array holding the copy; accessories are
                    // equipped on it afterwards, which still shows in the array since it is the
                    // same object.
                    profileToSync.Characters = new[] { characterInDevice };
                    for (int j = 0; j < characterInProfile.Accesories.Length; j++)
                    {
                        if (accessories.ContainsKey(characterInProfile.Accesories[j].Id))
                        {
                            characterInDevice.Accesories = characterInDevice.Accesories.EquipPart(accessories[characterInProfile.Accesories[j].Id]);
                        }
                    }
                }
                else
                {
                    // Falls back to the first store character loaded in SyncPlayerProfilesAsync,
                    // and the selected id follows it.
                    profileToSync.Characters = new[] { defaultCharacter };
                    profileToSync.SelectedCharacterId = defaultCharacter.Id;
                }

                if (vehicles.ContainsKey(profileToSync.SelectedVehicleId))
                {
                    vehicleInProfile = ProfileManager.GetVehicleById(profileToSync.Vehicles, profileToSync.SelectedVehicleId);
                    vehicleInDevice = fastJSON.JSON.Instance.DeepCopy(vehicles[profileToSync.SelectedVehicleId]) as MotorcyleBaseDefinition;
                    profileToSync.Vehicles = new[] { vehicleInDevice };
                    for (int j = 0; j < vehicleInProfile.Parts.Length; j++)
                    {
                        if (parts.ContainsKey(vehicleInProfile.Parts[j].Id))
                        {
                            vehicleInDevice.Parts = vehicleInDevice.Parts.EquipPart(parts[vehicleInProfile.Parts[j].Id]);
                        }
                    }
                }
                else
                {
                    // Vehicle fallback mirrors the character one, using the first store vehicle
                    // and its id.
                    profileToSync.Vehicles = new[] { defaultVehicle };
                    profileToSync.SelectedVehicleId = defaultVehicle.Id;
                }

                returnedList.Add(profileToSync);
            }
            return returnedList;
        }

        private bool UnEquipCharacterAccessory(CharacterPart characterAccessory)
        {
            var opSucceded = false;

            if (characterAccessory != null && !String.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.SelectedCharacterId))
            {
                var character = ProfileManager.GetCharacterById(ProfileManager.CurrentPlayerProfile.SelectedCharacterId);

                if (character != null)
                {
                    // Builds a new array without every accessory whose id matches; kept ones are
                    // refreshed with UpdateCurrentGear(false) and each match triggers
                    // UpdateCurrentGear(true) with the accessory passed in.
                    var partsList = new List<CharacterPart>();

                    if (character.Accesories != null)
                    {
                        for (int i = 0; i < character.Accesories.Length; i++)
                        {
                            if (String.Compare(character.Accesories[i].Id, characterAccessory.Id) != 0)
                            {
                                CharacterPart characterPartCopy = character.Accesories[i];
                                partsList.Add(characterPartCopy);
                                character.UpdateCurrentGear(characterPartCopy, false);
                            }
                            else
                            {
                                character.UpdateCurrentGear(characterAccessory, true);
                            }
                        }
                    }

                    // A character with null Accesories ends with an empty array and still reports
                    // success.
                    character.Accesories = partsList.ToArray();
                    opSucceded = true;
                }
            }

            return opSucceded;
        }

        /// <summary>
        /// Keeps the in-app store items whose contained VirtualStoreItem matches an entry in the
        /// virtual store's data cache, sets their resource quantity, bonus and localized price, and
        /// passes the list to the callback.
        /// </summary>
        private void UpdateIAPStoreItems(IList<StoreItem> storeItems, IList<StoreItem> virtualStoreItems, VirtualStoreItem containedVirtualStoreItem, Boolean isConnected, Action<IList<StoreItem>> actionResult)
        {
            for (int i = 0; i < virtualStoreItems.Count; i++)
            {
                var currentItem = virtualStoreItems[i];

                if (currentItem.ContainedItems != null)
                {
                    for (int j = 0; j < currentItem.ContainedItems.Length; j++)
                    {
                        containedVirtualStoreItem = currentItem.ContainedItems[j] as VirtualStoreItem;
                        if (containedVirtualStoreItem != null)
                        {
                            for (var itemDataIndex = 0; itemDataIndex < VirtualStore.StoreItemsDataCache.Count; itemDataIndex++)
                            {
                                var itemData = VirtualStore.StoreItemsDataCache[itemDataIndex];
                                string iapItemId = VirtualStore.GetFullIapItemId(containedVirtualStoreItem.IapItemId);
                                // Kept when the full id equals the cache entry's IapId and the
                                // device is connected or the item is not priced in real money. A
                                // local IAP passes on the first cache entry it meets, so it also
                                // needs a non-empty cache and takes that entry's currency and
                                // price.
                                if ((iapItemId == itemData.IapId && (isConnected || currentItem.Price.Type != PriceType.RealMoney)) ||
                                    containedVirtualStoreItem.IsLocalIAP)
                                {
                                    //Deserialize the quantity of resource for item
                                    if (DeserializedIAPData != null)
                                    {
                                        for (var i2 = 0; i2 < DeserializedIAPData.ItemList.Length; i2++)
                                        {
                                            var itemS = DeserializedIAPData.ItemList[i2];

                                            if (containedVirtualStoreItem.ContainedResource != null && itemS.Id.Equals(containedVirtualStoreItem.IapItemId))
                                            {
                                                // Quantity is reset from the data's Cash before
                                                // ApplyDiscountForIAP adds any bonus, which keeps
                                                // the bonus from compounding across listings.
                                                containedVirtualStoreItem.ContainedResource.Quantity = itemS.Cash;

                                                i2 = DeserializedIAPData.ItemList.Length;
                                            }
                                        }

                                        //Discount on the amount of resource to add
                                        ApplyDiscountForIAP(currentItem, containedVirtualStoreItem);
                                    }

                                    // The localized price uses the matched cache entry's currency
                                    // code and price.
                                    containedVirtualStoreItem.SetLocalizedPrice(itemData.LocalCurrencyCode, itemData.Price);

                                    storeItems.Add(virtualStoreItems[i]);
                                    // Break ends the cache scan for this contained item; the outer
                                    // loop still visits the item's other contained entries.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (actionResult != null)
            {
                actionResult(storeItems);
            }
        }

        /// <summary>
        /// True only when no inventory entry has the item's Id and its key is the default for the
        /// category; other categories, and a missing profile manager or inventory, give false.
        /// </summary>
        private bool MissingDefaultItemInInventory(StoreCategory category, StoreItem item)
        {
            var isDefaultItem = false;
            var itemExists = false;

            if (ProfileManager != null && ProfileManager.Inventory != null)
            {
                // Check if the item exists within the inventory
                for (var i = 0; i < ProfileManager.Inventory.Count; i++)
                {
                    if (ProfileManager.Inventory[i].ItemId == item.Id)
                    {
                        itemExists = true;
                        break;
                    }
                }

                if (!itemExists)
                {
                    switch (category)
                    {
                        case StoreCategory.Character:
                            isDefaultItem = item.Key.Equals(DEFAULT_CHARACTER_KEY);
                            break;

                        case StoreCategory.Vehicle:
                            isDefaultItem = item.Key.Equals(DEFAULT_VEHICLE_KEY);
                            break;
                    }
                }
            }

            return isDefaultItem;
        }

        /// <summary>
        /// Stamps the local DateTime.Now on every inventory entry with the given id, not just the
        /// first.
        /// </summary>
        private void UpdatePurchasedDateForItem(string itemId)
        {
            if (ProfileManager != null && ProfileManager.Inventory != null)
            {
                for (var i = 0; i < ProfileManager.Inventory.Count; i++)
                {
                    var itemQuantityPair = ProfileManager.Inventory[i];

                    if (itemQuantityPair != null && itemQuantityPair.ItemId == itemId)
                    {
                        itemQuantityPair.PurchasedTime = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// True when the item has an enable date set (not DateTime.MinValue) that is still in the
        /// future, compared in UTC after converting that date; a null item gives false. The logged
        /// value is this result.
        /// </summary>
        private bool IsStoreItemDateLocked(StoreItem item)
        {
            var operationCompleted = false;

            if (item != null)
            {
                operationCompleted = (item.DateToEnableItem != DateTime.MinValue) && (DateTime.UtcNow < item.DateToEnableItem.ToUniversalTime());

                Quavarel.Log(string.Format("Item [{0}]'s unlock time has been met: {1}", item.ItemName, operationCompleted));
            }

            return operationCompleted;
        }

        /// <summary>
        /// Orders the shared sortableItems by Index and reports them through the callback
        /// synchronously; with a null or empty list it reports an empty list and false, and callers
        /// then keep their own list.
        /// </summary>
        private void SortStoreItems(Action<List<StoreItem>, bool> actionResult)
        {
            var sortedStoreItems = new List<StoreItem>();
            var tempSortableItems = new List<SortableStoreItem>();
            var itemsListSorted = false;

            if (sortableItems != null && sortableItems.Count > 0)
            {
                // OrderBy is stable, so equal indexes such as the 1000000 fallback keep insertion
                // order. Example: indexes 3, 1000000, 1 yield the items with 1, then 3, then the
                // fallback one.
                tempSortableItems = sortableItems.OrderBy(item => item.Index).ToList();
                
                for (int i = 0; i < sortableItems.Count; i++)
                {
                    sortedStoreItems.Add(tempSortableItems[i].Item);
                }

                itemsListSorted = true;
            }

            if (actionResult != null)
            {
                actionResult(sortedStoreItems, itemsListSorted);
            }
        }
    }
}
