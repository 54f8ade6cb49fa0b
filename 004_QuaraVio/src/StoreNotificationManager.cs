using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

/// <summary>
/// Counts the "new" store items for the badges of the store buttons and tabs: items the player
/// has unlocked, not bought and not looked at yet. The counts go to the store view model.
/// Registers itself as a singleton while alive.
/// </summary>
public class StoreNotificationManager : MonoBehaviour
{
    private StoreViewModel storeViewModel;
    private StoreCatalogController catalogController;

    #region Properties

    public StoreViewModel StoreViewModel
    {
        get
        {
            if (storeViewModel == null || storeViewModel.IsDisposed)
            {
                storeViewModel = null;
                if (Quavarel.CanResolve<StoreViewModel>())
                {
                    storeViewModel = Quavarel.Resolve<StoreViewModel>();
                }
            }
            return storeViewModel;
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

    #endregion

    /// <summary>
    /// Recounts the new items of every category from the catalogue. Bike ware is the bikes;
    /// chimp ware is everything in the character store (characters, helmets, suits and
    /// accessories). Gear counts only the selected character's.
    /// </summary>
    public void CountAllUnlockedItems()
    {
        if (StoreViewModel == null)
        {
            Quavarel.LogWarning("No store view model to count the new items for");
            return;
        }

        StoreViewModel.NewCharacterCount = CountNewItems(StoreCategory.Character);
        StoreViewModel.NewHelmetCount = CountNewItems(StoreCategory.CharacterGearHead);
        StoreViewModel.NewSuitCount = CountNewItems(StoreCategory.CharacterGearBody);
        StoreViewModel.NewAccesoryCount = CountNewItems(StoreCategory.CharacterGearNeck);
        StoreViewModel.NewBikeWareCount = CountNewItems(StoreCategory.Vehicle);
        StoreViewModel.NewChimpWareCount = StoreViewModel.NewCharacterCount + StoreViewModel.NewHelmetCount +
                                           StoreViewModel.NewSuitCount + StoreViewModel.NewAccesoryCount;
    }

    /// <summary>
    /// 0 while the catalogue is not loaded.
    /// </summary>
    private int CountNewItems(StoreCategory category)
    {
        int newItems = 0;

        if (CatalogController != null)
        {
            List<StoreItem> categoryItems = CatalogController.RetrieveStoreItems(category, false, false);
            CharacterBaseDefinition selectedCharacter = StoreViewModel.PlayerSelectedCharacter;

            for (int i = 0; i < categoryItems.Count; i++)
            {
                StoreItem currentItem = categoryItems[i];

                if (currentItem.IsItemPurchased || StoreViewModel.ItemSeen(currentItem.Key) || !StoreViewModel.IsItemUnlocked(currentItem))
                {
                    continue;
                }

                // Gear is sold per character, so another character's gear is not new here.
                CharacterPart characterPart = currentItem.ContainedItems[0] as CharacterPart;
                if (characterPart != null && selectedCharacter != null && characterPart.CharacterId != selectedCharacter.Id)
                {
                    continue;
                }

                newItems++;
            }
        }

        return newItems;
    }

    private void Awake()
    {
        Quavarel.RegisterSingleton<StoreNotificationManager>(this);
    }

    private void OnDestroy()
    {
        storeViewModel = null;
        catalogController = null;
        Quavarel.UnregisterSingleton<StoreNotificationManager>();
    }
}
