#region

using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWT.UI.Store.ViewModels
{
    /// <summary>
    /// View model of the store screens: the item list of the category on show, the player's
    /// equipment, item comparison, buying (in-game currency and real money), equipping, bike
    /// upgrades and the new-item badges. Registers itself as a singleton on Awake, unless one is
    /// already registered. Bindings follow it through PropertyChangedEvent under the type name
    /// "StoreViewModel".
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Store View Model")]
    public class StoreViewModel : BaseBehaviour
    {
        #region Constants

        /// <summary>
        /// The single chilli an ad hands out; its price is what the player pays in gems when no ad
        /// is available.
        /// </summary>
        private const string CHILI_SINGLE_KEY = "ChiliSingle";

        /// <summary>
        /// Gem price of an ad reward while the power-up balance data is not loaded.
        /// </summary>
        private const float DEFAULT_POWERUP_VIDEO_PRICE = 5f;

        #endregion

        #region Static members

        /// <summary>
        /// Whether the IAP store offers bundles (with their tab and purchase restoring) next to the
        /// currency packs.
        /// </summary>
        public static bool showBundleItems = true;

        /// <summary>
        /// The highest totals of the catalogue's bikes, the 100% of the comparison bars; 0 until
        /// bikes are loaded.
        /// </summary>
        private static float topMaxSpeed;
        private static float topMaxHandling;
        private static float topMaxBoostSpeedIncrease;

        /// <summary>
        /// Raised with the item and the result whenever a purchase through this view model ends,
        /// successful or not. Listeners usually add themselves before buying and remove themselves
        /// when it fires.
        /// </summary>
        public static event Action<StoreItem, bool> OnVirtualStoreItemPurchased;

        #endregion

        #region Fields

        private IList<StoreItem> storeItems = new List<StoreItem>();
        private StoreCategory storeItemsFilter = StoreCategory.None;
        private StoreItem comparedStoreItem;
        private StoreItemComparison itemComparison = new StoreItemComparison();
        private CharacterBaseDefinition playerSelectedCharacter;
        private MotorcyleBaseDefinition playerSelectedVehicle;
        private bool isSeparateStoreScene;
        private bool storeMenuEnabled;
        private bool showingDebugMenu;
        private VehicleParameterType selectedParameterToUpgrade = VehicleParameterType.None;

        /// <summary>
        /// The last item bought through BuyStoreItem, for EquipLastPurchasedItem.
        /// </summary>
        private StoreItem lastPurchasedItem;

        /// <summary>
        /// The bike parameter raised by the last BuyParameterUpgrade, for CheckPartMeshUpgrade.
        /// </summary>
        private VehicleParameter lastUpgradedParameter;

        private Dictionary<string, StoreItem> characterCollection = new Dictionary<string, StoreItem>();
        private Dictionary<string, StoreItem> vehicleCollection = new Dictionary<string, StoreItem>();
        private Dictionary<string, StoreItem> helmetCollection = new Dictionary<string, StoreItem>();
        private Dictionary<string, StoreItem> suitCollection = new Dictionary<string, StoreItem>();
        private Dictionary<string, StoreItem> accesoryCollection = new Dictionary<string, StoreItem>();

        private ProfileManager profileManager;
        private ProfileExperienceManager profileExperienceManager;
        private StoreManager storeManager;
        private StoreCatalogController catalogController;
        private IStoreLoader storeLoader;
        private LevelManager levelManager;
        private IDialogBox dialogBox;

        #endregion

        #region Events

        /// <summary>
        /// Raised after StoreItems has been replaced by a category load.
        /// </summary>
        public event Action onItemListLoadComplete;

        /// <summary>
        /// Raised with the player's answer when a purchase failed for lack of currency and the
        /// player was asked whether to go to the IAP store.
        /// </summary>
        public event Action<bool> onGoToIAPConfirmationClosed;

        /// <summary>
        /// Raised with the pack once an IAP store pack has been paid and delivered.
        /// </summary>
        public event Action<VirtualStoreItem> onIAPStorePurchaseComplete;

        #endregion

        #region Properties

        /// <summary>
        /// Each percent of the comparison is a total divided by these. 1 while no bike has been
        /// loaded, so the percentages stay finite.
        /// </summary>
        public static float TopMaxSpeed
        {
            get { return topMaxSpeed > 0f ? topMaxSpeed : 1f; }
        }

        public static float TopMaxHandling
        {
            get { return topMaxHandling > 0f ? topMaxHandling : 1f; }
        }

        public static float TopMaxBoostSpeedIncrease
        {
            get { return topMaxBoostSpeedIncrease > 0f ? topMaxBoostSpeedIncrease : 1f; }
        }

        /// <summary>
        /// The items of the category last loaded (StoreItemsFilter); never null.
        /// </summary>
        public IList<StoreItem> StoreItems
        {
            get { return storeItems; }
            private set
            {
                storeItems = value ?? new List<StoreItem>();
                OnPropertyChanged("StoreItems");
            }
        }

        /// <summary>
        /// The category of StoreItems; it changes as soon as a load starts.
        /// </summary>
        public StoreCategory StoreItemsFilter
        {
            get { return storeItemsFilter; }
            private set
            {
                storeItemsFilter = value;
                OnPropertyChanged("StoreItemsFilter");
                OnPropertyChanged("IsFilteredByIAP");
            }
        }

        public bool IsFilteredByIAP
        {
            get { return StoreItemsFilter == StoreCategory.InAppPurchase; }
        }

        /// <summary>
        /// Which packs an IAP load lists.
        /// </summary>
        public IAPFilter IAPFilter { get; set; }

        /// <summary>
        /// The item the player is looking at: a ComparableStoreItem for items that hold one game
        /// item, the item itself otherwise; null when nothing is compared.
        /// </summary>
        public StoreItem ComparedStoreItem
        {
            get { return comparedStoreItem; }
            set
            {
                comparedStoreItem = value;
                OnPropertyChanged("ComparedStoreItem");
            }
        }

        /// <summary>
        /// The comparison of the compared item with the player's equipment; never null.
        /// </summary>
        public StoreItemComparison ItemComparison
        {
            get { return itemComparison; }
        }

        /// <summary>
        /// The player's character as the profile holds it, read again by
        /// ReloadEquipmentFromProfile; null while the profile has none.
        /// </summary>
        public CharacterBaseDefinition PlayerSelectedCharacter
        {
            get
            {
                if (playerSelectedCharacter == null)
                {
                    ReadEquipmentFromProfile();
                }
                return playerSelectedCharacter;
            }
        }

        public MotorcyleBaseDefinition PlayerSelectedVehicle
        {
            get
            {
                if (playerSelectedVehicle == null)
                {
                    ReadEquipmentFromProfile();
                }
                return playerSelectedVehicle;
            }
        }

        /// <summary>
        /// True when the store is a scene of its own, false when it is built into the map.
        /// </summary>
        public bool IsSeparateStoreScene
        {
            get { return isSeparateStoreScene; }
            set
            {
                isSeparateStoreScene = value;
                OnPropertyChanged("IsSeparateStoreScene");
            }
        }

        /// <summary>
        /// Whether the store was opened for a race (pre-race).
        /// </summary>
        public bool IsRaceMode
        {
            get { return StoreLoader != null && StoreLoader.CurrentRaceEvent != null; }
        }

        public bool StoreMenuEnabled
        {
            get { return storeMenuEnabled; }
            set
            {
                storeMenuEnabled = value;
                OnPropertyChanged("StoreMenuEnabled");
            }
        }

        /// <summary>
        /// Debug options show when the profile enables them or in a debug build.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                int debugValue = 0;
                if (ProfileManager != null)
                {
                    debugValue = ProfileManager.DebugEnable;
                }
                return debugValue > 0 || Debug.isDebugBuild;
            }
        }

        public bool ShowingDebugMenu
        {
            get { return showingDebugMenu; }
            private set
            {
                showingDebugMenu = value;
                OnPropertyChanged("ShowingDebugMenu");
            }
        }

        /// <summary>
        /// The bike parameter chosen on the upgrade screen.
        /// </summary>
        public VehicleParameterType SelectedParameterToUpgrade
        {
            get { return selectedParameterToUpgrade; }
            set
            {
                selectedParameterToUpgrade = value;
                OnPropertyChanged("SelectedParameterToUpgrade");
            }
        }

        /// <summary>
        /// New-item counts for the store badges, set by StoreNotificationManager.
        /// </summary>
        public int NewCharacterCount { get; set; }
        public int NewHelmetCount { get; set; }
        public int NewSuitCount { get; set; }
        public int NewAccesoryCount { get; set; }
        public int NewBikeWareCount { get; set; }
        public int NewChimpWareCount { get; set; }

        /// <summary>
        /// The catalogue by category, keyed by item key, as LoadStoreInventory and the category
        /// loads found it.
        /// </summary>
        public Dictionary<string, StoreItem> CharacterCollection
        {
            get { return characterCollection; }
        }

        public Dictionary<string, StoreItem> VehicleCollection
        {
            get { return vehicleCollection; }
        }

        public Dictionary<string, StoreItem> HelmetCollection
        {
            get { return helmetCollection; }
        }

        public Dictionary<string, StoreItem> SuitCollection
        {
            get { return suitCollection; }
        }

        public Dictionary<string, StoreItem> AccesoryCollection
        {
            get { return accesoryCollection; }
        }

        #endregion

        #region Dependency injection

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

        public IDialogBox DialogBox
        {
            get
            {
                if ((dialogBox == null || dialogBox.IsDisposed) && Quavarel.CanResolve<IDialogBox>())
                {
                    dialogBox = Quavarel.Resolve<IDialogBox>();
                }
                return dialogBox;
            }
        }

        /// <summary>
        /// Resolved by its base type; null while the registered manager is not the game's.
        /// </summary>
        protected StoreManager StoreManager
        {
            get
            {
                if (storeManager == null && Quavarel.CanResolve<StoreManagerBase>())
                {
                    storeManager = Quavarel.Resolve<StoreManagerBase>() as StoreManager;
                }
                return storeManager;
            }
        }

        protected StoreCatalogController CatalogController
        {
            get
            {
                if (catalogController == null && Quavarel.CanResolve<StoreCatalogController>())
                {
                    catalogController = Quavarel.Resolve<StoreCatalogController>();
                }
                return catalogController;
            }
        }

        protected IStoreLoader StoreLoader
        {
            get
            {
                if (storeLoader == null && Quavarel.CanResolve<IStoreLoader>())
                {
                    storeLoader = Quavarel.GetSingleton<IStoreLoader>();
                }
                return storeLoader;
            }
        }

        protected LevelManager LevelManager
        {
            get
            {
                if (levelManager == null || levelManager.IsDisposed)
                {
                    levelManager = Quavarel.CanResolve<LevelManager>() ? Quavarel.GetSingleton<LevelManager>() : null;
                }
                return levelManager;
            }
        }

        protected VirtualStoreManagerBase VirtualStore
        {
            get { return StoreManager != null ? StoreManager.VirtualStore : null; }
        }

        #endregion

        #region Item lists

        /// <summary>
        /// Loads the items of a category into StoreItems: vehicle parts of the selected bike, gear
        /// of the selected character, IAP packs as IAPFilter says. StoreItemsFilter changes at
        /// once; when the items arrive StoreItems is replaced and onItemListLoadComplete raised,
        /// unless another category was asked for in the meantime.
        /// </summary>
        public void LoadStoreItemsFilteredByCategory(StoreCategory category)
        {
            StoreItemsFilter = category;

            if (StoreManager == null)
            {
                Quavarel.LogWarning("StoreViewModel: no store manager to load the items from");
                OnStoreItemsLoaded(category, null);
                return;
            }

            Action<IList<StoreItem>> itemsLoaded = loadedItems => OnStoreItemsLoaded(category, loadedItems);

            switch (category)
            {
                case StoreCategory.Vehicle:
                    StoreManager.GetVehiclesAsync(itemsLoaded);
                    break;

                case StoreCategory.Character:
                    StoreManager.GetCharactersAsync(itemsLoaded);
                    break;

                case StoreCategory.VehicleTires:
                case StoreCategory.VehicleExhaust:
                case StoreCategory.VehicleChassis:
                case StoreCategory.VehicleEngine:
                case StoreCategory.VehicleSuspension:
                    if (PlayerSelectedVehicle != null)
                    {
                        StoreManager.GetPartsAsync(category, PlayerSelectedVehicle.Id, itemsLoaded);
                    }
                    else
                    {
                        OnStoreItemsLoaded(category, null);
                    }
                    break;

                case StoreCategory.CharacterGearHead:
                case StoreCategory.CharacterGearNeck:
                case StoreCategory.CharacterGearBody:
                    string characterId = PlayerSelectedCharacter != null ? PlayerSelectedCharacter.Id : StoreManager.ANY_CHARACTER_FILTER;
                    StoreManager.GetAccessoriesAsync(category, characterId, itemsLoaded);
                    break;

                case StoreCategory.PowerUps:
                    StoreManager.GetPowerUpsAsync(itemsLoaded);
                    break;

                case StoreCategory.InAppPurchase:
                    bool isConnected = Application.internetReachability != NetworkReachability.NotReachable;
                    StoreManager.GetIAPItemsAsync(category, isConnected, itemsLoaded);
                    break;

                default:
                    OnStoreItemsLoaded(category, null);
                    break;
            }
        }

        /// <summary>
        /// Empties StoreItems, so the panels bind nothing until the next load.
        /// </summary>
        public void ClearStoreItemsList()
        {
            StoreItems = new List<StoreItem>();
        }

        /// <summary>
        /// Fills the category collections with the whole catalogue of characters, bikes and gear
        /// (every character's). The loads run one after the other, since the store manager sorts
        /// each load in one shared list.
        /// </summary>
        public void LoadStoreInventory()
        {
            if (StoreManager == null)
            {
                Quavarel.LogWarning("StoreViewModel: no store manager to load the inventory from");
                return;
            }

            StoreManager.GetCharactersAsync(characters =>
            {
                FillCollection(StoreCategory.Character, characters);
                StoreManager.GetVehiclesAsync(vehicles =>
                {
                    FillCollection(StoreCategory.Vehicle, vehicles);
                    UpdateTopVehicleStats(vehicles);
                    StoreManager.GetAccessoriesAsync(StoreCategory.CharacterGearHead, StoreManager.ANY_CHARACTER_FILTER, helmets =>
                    {
                        FillCollection(StoreCategory.CharacterGearHead, helmets);
                        StoreManager.GetAccessoriesAsync(StoreCategory.CharacterGearBody, StoreManager.ANY_CHARACTER_FILTER, suits =>
                        {
                            FillCollection(StoreCategory.CharacterGearBody, suits);
                            StoreManager.GetAccessoriesAsync(StoreCategory.CharacterGearNeck, StoreManager.ANY_CHARACTER_FILTER, accesories =>
                            {
                                FillCollection(StoreCategory.CharacterGearNeck, accesories);
                            }, false);
                        }, false);
                    }, false);
                }, false);
            }, false);
        }

        /// <summary>
        /// Whether the player has looked at the item (compared it) since it appeared.
        /// </summary>
        public bool ItemSeen(string itemKey)
        {
            bool seen = false;

            if (!string.IsNullOrEmpty(itemKey) && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                List<StoreUnlockedItemRegistry> seenItems = ProfileManager.CurrentPlayerProfile.UnlockedItemsList;
                for (int i = 0; i < seenItems.Count; i++)
                {
                    if (seenItems[i] != null && seenItems[i].Key == itemKey)
                    {
                        seen = true;
                        break;
                    }
                }
            }

            return seen;
        }

        /// <summary>
        /// Whether the player's level and unlocked zone reach the item's requirements (always, while
        /// item locking is bypassed for debugging).
        /// </summary>
        public bool IsItemUnlocked(StoreItem item)
        {
            bool unlocked = false;

            if (item != null)
            {
                if (StoreManager != null && StoreManager.BypassItemLocking)
                {
                    unlocked = true;
                }
                else if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                {
                    unlocked = ProfileManager.CurrentPlayerProfile.CurrentLevel >= item.RequiredLevel &&
                               ProfileManager.CurrentPlayerProfile.LastUnlockedZone >= item.RequiredZone;
                }
            }

            return unlocked;
        }

        #endregion

        #region Equipment and comparison

        /// <summary>
        /// Reads the selected character and bike from the profile again, dropping any preview. In
        /// the store built into the map the avatar is told to show them.
        /// </summary>
        public void ReloadEquipmentFromProfile()
        {
            ReadEquipmentFromProfile();

            OnPropertyChanged("PlayerSelectedCharacter");
            OnPropertyChanged("PlayerSelectedVehicle");

            if (!IsSeparateStoreScene)
            {
                PublishEquipmentChange(playerSelectedCharacter, playerSelectedVehicle, false);
            }
        }

        /// <summary>
        /// Makes the item the compared one, compares it with the player's equipment, marks it seen
        /// and shows it: in its own store scene as the item detail, in the map's store on the
        /// avatar (bikes and characters).
        /// </summary>
        public void CompareStoreItem(StoreItem item)
        {
            if (item == null)
            {
                return;
            }

            MarkItemSeen(item.Key);

            IItem containedItem = null;
            SingleStoreItem singleItem = item as SingleStoreItem;

            if (singleItem != null && singleItem.ContainedItem != null)
            {
                containedItem = singleItem.ContainedItem;
                ComparableStoreItem comparableItem = ComparableStoreItem.CreateFromSingleStoreItem(PlayerSelectedCharacter, PlayerSelectedVehicle, singleItem);
                itemComparison = comparableItem.ItemComparison;
                ComparedStoreItem = comparableItem;
            }
            else
            {
                itemComparison.ClearComparison();
                ComparedStoreItem = item;
            }

            OnPropertyChanged("ItemComparison");

            if (containedItem != null)
            {
                ShowComparedItem(containedItem);
            }
        }

        /// <summary>
        /// Drops the compared item and its comparison.
        /// </summary>
        public void ClearComparison()
        {
            itemComparison = new StoreItemComparison();
            ComparedStoreItem = null;
            OnPropertyChanged("ItemComparison");
        }

        /// <summary>
        /// Equips (uses) an item the player owns.
        /// </summary>
        public void SelectStoreItem(StoreItem item)
        {
            if (StoreManager != null && item != null)
            {
                StoreManager.UseItem(item, UseItemCompleted);
            }
        }

        /// <summary>
        /// Takes off an item the player wears (only gear can be taken off).
        /// </summary>
        public void UnSelectStoreItem(StoreItem item)
        {
            if (StoreManager != null && item != null)
            {
                StoreManager.UnUseItem(item, UseItemCompleted);
            }
        }

        /// <summary>
        /// End of an equip or unequip: the profile is saved and the equipment read again, so the
        /// lists and the avatar show it.
        /// </summary>
        public void UseItemCompleted(StoreItem item, bool operationCompleted)
        {
            if (operationCompleted)
            {
                if (ProfileManager != null)
                {
                    ProfileManager.SaveCurrentPlayerProfile();
                }

                ReloadEquipmentFromProfile();
                OnPropertyChanged("StoreItems");
            }
            else
            {
                Quavarel.LogWarning(string.Format("StoreViewModel: could not change the use of item [{0}]", item != null ? item.Key : "null"));
            }
        }

        /// <summary>
        /// Equips the item last bought here, once it has been delivered.
        /// </summary>
        public void EquipLastPurchasedItem()
        {
            if (lastPurchasedItem != null && lastPurchasedItem.IsItemPurchased && lastPurchasedItem.IsItemDelivered)
            {
                SelectStoreItem(lastPurchasedItem);
            }
        }

        #endregion

        #region Buying

        /// <summary>
        /// Buys one of the item. IAP packs are paid with real money through the platform store, or
        /// with gems or coins when they are priced so, and their currencies and bundled items are
        /// delivered. Other items are paid with their currency; when the player lacks it they are
        /// asked whether to go to the IAP store (onGoToIAPConfirmationClosed). The result is
        /// raised with OnVirtualStoreItemPurchased.
        /// </summary>
        public void BuyStoreItem(StoreItem item)
        {
            if (item == null)
            {
                return;
            }

            if (StoreManager == null)
            {
                Quavarel.LogWarning("StoreViewModel: no store manager to buy with");
                RaiseVirtualStoreItemPurchased(item, false);
                return;
            }

            if (item.ItemCategory == ItemCategories.InAppPurchase)
            {
                BuyInAppPurchaseItem(item);
            }
            else if (!StoreManager.PlayerHasEnoughResourceToBuy(item, item.Price.Type))
            {
                ShowNotEnoughCurrencyDialog(item.Price.Type);
                RaiseVirtualStoreItemPurchased(item, false);
            }
            else
            {
                StoreManager.BuyStoreItem(item, 1, (purchasedItem, operationCompleted) =>
                {
                    if (operationCompleted)
                    {
                        lastPurchasedItem = purchasedItem;
                        OnItemPurchased();
                    }
                    RaiseVirtualStoreItemPurchased(purchasedItem, operationCompleted);
                });
            }
        }

        /// <summary>
        /// The local price of an IAP product as the platform store gave it (currency code and
        /// amount); empty while the store has not answered for it.
        /// </summary>
        public string RetrieveIAPPrice(string iapItemId)
        {
            string price = string.Empty;
            VirtualStoreItemData itemData;

            if (TryGetVirtualStoreItemData(iapItemId, out itemData) && !string.IsNullOrEmpty(itemData.Price))
            {
                price = string.IsNullOrEmpty(itemData.LocalCurrencyCode)
                    ? itemData.Price
                    : string.Format("{0} {1}", itemData.LocalCurrencyCode, itemData.Price);
            }

            return price;
        }

        /// <summary>
        /// The name of an IAP product as the platform store gave it; empty when unknown.
        /// </summary>
        public string RetrieveIAPItemName(string iapItemId)
        {
            string itemName = string.Empty;
            VirtualStoreItemData itemData;

            if (TryGetVirtualStoreItemData(iapItemId, out itemData) && !string.IsNullOrEmpty(itemData.ItemName))
            {
                itemName = itemData.ItemName.Trim();
            }

            return itemName;
        }

        /// <summary>
        /// Asks the platform store for the player's earlier non-consumable purchases and hands the
        /// bundled items of those packs out again. actionResult runs at the end either way.
        /// </summary>
        public void RestorePurchasesRequest(Action actionResult)
        {
            if (VirtualStore == null)
            {
                Quavarel.LogWarning("StoreViewModel: no virtual store to restore purchases from");
                if (actionResult != null)
                {
                    actionResult();
                }
                return;
            }

            VirtualStore.RestorePurchases(result =>
            {
                Quavarel.Log(string.Format("StoreViewModel: restore purchases result [{0}]", result));

                VirtualStoreCommons virtualStoreCommons = StoreManager.VirtualStoreCommons;
                if (virtualStoreCommons != null && virtualStoreCommons.RestorableProductIds != null &&
                    virtualStoreCommons.RestorableProductIds.Count > 0)
                {
                    bool isConnected = Application.internetReachability != NetworkReachability.NotReachable;
                    StoreManager.GetIAPItemsAsync(StoreCategory.InAppPurchase, isConnected, iapItems =>
                    {
                        RestoreProducts(virtualStoreCommons.RestorableProductIds, iapItems);
                        if (actionResult != null)
                        {
                            actionResult();
                        }
                    });
                }
                else if (actionResult != null)
                {
                    actionResult();
                }
            });
        }

        /// <summary>
        /// Gem price of a power-up (chilli, shield, boost) taken without watching the ad: the
        /// balance-data price of the single chilli an ad hands out, or 5 while that data is not
        /// loaded.
        /// </summary>
        public float GetPowerUpVideoPrice()
        {
            float price = DEFAULT_POWERUP_VIDEO_PRICE;

            if (StoreManager != null && StoreManager.DeserializedPowerupData != null && StoreManager.DeserializedPowerupData.ItemList != null)
            {
                DeserializablePowerup[] powerUpData = StoreManager.DeserializedPowerupData.ItemList;
                for (int i = 0; i < powerUpData.Length; i++)
                {
                    if (powerUpData[i] != null && powerUpData[i].Id == CHILI_SINGLE_KEY)
                    {
                        // The same price field the store uses for the item: coins cost the coin
                        // price, any other currency the cash price.
                        price = powerUpData[i].CurrencyCode == PriceType.Coin ? powerUpData[i].CoinCost : powerUpData[i].CashCost;
                        break;
                    }
                }
            }

            return price;
        }

        #endregion

        #region Bike upgrades

        /// <summary>
        /// Raises a parameter of the player's bike one level for its upgrade cost in coins. Fails
        /// at the maximum level, and when the player lacks the coins (who is then asked whether to
        /// go to the IAP store). The profile is saved after an upgrade.
        /// </summary>
        public void BuyParameterUpgrade(VehicleParameter parameter, string vehicleName, Action<bool> actionResult)
        {
            bool upgraded = false;
            PlayerResources resources = ProfileManager != null && ProfileManager.CurrentPlayerProfile != null
                ? ProfileManager.CurrentPlayerProfile.Resources
                : null;

            if (parameter == null || resources == null)
            {
                Quavarel.LogWarning("StoreViewModel: no parameter or profile for the upgrade");
            }
            else if (parameter.ParameterLevel >= parameter.MaxLevel)
            {
                Quavarel.Log(string.Format("StoreViewModel: {0} of {1} is at its maximum level", parameter.ParameterType, vehicleName));
            }
            else
            {
                float upgradeCost = parameter.NextUpgradeCost;

                if (resources.SoftCurrency.Quantity < upgradeCost)
                {
                    ShowNotEnoughCurrencyDialog((int)CurrencyType.SoftCurrency);
                }
                else
                {
                    resources.SoftCurrency.Quantity -= upgradeCost;
                    parameter.ParameterLevel++;
                    lastUpgradedParameter = parameter;

                    MotorcyleBaseDefinition vehicle = FindProfileVehicle(vehicleName);
                    if (vehicle != null)
                    {
                        vehicle.RecalculateStats();
                    }

                    ProfileManager.SaveCurrentPlayerProfile();
                    PlayMakerFSM.BroadcastEvent("RefreshProfile");
                    OnPropertyChanged("PlayerSelectedVehicle");
                    upgraded = true;
                }
            }

            if (actionResult != null)
            {
                actionResult(upgraded);
            }
        }

        /// <summary>
        /// Whether the last upgrade reached a level that changes a part of the bike's model.
        /// Without a callback the bike is rebuilt here when it did.
        /// </summary>
        public void CheckPartMeshUpgrade(Action<bool> actionResult = null)
        {
            bool partUpgraded = lastUpgradedParameter != null &&
                                lastUpgradedParameter.LevelHasUpgrade(lastUpgradedParameter.ParameterLevel);

            if (actionResult != null)
            {
                actionResult(partUpgraded);
            }
            else if (partUpgraded)
            {
                ForceReinstanceVehicle();
            }
        }

        /// <summary>
        /// Has the player's bike built again, even though the equipment did not change.
        /// </summary>
        public void ForceReinstanceVehicle()
        {
            PublishEquipmentChange(PlayerSelectedCharacter, PlayerSelectedVehicle, true);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Starts the race the store was opened for, once the map has finished preloading it.
        /// </summary>
        public void GoToRace()
        {
            StartCoroutine(GoToRaceRoutine());
        }

        /// <summary>
        /// Loads a section scene of the store.
        /// </summary>
        public void LoadStoreScene(string sceneName)
        {
            if (StoreLoader != null)
            {
                StoreLoader.LoadStoreSection(sceneName);
            }
            else
            {
                Quavarel.LogWarning(string.Format("StoreViewModel: no store loader for scene [{0}]", sceneName));
            }
        }

        /// <summary>
        /// Opens or closes the debug menu; only while debugging is enabled.
        /// </summary>
        public void ToggleDebugMenu()
        {
            if (IsDebugEnabled)
            {
                ShowingDebugMenu = !ShowingDebugMenu;
            }
        }

        #endregion

        #region Unity methods

        protected override void Awake()
        {
            base.Awake();

            NotifyPropertyChanged();

            // Only the first instance registers; a later duplicate stays unregistered.
            if (Quavarel.CanResolve<StoreViewModel>())
            {
                Quavarel.LogWarning("StoreViewModel already registered");
            }
            else
            {
                Quavarel.RegisterSingleton<StoreViewModel>(this);
            }
        }

        protected override void OnDestroy()
        {
            if (IsDisposed == false)
            {
                StopAllCoroutines();
                profileManager = null;
                profileExperienceManager = null;
                storeManager = null;
                catalogController = null;
                storeLoader = null;
                levelManager = null;
                dialogBox = null;
                Quavarel.UnregisterSingleton<StoreViewModel>();
            }

            base.OnDestroy();
        }

        #endregion

        #region Private methods

        private static void RaiseVirtualStoreItemPurchased(StoreItem item, bool operationCompleted)
        {
            Action<StoreItem, bool> handler = OnVirtualStoreItemPurchased;
            if (handler != null)
            {
                handler(item, operationCompleted);
            }
        }

        private void OnStoreItemsLoaded(StoreCategory category, IList<StoreItem> loadedItems)
        {
            // A result of a category the player already left is dropped.
            if (category != StoreItemsFilter)
            {
                return;
            }

            List<StoreItem> items = new List<StoreItem>();

            if (loadedItems != null)
            {
                for (int i = 0; i < loadedItems.Count; i++)
                {
                    StoreItem currentItem = loadedItems[i];
                    if (currentItem != null && (category != StoreCategory.InAppPurchase || PassesIAPFilter(currentItem)))
                    {
                        items.Add(currentItem);
                    }
                }
            }

            FillCollection(category, items);
            if (category == StoreCategory.Vehicle)
            {
                UpdateTopVehicleStats(items);
            }

            StoreItems = items;

            if (onItemListLoadComplete != null)
            {
                onItemListLoadComplete();
            }
        }

        /// <summary>
        /// A bundle is a pack whose first contained item bundles catalogue items.
        /// </summary>
        private bool PassesIAPFilter(StoreItem item)
        {
            VirtualStoreItem virtualStoreItem = FindVirtualStoreItem(item);
            bool isBundle = virtualStoreItem != null && virtualStoreItem.IsBundleItem;
            bool passes = false;

            switch (IAPFilter)
            {
                case IAPFilter.Full:
                    passes = showBundleItems || !isBundle;
                    break;
                case IAPFilter.Bundle:
                    passes = showBundleItems && isBundle;
                    break;
                case IAPFilter.Currency:
                    passes = !isBundle;
                    break;
            }

            return passes;
        }

        private static VirtualStoreItem FindVirtualStoreItem(StoreItem item)
        {
            VirtualStoreItem virtualStoreItem = null;

            if (item != null && item.ContainedItems != null && item.ContainedItems.Length > 0)
            {
                virtualStoreItem = item.ContainedItems[0] as VirtualStoreItem;
            }

            return virtualStoreItem;
        }

        private void FillCollection(StoreCategory category, IList<StoreItem> items)
        {
            Dictionary<string, StoreItem> collection = null;

            switch (category)
            {
                case StoreCategory.Character:
                    collection = characterCollection;
                    break;
                case StoreCategory.Vehicle:
                    collection = vehicleCollection;
                    break;
                case StoreCategory.CharacterGearHead:
                    collection = helmetCollection;
                    break;
                case StoreCategory.CharacterGearBody:
                    collection = suitCollection;
                    break;
                case StoreCategory.CharacterGearNeck:
                    collection = accesoryCollection;
                    break;
            }

            if (collection != null && items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] != null && !string.IsNullOrEmpty(items[i].Key))
                    {
                        collection[items[i].Key] = items[i];
                    }
                }
            }
        }

        /// <summary>
        /// The comparison bars use the best bike of the catalogue as their 100%.
        /// </summary>
        private static void UpdateTopVehicleStats(IList<StoreItem> vehicleItems)
        {
            if (vehicleItems == null)
            {
                return;
            }

            for (int i = 0; i < vehicleItems.Count; i++)
            {
                SingleStoreItem vehicleItem = vehicleItems[i] as SingleStoreItem;
                MotorcyleBaseDefinition vehicle = vehicleItem != null ? vehicleItem.ContainedItem as MotorcyleBaseDefinition : null;

                if (vehicle != null && vehicle.VehicleStats != null)
                {
                    topMaxSpeed = Mathf.Max(topMaxSpeed, vehicle.VehicleStats.TotalMaxSpeed);
                    topMaxHandling = Mathf.Max(topMaxHandling, vehicle.VehicleStats.TotalHandlingAdd);
                    topMaxBoostSpeedIncrease = Mathf.Max(topMaxBoostSpeedIncrease, vehicle.VehicleStats.TotalBoostSpeedIncreaseAdd);
                }
            }
        }

        private void ReadEquipmentFromProfile()
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                PlayerProfile profile = ProfileManager.CurrentPlayerProfile;
                playerSelectedCharacter = string.IsNullOrEmpty(profile.SelectedCharacterId) ? null : ProfileManager.GetCharacterById(profile.SelectedCharacterId);
                playerSelectedVehicle = string.IsNullOrEmpty(profile.SelectedVehicleId) ? null : ProfileManager.GetVehicleById(profile.SelectedVehicleId);
            }
        }

        private MotorcyleBaseDefinition FindProfileVehicle(string vehicleName)
        {
            MotorcyleBaseDefinition vehicle = PlayerSelectedVehicle;

            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Vehicles != null &&
                (vehicle == null || vehicle.Name != vehicleName))
            {
                MotorcyleBaseDefinition[] vehicles = ProfileManager.CurrentPlayerProfile.Vehicles;
                for (int i = 0; i < vehicles.Length; i++)
                {
                    if (vehicles[i] != null && vehicles[i].Name == vehicleName)
                    {
                        vehicle = vehicles[i];
                        break;
                    }
                }
            }

            return vehicle;
        }

        /// <summary>
        /// Records in the profile that the player has looked at the item.
        /// </summary>
        private void MarkItemSeen(string itemKey)
        {
            if (!ItemSeen(itemKey) && !string.IsNullOrEmpty(itemKey) && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
            {
                ProfileManager.CurrentPlayerProfile.UnlockedItemsList.Add(new StoreUnlockedItemRegistry { Key = itemKey });
            }
        }

        /// <summary>
        /// In a store scene of its own the item opens in the detail view on its own; in the map's
        /// store the avatar previews a bike or a character with the rest of the player's equipment.
        /// </summary>
        private void ShowComparedItem(IItem containedItem)
        {
            MotorcyleBaseDefinition vehicle = containedItem as MotorcyleBaseDefinition;
            CharacterBaseDefinition character = containedItem as CharacterBaseDefinition;

            if (IsSeparateStoreScene)
            {
                DisplayStoreElementArgument displayArgument = new DisplayStoreElementArgument
                {
                    Vehicle = vehicle,
                    Character = character,
                    Part = containedItem as BasePart,
                    ShowDetail = true
                };

                if (displayArgument.Vehicle != null || displayArgument.Character != null || displayArgument.Part != null)
                {
                    Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayArgument);
                }
            }
            else if (vehicle != null)
            {
                PublishEquipmentChange(PlayerSelectedCharacter, vehicle, false);
            }
            else if (character != null)
            {
                PublishEquipmentChange(character, PlayerSelectedVehicle, false);
            }
        }

        private static void PublishEquipmentChange(CharacterBaseDefinition character, MotorcyleBaseDefinition vehicle, bool forceReload)
        {
            // The avatar needs both to build the bike and rider.
            if (character != null && vehicle != null)
            {
                Quavarel.EventAggregator.GetEvent<IntegratedStoreEquipmentChangeEvent>().Publish(
                    new IntegratedStoreEquipmentChangeArgument { Character = character, Vehicle = vehicle, ForceReload = forceReload });
            }
        }

        private void OnItemPurchased()
        {
            if (ProfileManager != null)
            {
                ProfileManager.SaveCurrentPlayerProfile();
            }

            PlayMakerFSM.BroadcastEvent("RefreshProfile");
            OnPropertyChanged("StoreItems");
        }

        private void ShowNotEnoughCurrencyDialog(int currencyType)
        {
            string messageKey = currencyType == (int)CurrencyType.HardCurrency ? "NOT_ENOUGH_GEMS" : "NOT_ENOUGH_COINS";

            if (DialogBox != null)
            {
                DialogBox.ShowDialog(string.Empty,
                                     Quavarel.Language.Get(messageKey, "MessageDialogs"),
                                     Quavarel.Language.Get("OK"),
                                     Quavarel.Language.Get("CANCEL", "General"),
                                     true,
                                     GoToIAPConfirmationClosed);
            }
            else
            {
                Quavarel.LogWarning(string.Format("StoreViewModel: not enough currency ({0}) and no dialog to tell", messageKey));
            }
        }

        private void GoToIAPConfirmationClosed(bool result)
        {
            if (onGoToIAPConfirmationClosed != null)
            {
                onGoToIAPConfirmationClosed(result);
            }
        }

        /// <summary>
        /// A pack priced in real money goes through the platform store; one priced in gems or
        /// coins is paid from the player's resources.
        /// </summary>
        private void BuyInAppPurchaseItem(StoreItem item)
        {
            VirtualStoreItem virtualStoreItem = FindVirtualStoreItem(item);

            if (virtualStoreItem == null)
            {
                Quavarel.LogWarning(string.Format("StoreViewModel: IAP item [{0}] holds no virtual store item", item.Key));
                RaiseVirtualStoreItemPurchased(item, false);
            }
            else if (item.Price.Type == PriceTypes.Currency)
            {
                if (VirtualStore == null)
                {
                    Quavarel.LogWarning("StoreViewModel: no virtual store to buy with");
                    RaiseVirtualStoreItemPurchased(item, false);
                    return;
                }

                VirtualStore.PurchaseProductAsync(virtualStoreItem, (purchasedItem, purchaseValid) =>
                {
                    if (purchaseValid)
                    {
                        DeliverInAppPurchaseItem(item, virtualStoreItem, true);
                    }
                    RaiseVirtualStoreItemPurchased(item, purchaseValid);
                });
            }
            else
            {
                QuaraVio.Contracts.Store.Resource currency = ProfileManager != null && ProfileManager.CurrentPlayerProfile != null
                    ? ProfileManager.CurrentPlayerProfile.Resources.FindResourceByCurrencyTypeId(item.Price.Type)
                    : null;

                if (currency == null || currency.Quantity < item.Price.CurrencyUnits)
                {
                    ShowNotEnoughCurrencyDialog(item.Price.Type);
                    RaiseVirtualStoreItemPurchased(item, false);
                }
                else
                {
                    currency.Quantity -= item.Price.CurrencyUnits;
                    DeliverInAppPurchaseItem(item, virtualStoreItem, true);
                    RaiseVirtualStoreItemPurchased(item, true);
                }
            }
        }

        /// <summary>
        /// Hands out what a paid pack holds: its currencies (when includeCurrencies) and the
        /// bundled catalogue items the player does not own yet, an owned one's price (when
        /// includeCurrencies) in its currency instead. A non-consumable pack counts as bought from
        /// now on.
        /// </summary>
        private void DeliverInAppPurchaseItem(StoreItem item, VirtualStoreItem virtualStoreItem, bool includeCurrencies)
        {
            if (includeCurrencies && virtualStoreItem.ContainedCurrencies != null && ProfileManager != null &&
                ProfileManager.CurrentPlayerProfile != null)
            {
                PlayerResources resources = ProfileManager.CurrentPlayerProfile.Resources;
                for (int i = 0; i < virtualStoreItem.ContainedCurrencies.Length; i++)
                {
                    VirtualCurrency virtualCurrency = virtualStoreItem.ContainedCurrencies[i];
                    if (virtualCurrency != null && virtualCurrency.Resource != null)
                    {
                        Resource playerResource = FindPlayerResource(resources, virtualCurrency.Resource.ResourceId);
                        if (playerResource != null)
                        {
                            playerResource.Quantity += virtualCurrency.Resource.Quantity;
                        }
                        else
                        {
                            Quavarel.LogWarning(string.Format("StoreViewModel: the player has no resource [{0}]", virtualCurrency.Resource.ResourceId));
                        }
                    }
                }
            }

            if (virtualStoreItem.BundledItems != null && StoreManager != null && CatalogController != null)
            {
                for (int i = 0; i < virtualStoreItem.BundledItems.Length; i++)
                {
                    BundledItemData bundledItemData = virtualStoreItem.BundledItems[i];
                    if (bundledItemData != null)
                    {
                        StoreItem bundledItem = CatalogController.RetrieveItemFromCategory(bundledItemData.ItemId, (StoreCategory)bundledItemData.ItemCategory);
                        if (bundledItem != null && !bundledItem.IsItemPurchased)
                        {
                            StoreManager.BuyStoreItem(bundledItem, 1, true, null);
                        }
                        else if (bundledItem != null && includeCurrencies && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                        {
                            // An owned item is paid as its price, in gems for a gem price and in coins
                            // for any other, as the bundle preview counts it.
                            PlayerResources resources = ProfileManager.CurrentPlayerProfile.Resources;
                            Resource currency = bundledItem.Price.Type == (int)CurrencyType.HardCurrency ? resources.HardCurrency : resources.SoftCurrency;
                            currency.Quantity += bundledItem.Price.CurrencyUnits;
                        }
                    }
                }
            }

            if (!virtualStoreItem.IsConsumable)
            {
                item.PurchasedTime = DateTime.Now;
                item.RecalculateDeliverNow();
            }

            lastPurchasedItem = item;
            OnItemPurchased();

            if (onIAPStorePurchaseComplete != null)
            {
                onIAPStorePurchaseComplete(virtualStoreItem);
            }
        }

        /// <summary>
        /// Hands the bundled items of the restored products out again; each restored product is
        /// taken off the list once handled.
        /// </summary>
        private void RestoreProducts(List<string> restorableProductIds, IList<StoreItem> iapItems)
        {
            if (iapItems == null)
            {
                return;
            }

            for (int i = 0; i < iapItems.Count; i++)
            {
                VirtualStoreItem virtualStoreItem = FindVirtualStoreItem(iapItems[i]);
                if (virtualStoreItem != null && restorableProductIds.Contains(virtualStoreItem.IapItemId))
                {
                    Quavarel.Log(string.Format("StoreViewModel: restoring [{0}]", virtualStoreItem.IapItemId));
                    DeliverInAppPurchaseItem(iapItems[i], virtualStoreItem, false);
                    restorableProductIds.Remove(virtualStoreItem.IapItemId);
                }
            }
        }

        private static Resource FindPlayerResource(PlayerResources resources, string resourceId)
        {
            Resource resource = null;

            if (resources != null && !string.IsNullOrEmpty(resourceId))
            {
                for (int i = 0; i < resources.Length; i++)
                {
                    if (resources[i] != null && resources[i].ResourceId == resourceId)
                    {
                        resource = resources[i];
                        break;
                    }
                }
            }

            return resource;
        }

        private bool TryGetVirtualStoreItemData(string iapItemId, out VirtualStoreItemData itemData)
        {
            itemData = default(VirtualStoreItemData);
            bool found = false;

            if (VirtualStore != null && VirtualStore.StoreItemsDataCache != null && !string.IsNullOrEmpty(iapItemId))
            {
                string fullIapItemId = VirtualStore.GetFullIapItemId(iapItemId);
                for (int i = 0; i < VirtualStore.StoreItemsDataCache.Count; i++)
                {
                    if (VirtualStore.StoreItemsDataCache[i].IapId == fullIapItemId)
                    {
                        itemData = VirtualStore.StoreItemsDataCache[i];
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// The map's preload of the race may still be running when the player presses go, so this
        /// waits until the store loader has the race.
        /// </summary>
        private IEnumerator GoToRaceRoutine()
        {
            while (StoreLoader != null && StoreLoader.CurrentRaceEvent == null)
            {
                yield return null;
            }

            if (StoreLoader == null || LevelManager == null)
            {
                Quavarel.LogError("StoreViewModel: no store loader or level manager to start the race");
                yield break;
            }

            ClearComparison();
            if (ProfileManager != null)
            {
                ProfileManager.SaveCurrentPlayerProfile();
            }

            LevelManager.LoadEvent(StoreLoader.CurrentRaceEvent, true, true);
        }

        #endregion
    }
}
