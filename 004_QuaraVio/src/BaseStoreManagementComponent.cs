using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

/// <summary>
/// Base of the scene components that buy or hand out store items on their own (deals,
/// achievement unlocks): the store services and a way to load one category's items.
/// </summary>
public class BaseStoreManagementComponent : MonoBehaviour
{
    private StoreManager storeManager;
    private StoreViewModel viewModelStore;

    #region Properties

    /// <summary>
    /// Resolved by its base type; null while no store manager is registered or the registered one
    /// is not the game's StoreManager.
    /// </summary>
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

    /// <summary>
    /// A disposed view model is dropped and resolved again, so this is null or a live one.
    /// </summary>
    public StoreViewModel ViewModelStore
    {
        get
        {
            if (viewModelStore == null || viewModelStore.IsDisposed)
            {
                viewModelStore = null;
                if (Quavarel.CanResolve<StoreViewModel>())
                {
                    viewModelStore = Quavarel.Resolve<StoreViewModel>();
                    if (viewModelStore != null && viewModelStore.IsDisposed)
                    {
                        viewModelStore = null;
                    }
                }
            }
            return viewModelStore;
        }
    }

    #endregion

    /// <summary>
    /// Loads the balance data of the category, then passes its store items to actionResult.
    /// Vehicle part categories and None load nothing and never call back; accessories are listed
    /// only for a given character.
    /// </summary>
    public virtual void GetStoreItemList(StoreCategory storeCategory, string characterID, Action<IList<StoreItem>> actionResult)
    {
        if (StoreManager == null)
        {
            Quavarel.LogWarning("No store manager to load the store items");
            return;
        }

        string defaultDataUrl = StoreManager.GetDefaultDataUrl(storeCategory);
        string cachedDataUrl = StoreManager.GetCategoryDataUrl(storeCategory, true);
        string dataUrl = StoreManager.GetCategoryDataUrl(storeCategory, false);

        switch (storeCategory)
        {
            case StoreCategory.Vehicle:
                StartCoroutine(VehicleContainer.GetWWWTextResourceCR(defaultDataUrl, cachedDataUrl, dataUrl, (VehicleContainer retrievedCollection) =>
                {
                    // A failed download keeps the data already held.
                    if (retrievedCollection != null)
                    {
                        StoreManager.DeserializedVehicleData = retrievedCollection;
                    }
                    StoreManager.GetVehiclesAsync(actionResult, true);
                }));
                break;

            case StoreCategory.Character:
                StartCoroutine(CharacterContainer.GetWWWTextResourceCR(defaultDataUrl, cachedDataUrl, dataUrl, (CharacterContainer retrievedCollection) =>
                {
                    if (retrievedCollection != null)
                    {
                        StoreManager.DeserializedCharacterData = retrievedCollection;
                    }
                    StoreManager.GetCharactersAsync(actionResult, true);
                }));
                break;

            case StoreCategory.CharacterGearHead:
            case StoreCategory.CharacterGearNeck:
            case StoreCategory.CharacterGearBody:
                StartCoroutine(AccessoryContainer.GetWWWTextResourceCR(defaultDataUrl, cachedDataUrl, dataUrl, (AccessoryContainer retrievedCollection) =>
                {
                    if (retrievedCollection != null)
                    {
                        StoreManager.DeserializedAccessoryData = retrievedCollection;
                    }
                    if (!string.IsNullOrEmpty(characterID))
                    {
                        StoreManager.GetAccessoriesAsync(storeCategory, characterID, actionResult, true);
                    }
                }));
                break;

            case StoreCategory.PowerUps:
                StartCoroutine(PowerupContainer.GetWWWTextResourceCR(defaultDataUrl, cachedDataUrl, dataUrl, (PowerupContainer retrievedCollection) =>
                {
                    if (retrievedCollection != null)
                    {
                        StoreManager.DeserializedPowerupData = retrievedCollection;
                    }
                    StoreManager.GetPowerUpsAsync(actionResult, true);
                }));
                break;
        }
    }

    protected virtual void OnDestroy()
    {
        storeManager = null;
        viewModelStore = null;
    }
}
