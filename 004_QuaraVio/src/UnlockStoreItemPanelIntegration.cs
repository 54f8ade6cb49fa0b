using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// The "item unlocked" panel: hands a catalogue item to the player as a gift (rewards,
/// promotions, ads, achievements) and shows it. Lives on a static prefab and registers itself as a
/// singleton.
/// </summary>
public class UnlockStoreItemPanelIntegration : MonoBehaviour
{
    #region Inspector variables

    public PlayMakerFSM mainFSM;

    #endregion

    #region Private variables

    private const string ITEM_NAME_VARIABLE_NAME = "ItemName";
    private const string PREVIEW_TEXTURE_VARIABLE_NAME = "PreviewTexture";

    private FsmString itemNameVariable;
    private FsmTexture previewTextureVariable;

    private StoreCatalogController catalogController;
    private StoreManager storeManager;
    private ProfileManager profileManager;

    /// <summary>
    /// The item the panel shows now; null before the first one.
    /// </summary>
    private StoreItem unlockedItem;

    #endregion

    #region Events

    /// <summary>
    /// Raised with the item each time the panel shows an unlocked item.
    /// </summary>
    public static event Action<StoreItem> onShowUnlockPanel;

    #endregion

    #region Properties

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

    #endregion

    #region Public methods

    /// <summary>
    /// Gives the player the catalogue item with this key, free of charge, then shows it. Single
    /// power-ups (ad and prize chillies), which the catalogue's lists leave out, are looked up in
    /// the store's full power-up list. Nothing is given or shown when no such item exists or the
    /// purchase fails.
    /// </summary>
    public void ShowUnlockItemPanel(string itemKey, StoreCategory category)
    {
        if (StoreManager == null)
        {
            Quavarel.LogWarning("Unlock panel: no store manager to give the item");
            return;
        }

        StoreItem item = CatalogController != null ? CatalogController.RetrieveItemFromCategory(itemKey, category) : null;

        if (item != null)
        {
            UnlockItem(item);
        }
        else if (category == StoreCategory.PowerUps)
        {
            StoreManager.GetPowerUpsAsync(powerUps =>
            {
                UnlockItem(FindItem(powerUps, itemKey));
            }, false);
        }
        else
        {
            Quavarel.LogWarning(string.Format("Unlock panel: no catalogue item [{0}] in category {1}", itemKey, category));
        }
    }

    /// <summary>
    /// Shows an item the player already received.
    /// </summary>
    public void ShowUnlockItemPanel(StoreItem item)
    {
        if (item == null)
        {
            Quavarel.LogWarning("Unlock panel: no item to show");
            return;
        }

        unlockedItem = item;
        UpdateVariables();

        if (mainFSM != null)
        {
            mainFSM.SendEvent("BringIn");
        }

        PlayMakerFSM.BroadcastEvent("RefreshProfile");

        if (onShowUnlockPanel != null)
        {
            onShowUnlockPanel(item);
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Buys the item for the player without charging and shows it.
    /// </summary>
    private void UnlockItem(StoreItem item)
    {
        if (item == null)
        {
            Quavarel.LogWarning("Unlock panel: no item to give");
            return;
        }

        StoreManager.BuyStoreItem(item, 1, true, (givenItem, operationCompleted) =>
        {
            if (operationCompleted)
            {
                if (ProfileManager != null)
                {
                    ProfileManager.SaveCurrentPlayerProfile();
                }
                ShowUnlockItemPanel(givenItem);
            }
            else
            {
                Quavarel.LogWarning(string.Format("Unlock panel: item [{0}] could not be given", givenItem.Key));
            }
        });
    }

    private static StoreItem FindItem(IList<StoreItem> items, string itemKey)
    {
        StoreItem item = null;

        if (items != null && !string.IsNullOrEmpty(itemKey))
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && items[i].Key == itemKey)
                {
                    item = items[i];
                    break;
                }
            }
        }

        return item;
    }

    private void UpdateVariables()
    {
        if (unlockedItem == null)
        {
            return;
        }

        if (itemNameVariable != null)
        {
            itemNameVariable.Value = unlockedItem.ItemName;
        }

        if (previewTextureVariable != null && !string.IsNullOrEmpty(unlockedItem.DisplayLocalItemPath))
        {
            Texture previewTexture = Resources.Load(unlockedItem.DisplayLocalItemPath.GetResourcesRelativePath()) as Texture;
            if (previewTexture != null)
            {
                previewTextureVariable.Value = previewTexture;
            }
        }
    }

    private void Awake()
    {
        Quavarel.RegisterSingleton<UnlockStoreItemPanelIntegration>(this);
    }

    private void Start()
    {
        if (mainFSM != null)
        {
            itemNameVariable = mainFSM.FsmVariables.GetFsmString(ITEM_NAME_VARIABLE_NAME);
            previewTextureVariable = mainFSM.FsmVariables.GetFsmTexture(PREVIEW_TEXTURE_VARIABLE_NAME);
        }
    }

    private void OnDestroy()
    {
        catalogController = null;
        storeManager = null;
        profileManager = null;
        unlockedItem = null;
        Quavarel.UnregisterSingleton<UnlockStoreItemPanelIntegration>();
    }

    #endregion
}
