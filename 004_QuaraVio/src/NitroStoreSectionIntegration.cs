/*
 * Connects a PlayMaker store-section FSM to a StoreViewModel resolved through C2gs, turning the
 * view model's loaded items for one category into rows of a shared StoreItemListCollection. Start
 * caches FSM variables, subscribes to view-model and equipment-change events, then disables the
 * component; the event handlers do the remaining work. LoadStoreSection writes this section's
 * category into the static CharacterStoreIntegration.currentCategory and asks the view model to
 * load items. When the load completes, RefreshItems rebuilds the rows, starts async preview loads
 * and sends "ItemListLoaded". Most handlers check that static category first, so several sections
 * can listen to the same events while only the active one reacts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using QuaraVio.Contracts;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Store;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.ObmeZaWTCore.Controllers;

/// <summary>
/// Integrates storeSectionFSM with StoreViewModel.
/// Use with stills, store item detail FSMs. Not related to store item list.
/// </summary>
public class NitroStoreSectionIntegration : MonoBehaviour
{
    /// <summary>
    /// FSM that receives this section's events ("ItemListLoaded", "IAPFinished", "GoToIAPStore",
    /// "ItemPurchaseComplete", "Refresh") and holds the variables cached in Start.
    /// </summary>
    public PlayMakerFSM storeSectionFSM;
    /// <summary>
    /// Row list that RefreshItems replaces wholesale on each load; preview callbacks write into it
    /// by row index.
    /// </summary>
    public StoreItemListCollection sourceList;

    ///////////////////// GLOBAL FSM VARIABLES //////////////////
    private FsmBool itemRetrievedEmpty;
    /// <summary>
    /// Set true by the bool ItemPurchaseComplete overload and false by the Vector3 overload, so the
    /// FSM can tell the two purchase paths apart.
    /// </summary>
    private FsmBool purchasedBundleVariable;
    private FsmVector3 lastItemPurchasePosition;

    /// <summary>
    /// Store category this section shows; it selects what gets loaded, gates every event handler
    /// and picks the softkey state.
    /// </summary>
    public QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory category;
    /// <summary>
    /// Only used in the editor, where DelayFSMPurchaseEvent multiplies it by 0 or 2.
    /// </summary>
    public float itemPurchaseDelay;

    private StoreViewModel storeViewModel;
    public StoreViewModel StoreViewModel
    {
        get
        {
            // Resolves lazily and caches the first non-null result; stays null while the container
            // cannot resolve the type.
            if (storeViewModel == null && C2gs.CanResolve<StoreViewModel>())
            {
                storeViewModel = C2gs.Resolve<StoreViewModel>();
            }

            return storeViewModel;
        }
    }

    private string cachedCharacterId;

    /// <summary>
    /// Set by ItemPurchased and read by the Vector3 ItemPurchaseComplete overload to choose the
    /// editor delay; cleared on destroy.
    /// </summary>
    private QuaraVio.Store.StoreEntities.StoreItem lastPurchasedItem;

    private IAssetBundleManager assetBundleManager;
    protected IAssetBundleManager AssetBundleManager
    {
        get {
            // Unlike the other lazy getters, this one re-resolves whenever the cached manager was
            // disposed, and returns null rather than handing back a disposed instance.
            if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed)) {
                if (C2gs.CanResolve<IAssetBundleManager>()) {
                    assetBundleManager = C2gs.Resolve<IAssetBundleManager>();
                    if (assetBundleManager != null && assetBundleManager.IsDisposed)
                        assetBundleManager = null;
                } else {
                    assetBundleManager = null;
                }
            }
            return assetBundleManager;
        }
    }

    private IInventoryBag inventoryBag;
    public IInventoryBag InventoryBag
    {
        get
        {
            if (inventoryBag == null && C2gs.CanResolve<IInventoryBag>())
            {
                inventoryBag = C2gs.Resolve<IInventoryBag>();
            }
            return inventoryBag;
        }
    }

    private ProfileExperienceManager profileExperienceManager;
    public ProfileExperienceManager ProfileExperienceManager
    {
        get
        {
            if (profileExperienceManager == null && C2gs.CanResolve<ProfileExperienceManager>())
            {
                profileExperienceManager = C2gs.Resolve<ProfileExperienceManager>();
            }
            return profileExperienceManager;
        }
    }

    /// <summary>
    /// Forwards straight to the static MapHUDIntegration flag.
    /// </summary>
    public void SetLoadedStore(bool val)
    {
        MapHUDIntegration.SetLoadedStore(val);
    }

    private void Start()
    {
        // The FSM must define "emptyItem", "purchasedBundle" and "LastItemPurchasePosition".
        // StoreViewModel must be resolvable here, because the subscriptions below dereference it
        // without a null check.
        itemRetrievedEmpty = storeSectionFSM.FsmVariables.GetFsmBool("emptyItem");
        purchasedBundleVariable = storeSectionFSM.FsmVariables.GetFsmBool("purchasedBundle");
        lastItemPurchasePosition = storeSectionFSM.FsmVariables.GetFsmVector3("LastItemPurchasePosition");
        StoreViewModel.onItemListLoadComplete += RefreshItems;
        StoreViewModel.onGoToIAPConfirmationClosed += GoToAIPConfirmationResult;
        // Listen for item change events
        C2gs.EventAggregator.GetEvent<IntegratedStoreEquipmentChangeEvent>().Subscribe(OnIntegratedStoreItemEquipmentChange);

        // Only the in-app purchase section listens for virtual item purchases, and OnDestroy
        // removes this handler under the same condition.
        if (category == QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.InAppPurchase)
        {
            StoreViewModel.OnVirtualStoreItemPurchased += OnVirtualStoreItemPurchased;
        }

        // Disabling stops Unity's per-frame callbacks only; the subscribed event handlers and
        // coroutines started from them still run.
        enabled = false;
    }

    private void OnVirtualStoreItemPurchased(QuaraVio.Store.StoreEntities.StoreItem item, bool operationCompleted)
    {
        // Incomplete operations are ignored; the FSM only hears about purchases that finished.
        if(operationCompleted && storeSectionFSM != null)
        {
            storeSectionFSM.SendEvent("IAPFinished");
        }
    }

    private void OnDestroy()
    {
        lastPurchasedItem = null;

        // Unsubscribing only happens when the view model can still be resolved, because every
        // removal goes through the StoreViewModel getter.
        if(StoreViewModel != null)
        {
            StoreViewModel.onItemListLoadComplete -= RefreshItems;
            StoreViewModel.onGoToIAPConfirmationClosed -= GoToAIPConfirmationResult;
            C2gs.EventAggregator.GetEvent<IntegratedStoreEquipmentChangeEvent>().Unsubscribe(OnIntegratedStoreItemEquipmentChange);

            if(category == QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.InAppPurchase)
            {
                StoreViewModel.OnVirtualStoreItemPurchased -= OnVirtualStoreItemPurchased;
            }

            UnloadStoreSection();
        }
    }

    /// <summary>
    /// Loads the type of store that FSM contains.
    /// </summary>
    public void LoadStoreSection()
    {
        // Loads using the section's serialized category.
        LoadStoreSection(category);
    }

    public void UnloadStoreSection()
    {
    }

    /// <summary>
    /// Refresh store section..
    /// Requires fetching again the items from model... over the available type...
    /// </summary>
    [ContextMenu("Refresh")]
    public void Refresh()
    {
        LoadStoreSection();
    }

    /// <summary>
    /// Every section is subscribed to onItemListLoadComplete, but only the one whose category
    /// matches the static current category rebuilds its list.
    /// </summary>
    private void RefreshItems()
    {
        if (this.StoreViewModel.StoreItems != null && CharacterStoreIntegration.currentCategory == category)
        {
            // A new array replaces the old rows, so fields set on previous rows, such as itemFSM
            // or previewPicture, do not carry over.
            sourceList.list = new StoreItemListCollection.StoreItemSource[StoreViewModel.StoreItems.Count];
            Debug.Log(StoreViewModel.StoreItems.Count + " store items loaded");

            for (int i = 0; i < StoreViewModel.StoreItems.Count; i++)
            {
                sourceList.list[i] = new StoreItemListCollection.StoreItemSource();
                var item = StoreViewModel.StoreItems[i];
                // With the IAP filter active, the name and price come from store lookups keyed by
                // the IAP id instead of the item's own fields.
                sourceList.list[i].itemName = StoreViewModel.IsFilteredByIAP ? RetrieveIAPItemName(item) : item.ItemName;
                sourceList.list[i].itemCost = StoreViewModel.IsFilteredByIAP ? GetIAPItemPrice(item) : item.Price.CurrencyUnits.ToString();
                sourceList.list[i].isBundleItem = false;

                // For in-app items the first contained VirtualStoreItem decides whether the row is
                // a bundle and how much hard currency it adds.
                if (item.ItemCategory == QuaraVio.Store.StoreEntities.ItemCategories.InAppPurchase && item.ContainedItems != null && item.ContainedItems.Length > 0)
                {
                    VirtualStoreItem vsItem = item.ContainedItems[0] as VirtualStoreItem;
                    if(vsItem != null)
                    {
                        sourceList.list[i].isBundleItem = (vsItem.BundledItems != null && vsItem.BundledItems.Length > 0);
                        float bundledCurrency = 0.0f;
                        if(vsItem.ContainedCurrencies != null && vsItem.ContainedCurrencies.Length > 0)
                        {
                            for (int j = 0; j < vsItem.ContainedCurrencies.Length; ++j)
                            {
                                QuaraVio.NitroChimpWTCore.Model.Resource resource = vsItem.ContainedCurrencies[j].Resource;
                                // Only resources whose id is "HardCurrency" count; for example
                                // quantities 100 and 50 give bundledCurrency 150, shown as "+150".
                                if(resource != null && resource.ResourceId.Equals("HardCurrency"))
                                {
                                    bundledCurrency += resource.Quantity;
                                }
                            }
                        }
                        sourceList.list[i].bundledCurrency = string.Format("+{0}", bundledCurrency);
                        sourceList.list[i].showBundledCurrency = bundledCurrency > 0.0f;
                    }
                }

                // Checked after the IAP price lookup, so an exact "0" from either source becomes
                // the localized FREE label.
                if (sourceList.list[i].itemCost == "0")
                {
                    sourceList.list[i].itemCost = Language.Get("FREE", "General");
                }
                sourceList.list[i].itemCostType = item.Price.Type;
                // A row is new when it was not seen, is unlocked and is not purchased; in-app
                // purchase rows are never marked new.
                sourceList.list[i].newItem = category == QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.InAppPurchase ? false : (!StoreViewModel.ItemSeen(item.Key) && StoreViewModel.IsItemUnlocked(item) && !item.IsItemPurchased);
                // Do not mark bundle items as owned, to avoid falling into selection errors.
                if (item.ItemCategory == QuaraVio.Store.StoreEntities.ItemCategories.Bundle)
                {
                    sourceList.list[i].owned = false;
                }
                else
                {
                    sourceList.list[i].owned = item.IsItemPurchased;
                }
                // Every category except Character and Vehicle allows unequipping.
                sourceList.list[i].isUnequipable = (category != QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.Character && category != QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.Vehicle);
                QuaraVio.Store.StoreEntities.SingleStoreItem singleItem = item as QuaraVio.Store.StoreEntities.SingleStoreItem;
                // Equipped state and itemInfo are only set for single items that wrap an item;
                // other rows keep the StoreItemSource defaults.
                if (singleItem != null && singleItem.ContainedItem != null)
                {
                    sourceList.list[i].equiped = InventoryBag.IsItemEquipped(singleItem.ContainedItem);
                    if (singleItem.ItemCategory == QuaraVio.Store.StoreEntities.ItemCategories.MotorcycleBase)
                    {
                        MotorcyleBaseDefinition md = (MotorcyleBaseDefinition)singleItem.ContainedItem;
                        // For example, Cylinders 600 gives "600cc"; the cast assumes a
                        // MotorcycleBase item always contains a MotorcyleBaseDefinition.
                        sourceList.list[i].itemInfo = md.Cylinders.ToString() + "cc";
                        sourceList.list[i].category = md.Rating;
                    }
                    else
                    {
                        sourceList.list[i].itemInfo = string.Empty;
                    }
                }

                // Locked when the player's current experience level is below the item's required
                // level.
                sourceList.list[i].locked = ProfileExperienceManager.CurrentExperienceRow.Level < item.RequiredLevel;
                sourceList.list[i].specialDeal = item.DealText;
                /////////////////////////////////// PREVIEW PICTURE ///////////////////////////////
                string displayPath = item.DisplayItemPath;
                // The remote display path is kept only when it contains "@" and an asset bundle
                // manager exists; otherwise the local path is used.
                if (string.IsNullOrEmpty(displayPath) || (AssetBundleManager == null && displayPath.Contains("@")) || !displayPath.Contains("@"))
                {
                    displayPath = item.DisplayLocalItemPath;
                }

                if (!string.IsNullOrEmpty(displayPath))
                {
                    C2gs.Log("Loading preview for " + sourceList.list[i].itemName + " path = " + displayPath);
                    // The row index is passed along so the async callback can find the row once
                    // the texture arrives.
                    LoadPreviewTexture(displayPath, new PreviewImageInfo(i, category));
                }
                // Only set items to "can be deal" if: have special deal, are not unlocked and not owned
                if (!sourceList.list[i].owned && !sourceList.list[i].locked && !string.IsNullOrEmpty(sourceList.list[i].specialDeal))
                {
                    sourceList.list[i].canBeDeal = true;
                }
                else
                {
                    sourceList.list[i].canBeDeal = false;
                }
                if (!string.IsNullOrEmpty(sourceList.list[i].specialDeal) && sourceList.list[i].canBeDeal)
                {
                    // dealPrice keeps the displayed price, which may already be the FREE label or
                    // an IAP price string.
                    sourceList.list[i].dealPrice = sourceList.list[i].itemCost;
                    ////////// Formula: Special Price == Normal Price - SpecialDeal% //////////////
                    float factor = 1.0f - item.DealValue;
                    // Recovers the undiscounted price from the discounted one: CurrencyUnits 75
                    // with DealValue 0.25 gives factor 0.75 and normalPrice 100.
                    float expression = item.Price.CurrencyUnits / factor;
                    //////////////// Extract special price ///////////////
                    sourceList.list[i].normalPrice = expression.ToString();
                    sourceList.list[i].iapBonus = item.IapBonus;
                }
            }
            // This code only ever sets the empty flag to true; it does not clear it when a later
            // load returns items.
            if (sourceList == null || sourceList.Count < 1)
            {
                itemRetrievedEmpty.Value = true;
            }

            //Default from IAP to the one we need
            AndroidSoftkeyController.State = GetTargetState();

            /////////// NOTIFY FSM that items retrieval has complete //////////
            storeSectionFSM.SendEvent("ItemListLoaded");
        }
    }

    ///////////////////////////////////////////////////////
    /// <summary>
    ///  Method used to load the Store Items from the store 
    ///  associated for this FSM
    /// </summary> 
    /// <param name="categoryToLoad">Store type to load..</param>
	private void LoadStoreSection(QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory categoryToLoad)
    {
        // Stores the component's category rather than categoryToLoad, and does so before the null
        // checks, so the gate moves to this section even if nothing loads.
        CharacterStoreIntegration.currentCategory = category; //Inyectado aqui, ya que es el metodo que se invoca en todas las paginas 

        // No load is requested until the view model has a selected character.
        if (StoreViewModel != null && StoreViewModel.PlayerSelectedCharacter != null)
        {
            //Override character selected text again
            cachedCharacterId = StoreViewModel.PlayerSelectedCharacter.Id;
            // People who had character unequipped will be fixed when entering the store again, or the first
            // time they enter the store
            if (StoreViewModel != null && StoreViewModel.ProfileManager != null /* Make sure that the medium character loader has finished loading the profile */
                && !string.IsNullOrEmpty(StoreViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId)
                && !string.IsNullOrEmpty(StoreViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
            {
                // Equipment is reloaded from the profile only when the profile already has both a
                // selected character and a selected vehicle.
                StoreViewModel.ReloadEquipmentFromProfile();
            }
            Debug.Log("Load store category " + categoryToLoad.ToString() + " began");
            // Completion comes back asynchronously through onItemListLoadComplete, which runs
            // RefreshItems.
            StoreViewModel.LoadStoreItemsFilteredByCategory(categoryToLoad);
        }
    }

    /// <summary>
    /// Carries the row index and category into the asset bundle load as its pass object.
    /// </summary>
    public class PreviewImageInfo
    {
        public int imageIndex;
        public QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory imageCategory;
        public PreviewImageInfo(int index, QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory category)
        {
            imageIndex = index;
            imageCategory = category;
        }
    }

    private void LoadPreviewTexture(string texturePath, PreviewImageInfo itemInfo)
    {
        if (!string.IsNullOrEmpty(texturePath))
        {
            if (AssetBundleManager != null)
            {
                // Asset bundle path: the texture arrives in loadedCallback. The callback reads the
                // captured itemInfo rather than the data argument.
                AssetBundleManager.LoadFromResourcePathAsync(
                    texturePath.GetResourcesRelativePath(),
                    null,
                    passObject: itemInfo,
                    loadedCallback: (instance, data) =>
                    {
                        Texture t = instance as Texture;
                        int index = itemInfo.imageIndex;
                        // The callback is skipped when the texture is missing, another category
                        // has become current, or the list has since shrunk below the row index.
                        if (t && CharacterStoreIntegration.currentCategory == category
                            && index < sourceList.list.Length)
                        {
                            sourceList.list[index].previewPicture = t;
                            if (sourceList.list[index].itemFSM)
                            {
                                // Pushes the texture into the row's own FSM and sends it "Refresh"
                                // so the row redraws; rows without an item FSM keep the texture on
                                // the row data only.
                                var fsmTexture = sourceList.list[index].itemFSM.FsmVariables.GetFsmTexture("PreviewTexture");
                                fsmTexture.Value = sourceList.list[index].previewPicture;
                                sourceList.list[index].itemFSM.SendEvent("Refresh");
                            }
                        }
                    }
                );
            }
            else
            {
                // Without an asset bundle manager the texture is loaded from the local
                // Resources-relative path, and the same row checks apply.
                string resourcesPath = texturePath.GetResourcesRelativePath();
                if (!string.IsNullOrEmpty(resourcesPath))
                {
                    resourcesPath.LoadLocalCollectionFromResourcePathAsync((instance) => {
                        Texture t = instance as Texture;
                        int index = itemInfo.imageIndex;
                        if (t && CharacterStoreIntegration.currentCategory == category
                            && index < sourceList.list.Length)
                        {
                            sourceList.list[index].previewPicture = t;
                            if (sourceList.list[index].itemFSM)
                            {
                                var fsmTexture = sourceList.list[index].itemFSM.FsmVariables.GetFsmTexture("PreviewTexture");
                                fsmTexture.Value = sourceList.list[index].previewPicture;
                                sourceList.list[index].itemFSM.SendEvent("Refresh");
                            }
                        }
                    });
                }
            }
        }
    }

    private string RetrieveIAPItemName(QuaraVio.Store.StoreEntities.StoreItem item)
    {
        // Returned when the item has no VirtualStoreItem as its first contained item.
        string itemName = "Error";
        if (item != null
            && item.ContainedItems != null && item.ContainedItems.Length > 0)
        {
            VirtualStoreItem vsItem = item.ContainedItems[0] as VirtualStoreItem;
            if (vsItem != null)
            {
                // Local IAP items use their own store name; others look up the name by IAP id and
                // fall back to the store name when the lookup comes back empty.
                if (vsItem.IsLocalIAP)
                {
                    itemName = item.ItemName;
                }
                else
                {
                    itemName = StoreViewModel.RetrieveIAPItemName(vsItem.IapItemId);

                    if (string.IsNullOrEmpty(itemName))
                    {
                        itemName = item.ItemName;
                    }
                }
            }
        }

        return itemName;
    }

    private string GetIAPItemPrice(QuaraVio.Store.StoreEntities.StoreItem item)
    {
        string currencyUnits = string.Empty;
        if (item != null)
        {
            // Non-currency prices show their units directly; currency prices are looked up by IAP
            // id, and anything else yields an empty string.
            if (item.Price.Type != QuaraVio.Store.StoreEntities.PriceTypes.Currency) 
            { 
                currencyUnits = item.Price.CurrencyUnits.ToString();
            }
            else if (item.ContainedItems != null && item.ContainedItems.Length > 0)
            {
                VirtualStoreItem vsItem = item.ContainedItems[0] as VirtualStoreItem;
                if (vsItem != null)
                {
                    currencyUnits = StoreViewModel.RetrieveIAPPrice(vsItem.IapItemId);
                }
            }
        }
        return currencyUnits;
    }

    /// <summary>
    /// Handler for calbacks from the model... on any integrated store item change
    /// </summary>
    /// <param name="argument">Argument.</param>
    private void OnIntegratedStoreItemEquipmentChange(IntegratedStoreEquipmentChangeArgument argument)
    {
        // The refresh is pushed to a coroutine so it happens a frame after the change event.
        StartCoroutine(DelayedRefreshItemsBroadcast());
    }

    private IEnumerator DelayedRefreshItemsBroadcast()
    {
        // Waits one frame before broadcasting.
        yield return null;
        if (CharacterStoreIntegration.currentCategory == category)
        {
            C2gs.Log("OnIntegratedStoreItemEquipmentChange called for category = " + category.ToString());
            // Calls RefreshItem on every component of this GameObject and its children.
            BroadcastMessage("RefreshItem");
        }
    }

    private void GoToAIPConfirmationResult(bool ok)
    {
        // Only the active section responds, and only when the confirmation returned true.
        if (CharacterStoreIntegration.currentCategory == category)
        {
            if (ok) 
            {
                storeSectionFSM.SendEvent("GoToIAPStore");
            }
        }
    }

    private void ItemPurchased(QuaraVio.Store.StoreEntities.StoreItem item)
    {
        lastPurchasedItem = item;
    }

    private IEnumerator RefreshListCR()
    {
        // Sends "Refresh" to the section FSM one second after the coroutine starts.
        yield return new WaitForSeconds(1.0f);
        storeSectionFSM.SendEvent("Refresh");        
    }

    private void ItemPurchaseComplete(bool isBundlePurchase)
    {
        if (purchasedBundleVariable != null)
        {
            // Bundle path: flags the bundle purchase and passes false, so the editor delay is
            // double itemPurchaseDelay.
            purchasedBundleVariable.Value = true;
            DelayFSMPurchaseEvent(false);
        }
    }

    private void ItemPurchaseComplete(Vector3 purchasePosition)
    {
        if (purchasedBundleVariable != null)
        {
            purchasedBundleVariable.Value = false;            
        }

        lastItemPurchasePosition.Value = purchasePosition;
        // True only for IAP-filtered purchases with a non-currency price; in the editor that case
        // takes no delay.
        bool purchasingLocalCurrency = StoreViewModel.IsFilteredByIAP && lastPurchasedItem != null && lastPurchasedItem.Price.Type != QuaraVio.Store.StoreEntities.PriceTypes.Currency;
        DelayFSMPurchaseEvent(purchasingLocalCurrency);
    }

    private void DelayFSMPurchaseEvent(bool purchasingLocalCurrency)
    {
        // In the editor the delay is itemPurchaseDelay times 0 or 2 (0.75 gives 1.5 s or 0); on
        // devices it is always 0.5 s.
        float delay = itemPurchaseDelay;
        if (Application.isEditor)
        {
            float iapDelay = purchasingLocalCurrency ? 0.0f : 2.0f;
            delay *= iapDelay;
        }
        else
        {
            delay = 0.5f;
        }
        Debug.Log("ItemPurchaseComplete, FSM state = " + storeSectionFSM.ActiveStateName);
        StartCoroutine(StartItemPurchaseSequence(delay));
    }

    private IEnumerator StartItemPurchaseSequence(float delay)
    {
        // A zero or negative delay still waits one frame before the event is sent.
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }
        Debug.Log("StartItemPurchaseSequence, FSM state = " + storeSectionFSM.ActiveStateName);
        storeSectionFSM.SendEvent("ItemPurchaseComplete");
    }

    private int RetrieveItemQuantity(IItem item)
    {
        // Returns 0 and logs a warning when the item is null or no inventory bag can be resolved.
        int quantity = 0;
        if (item == null)
        {
            C2gs.LogWarning("Omega: Received null item to retrieve quantity");
        }
        else if (InventoryBag == null)
        {
            C2gs.LogWarning("Omega: Inventory bag is not properly initialized");
        }
        else
        {
            quantity = InventoryBag.ItemQuantity(item);
        }
        return quantity;
    }

    /// <summary>
    /// Switch on current store category to desired android soft key state
    /// Encompasses ONLY final states of sub-store fsm's, not states of integrated store.
    /// That being so, only four states have to be returned
    /// </summary>
    private AndroidSoftkeyController.UIState GetTargetState()
    {
        // Maps InAppPurchase, PowerUps and Vehicle to their own softkey states; every other
        // category falls back to CharacterStore.
        AndroidSoftkeyController.UIState state = AndroidSoftkeyController.UIState.CharacterStore;

        switch (category)
        {
            case QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.InAppPurchase:
                state = AndroidSoftkeyController.UIState.IAP;
                break;
            case QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.PowerUps:
                state = AndroidSoftkeyController.UIState.Consumables;
                break;
            case QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory.Vehicle:
                state = AndroidSoftkeyController.UIState.BikeStore;
                break;
            default:
                state = AndroidSoftkeyController.UIState.CharacterStore;
                break;
        }

        return state;
    }
}
