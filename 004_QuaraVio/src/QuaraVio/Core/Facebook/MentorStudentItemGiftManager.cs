using System.Collections.Generic;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.Core.Facebook
{
    /// <summary>
    /// Hands out the consumables that mentors and students send each other: it knows the store's
    /// power-ups and puts a received one into the player's inventory without charging for it.
    /// A gift that arrives before the power-ups are known is handed out once they are.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Social/Mentor student gift manager")]
    public class MentorStudentItemGiftManager : BaseBehaviour
    {
        /// <summary>
        /// Store items of a single unit carry this in their key.
        /// </summary>
        private const string SINGLE_ITEM_KEY = "Single";

        private IList<StoreItem> powerUpItems;
        private readonly List<PickupEffectType> pendingGifts = new List<PickupEffectType>();
        private bool loadingItems;

        private StoreManager storeManager;
        private ProfileManager profileManager;

        public bool IsInitialized
        {
            get { return powerUpItems != null; }
        }

        public StoreManager StoreManager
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

        /// <summary>
        /// Reads the store's power-ups, single units included; a read already under way is not
        /// started again.
        /// </summary>
        public void InitializeGiftManagerItems()
        {
            if (loadingItems || StoreManager == null)
            {
                return;
            }

            loadingItems = true;

            StoreManager.GetPowerUpsAsync(items =>
            {
                loadingItems = false;

                if (IsDisposed)
                {
                    return;
                }

                powerUpItems = items ?? new List<StoreItem>();

                List<PickupEffectType> gifts = new List<PickupEffectType>(pendingGifts);
                pendingGifts.Clear();

                for (int i = 0; i < gifts.Count; i++)
                {
                    GiveConsumable(gifts[i]);
                }
            }, false);
        }

        /// <summary>
        /// Puts one power-up of the type into the player's inventory, free, and saves the profile.
        /// </summary>
        public void PurchaseConsumable(PickupEffectType consumableType)
        {
            if (!IsInitialized)
            {
                pendingGifts.Add(consumableType);
                InitializeGiftManagerItems();
                return;
            }

            GiveConsumable(consumableType);
        }

        protected override void Awake()
        {
            base.Awake();
            Quavarel.RegisterSingleton<MentorStudentItemGiftManager>(this);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                pendingGifts.Clear();
                Quavarel.UnregisterSingleton<MentorStudentItemGiftManager>();
            }

            base.OnDestroy();
        }

        private bool GiveConsumable(PickupEffectType consumableType)
        {
            BasePowerUp powerUp = FindPowerUp(consumableType);

            if (powerUp == null || ProfileManager == null)
            {
                Quavarel.LogWarning(string.Format("No {0} power-up in the store to give as a gift.", consumableType));
                return false;
            }

            bool added = ProfileManager.AddItem(powerUp, 1);

            if (added)
            {
                ProfileManager.SaveCurrentPlayerProfile();
            }

            return added;
        }

        /// <summary>
        /// The power-up of the type from a single-unit store item, else from any store item.
        /// </summary>
        private BasePowerUp FindPowerUp(PickupEffectType consumableType)
        {
            BasePowerUp found = null;

            if (powerUpItems == null)
            {
                return null;
            }

            for (int i = 0; i < powerUpItems.Count; i++)
            {
                StoreItem storeItem = powerUpItems[i];

                if (storeItem == null || storeItem.ContainedItems == null)
                {
                    continue;
                }

                for (int j = 0; j < storeItem.ContainedItems.Length; j++)
                {
                    BasePowerUp powerUp = storeItem.ContainedItems[j] as BasePowerUp;

                    if (powerUp != null && powerUp.PowerupType == (int)consumableType)
                    {
                        if (storeItem.Key != null && storeItem.Key.Contains(SINGLE_ITEM_KEY))
                        {
                            return powerUp;
                        }

                        if (found == null)
                        {
                            found = powerUp;
                        }
                    }
                }
            }

            return found;
        }
    }
}
