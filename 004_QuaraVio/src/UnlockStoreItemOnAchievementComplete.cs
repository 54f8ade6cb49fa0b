/*
 * Grants a store item when AchievementComplete is called. It fetches the catalog for
 * storeCategory, buys through StoreManager each unpurchased item whose key matches itemKey, and
 * can show the unlock panel. The catalog controller, the unlock panel and the dialog box are each
 * resolved lazily from Quavarel and cached after the first success.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

public class UnlockStoreItemOnAchievementComplete : BaseStoreManagementComponent
{
    private IList<StoreItem> storeItems;
    public string itemKey;
    private StoreItem storeItem;
    private IDialogBox dialogBox;
    private UnlockStoreItemPanelIntegration unlockStoreItem;
    private StoreCatalogController catalogController;

    public StoreCategory storeCategory;
    public bool showUnlockDialog;

    public IList<StoreItem> StoreItems
    {
        get { return storeItems; }
        set { storeItems = value; }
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

    public UnlockStoreItemPanelIntegration UnlockStoreItem {
        get {
            if (unlockStoreItem == null && Quavarel.CanResolve<UnlockStoreItemPanelIntegration>()) {
                unlockStoreItem = Quavarel.Resolve<UnlockStoreItemPanelIntegration>();
            }
            return unlockStoreItem;
        }
    }

    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = Quavarel.Resolve<IDialogBox>();
            }
            return dialogBox;
        }
    }

    public void AchievementComplete() 
    {
        UnlockItem();
    }

    private void UnlockItem()
    {
        GetStoreItemList(storeCategory,null, OnItemListReturned);
    }

    /// <summary>
    /// Calls actionResult synchronously with the catalog's items, and characterID is not used. When
    /// no catalog controller resolves, the callback never runs and nothing is unlocked.
    /// </summary>
    public override void GetStoreItemList(StoreCategory storeCategory, string characterID, Action<IList<StoreItem>> actionResult) {
        if (CatalogController != null)
        {
            actionResult(CatalogController.RetrieveStoreItems(storeCategory, false, false));
        }    
    }

    private void OnItemListReturned(IList<StoreItem> loadedStoreItems)
    {
        StoreItems = new List<StoreItem>();
        StoreItems = loadedStoreItems;
        for (int i = 0; i < loadedStoreItems.Count; i++)
        {
            // An empty itemKey matches nothing, and items already owned are skipped. Every
            // matching item in the list is bought, not only the first.
            if (itemKey != string.Empty && itemKey == loadedStoreItems[i].Key && !loadedStoreItems[i].IsItemPurchased)
            {
                StoreManager.BuyStoreItem(StoreItems[i], 1, true, null);
                // storeItem records the item only if it reports purchased once BuyStoreItem
                // returns. The panel below is passed whatever storeItem holds at that point.
                if (StoreItems[i].IsItemPurchased)
                {
                    storeItem = StoreItems[i];
                }

                if (showUnlockDialog && UnlockStoreItem != null)
                {
                    UnlockStoreItem.ShowUnlockItemPanel(storeItem);
                }

            }
        }
    }

    private void ShowConfirmationCompleted(bool confirmed)
    {
        if (confirmed)
        {
            // When confirmed is true, uses the last recorded storeItem and reports back through
            // ViewModelStore.UseItemCompleted.
            StoreManager.UseItem(storeItem, ViewModelStore.UseItemCompleted);

        }
    }
}
