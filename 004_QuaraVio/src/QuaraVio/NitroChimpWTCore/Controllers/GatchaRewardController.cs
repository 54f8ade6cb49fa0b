using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// The surprise box (gatcha): draws a prize from a weighted gatcha table and hands it to the
    /// player. Registers itself as a singleton while alive.
    /// </summary>
    public class GatchaRewardController : MonoBehaviour
    {
        private ProfileManager profileManager;
        private StoreCatalogController catalogController;
        private UnlockStoreItemPanelIntegration unlockStoreItemPanel;

        #region Properties

        /// <summary>
        /// The last prize handed out by DeliverGatchaReward; the reward screens read it to show
        /// what was won. Null until a prize is delivered.
        /// </summary>
        public GatchaTableItem RewardGatchaItem { get; private set; }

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

        public StoreCatalogController CatalogController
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

        public UnlockStoreItemPanelIntegration UnlockStoreItemPanel
        {
            get
            {
                if (unlockStoreItemPanel == null && Quavarel.CanResolve<UnlockStoreItemPanelIntegration>())
                {
                    unlockStoreItemPanel = Quavarel.Resolve<UnlockStoreItemPanelIntegration>();
                }
                return unlockStoreItemPanel;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Picks the prize that the roll falls on. Each item takes a share of the [0, 1] range
        /// proportional to its weight, in table order: with weights 1, 3 a roll below 0.25 gives
        /// the first item and any other roll the second. Items without a positive weight are never
        /// drawn. Returns null for a missing or empty table, or one without any weight.
        /// </summary>
        public GatchaTableItem RetrieveGatchaItem(GatchaTable table, float probability)
        {
            GatchaTableItem result = null;

            if (table != null && table.GatchaItems != null && table.GatchaItems.Length > 0)
            {
                float totalWeight = 0f;
                for (int i = 0; i < table.GatchaItems.Length; i++)
                {
                    if (table.GatchaItems[i] != null && table.GatchaItems[i].Weight > 0)
                    {
                        totalWeight += table.GatchaItems[i].Weight;
                    }
                }

                if (totalWeight > 0f)
                {
                    float roll = Mathf.Clamp01(probability) * totalWeight;
                    float accumulatedWeight = 0f;

                    for (int i = 0; i < table.GatchaItems.Length; i++)
                    {
                        GatchaTableItem currentItem = table.GatchaItems[i];
                        if (currentItem != null && currentItem.Weight > 0)
                        {
                            accumulatedWeight += currentItem.Weight;
                            // The last weighted item also takes a roll of exactly 1.
                            result = currentItem;
                            if (roll < accumulatedWeight)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Quavarel.LogWarning(string.Format("Gatcha table [{0}] has no weighted items", table.TableId));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the catalogue entry with the given key in a category; null when the catalogue is
        /// not loaded or holds no such key.
        /// </summary>
        public StoreItem RetrieveItemFromCatalog(string itemKey, StoreCategory category)
        {
            StoreItem item = CatalogController != null ? CatalogController.RetrieveItemFromCategory(itemKey, category) : null;

            if (item == null)
            {
                Quavarel.LogWarning(string.Format("Gatcha: no catalogue item [{0}] in category {1}", itemKey, category));
            }

            return item;
        }

        /// <summary>
        /// Hands the prize to the player and keeps it as RewardGatchaItem. Soft and hard currency
        /// go straight into the profile, which is saved. Multipliers are only kept, for the reward
        /// screens to apply to what the player earns. A store item (vehicle, character, gear,
        /// consumable) is granted through the unlock panel when deliverStoreItems is set; otherwise
        /// the reward box grants it when the player opens it. actionResult gets whether the prize
        /// was handed out.
        /// </summary>
        public void DeliverGatchaReward(GatchaTableItem item, Action<bool> actionResult, bool deliverStoreItems)
        {
            bool delivered = false;

            if (item != null)
            {
                RewardGatchaItem = item;
                Quavarel.Log(string.Format("Gatcha: delivering [{0}] x{1}", item.ItemType, item.Quantity));

                switch (item.ItemType)
                {
                    case GatchaItemType.SoftCurrency:
                        if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                        {
                            ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += item.Quantity;
                            ProfileManager.SaveCurrentPlayerProfile();
                            PlayMakerFSM.BroadcastEvent("RefreshProfile");
                            delivered = true;
                        }
                        break;

                    case GatchaItemType.HardCurrency:
                        if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                        {
                            ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += item.Quantity;
                            ProfileManager.SaveCurrentPlayerProfile();
                            PlayMakerFSM.BroadcastEvent("RefreshProfile");
                            delivered = true;
                        }
                        break;

                    case GatchaItemType.ExperienceMultiplier:
                    case GatchaItemType.SoftCurrencyMultiplier:
                    case GatchaItemType.HardCurrencyMultiplier:
                        delivered = true;
                        break;

                    case GatchaItemType.Vehicle:
                    case GatchaItemType.Character:
                    case GatchaItemType.Suit:
                    case GatchaItemType.Helmet:
                    case GatchaItemType.Accessory:
                    case GatchaItemType.Consumable:
                        if (!deliverStoreItems)
                        {
                            delivered = true;
                        }
                        else if (UnlockStoreItemPanel != null)
                        {
                            UnlockStoreItemPanel.ShowUnlockItemPanel(item.ItemKey, ResolveStoreCategory(item.ItemType));
                            delivered = true;
                        }
                        else
                        {
                            Quavarel.LogWarning("Gatcha: no unlock panel to deliver the store item");
                        }
                        break;
                }
            }

            if (actionResult != null)
            {
                actionResult(delivered);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The store category a gatcha prize of the given type is found in.
        /// </summary>
        private static StoreCategory ResolveStoreCategory(GatchaItemType itemType)
        {
            StoreCategory category = StoreCategory.None;

            switch (itemType)
            {
                case GatchaItemType.Vehicle:
                    category = StoreCategory.Vehicle;
                    break;
                case GatchaItemType.Character:
                    category = StoreCategory.Character;
                    break;
                case GatchaItemType.Suit:
                    category = StoreCategory.CharacterGearBody;
                    break;
                case GatchaItemType.Helmet:
                    category = StoreCategory.CharacterGearHead;
                    break;
                case GatchaItemType.Accessory:
                    category = StoreCategory.CharacterGearNeck;
                    break;
                case GatchaItemType.Consumable:
                    category = StoreCategory.PowerUps;
                    break;
            }

            return category;
        }

        private void Awake()
        {
            Quavarel.RegisterSingleton<GatchaRewardController>(this);
        }

        private void OnDestroy()
        {
            profileManager = null;
            catalogController = null;
            unlockStoreItemPanel = null;
            Quavarel.UnregisterSingleton<GatchaRewardController>();
        }

        #endregion
    }
}
