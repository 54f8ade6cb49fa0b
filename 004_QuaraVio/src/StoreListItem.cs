/*
 * Binds one entry of the store's scrolling list to its PlayMaker state machines. The entry keeps
 * only an index into the store view model's item list and reads the current StoreItem through it
 * on every access. It copies that item's name, price, ownership, lock, deal and bundle state into
 * FSM variables that the prefab's visuals read. Start must run before UpdateVariables or
 * RefreshItem, because the FSM variable handles are looked up there. Tap handlers send buy, equip,
 * compare or unequip requests to the view model and report outcomes to parent objects through
 * SendMessageUpwards. Purchase callbacks are subscribed just before each buy and removed when they
 * run or when the object is destroyed.
 */
using System;
using System.Linq;

using UnityEngine;

using QuaraVio.Contracts.Store;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.Store.StoreEntities;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.ObmeZaWTCore.Controllers;

//This script is added to the prefab item in the store (the one in the scroll list)
public class StoreListItem : ListItemUI
{
	/// <summary>
	/// Names of the variables Start looks up in itemFSM; each must match the name defined in that
	/// FSM exactly.
	/// </summary>
	private string currencyTypeVariableName = "CurrencyType";
	private string dealVariableName = "Deal";
	private string equipedVariableName = "Equiped";
	private string isLockedVariableName = "IsLocked";
	private string itemNameVariableName = "ItemName";
	private string newItemVariableName = "NewItem";
	private string ownedVariableName = "Owned";
	private string previewTextureVariableName = "PreviewTexture";
	private string priceVariableName = "Price";
	private string itemBadgeVariableName = "BadgeValue";
	private string infoVariableName = "InfoLabel";
	private string itemCategoryVariableName = "ItemCategory";
	private string isBundleVariableName = "IsBundleItem";
	private string showBundleCurrencyVarName = "showBundledCurrency";
	private string bundledCurrencyVarName = "bundledCurrency";
    private string isDealVariableName = "isDeal";
    private string normalPriceVariableName = "OldPrice";
    private string dealPriceVariableName = "DealPrice";
    private string canBeDealVariableName = "canBeDeal";
    private string iapBonusVariableName = "IapBonus";

    /// <summary>
    /// These three names are looked up in promoFSM rather than itemFSM, and the lookup happens in
    /// Awake.
    /// </summary>
    private string isConsumableVariableName = "isConsumable";
    private string consumableMultiplicatorVariableName = "consumableMultiplicator";
    private string consumableMultiplicatorIntVariableName = "consumableMultiplicagorInt";

	
	private StoreItem item;
	/// <summary>
	/// Position of this entry in ViewModelStore.StoreItems, set by SetItem; it is the only link
	/// between this entry and its data.
	/// </summary>
	private int indexInCategory;
	private IDialogBox dialogBox;
	/// <summary>
	/// Cached view model; the ViewModelStore getter replaces it whenever it is null or disposed.
	/// </summary>
	private StoreViewModel viewModelStore;
	
	private IInventoryBag inventoryBag;
	private ProfileExperienceManager profileExperienceManager;
	private QuaraVio.Contracts.AssetBundle.IAssetBundleManager assetBundleManager;

    /// <summary>
    /// itemFSM drives the entry's visuals and receives the Refresh and PurchaseItemPressed events.
    /// promoFSM may be left unassigned and only holds the consumable promotion variables.
    /// </summary>
    public PlayMakerFSM itemFSM;
    public PlayMakerFSM promoFSM;

    /// *** Variables for the FSM ***
    private HutongGames.PlayMaker.FsmString consumableMultiplicatorVariable;
    private HutongGames.PlayMaker.FsmInt consumableMultiplicatorIntVariable;
    private HutongGames.PlayMaker.FsmBool isConsumableVariable;
    private HutongGames.PlayMaker.FsmBool isDealVariable;
    private HutongGames.PlayMaker.FsmString normalPriceVariable;
    private HutongGames.PlayMaker.FsmString dealPriceVariable;
    private HutongGames.PlayMaker.FsmBool canBeDealVariable;
    private HutongGames.PlayMaker.FsmString iapBonusVariable;

	private HutongGames.PlayMaker.FsmInt currencyTypeVariable;
	private HutongGames.PlayMaker.FsmString dealVariable;
	private HutongGames.PlayMaker.FsmBool equipedVariable;
	private HutongGames.PlayMaker.FsmBool lockedVariable;
	private HutongGames.PlayMaker.FsmString itemNameVariable;
	private HutongGames.PlayMaker.FsmBool newItemVariable;
	private HutongGames.PlayMaker.FsmBool ownedVariable;
	private HutongGames.PlayMaker.FsmTexture previewTextureVariable;
	private HutongGames.PlayMaker.FsmString priceVariable;
	private HutongGames.PlayMaker.FsmInt itemBadgeVariable;
	private HutongGames.PlayMaker.FsmString infoVariable;
	private HutongGames.PlayMaker.FsmInt itemCategoryVariable;
	private HutongGames.PlayMaker.FsmBool isBundleVariable;
	private HutongGames.PlayMaker.FsmBool showBundleCurrencyVariable;
	private HutongGames.PlayMaker.FsmString bundledCurrencyVariable;
	/// *** End Variables for the FSM ***
	
	public StoreItem Item
	{
		get
		{
			// The item is read from the view model on every access, so the entry always reflects
			// whatever currently sits at its index. When no live view model exists, the result is
			// null.
			if (ViewModelStore)
			{
				// indexInCategory must lie within StoreItems; there is no bounds check here.
				return ViewModelStore.StoreItems[indexInCategory];
			}
			return null;
		}
	}

    public float ItemPrice
    {
        get
        {
            if (Item != null)
            {
                return Item.Price.CurrencyUnits;
            }

            // Callers get this fixed value instead of an exception when Item is null.
            return 54321f;
        }
    }
	
	/// <summary>
	/// Stores the index and returns the item now at that position, which is null when no view model
	/// resolves. FSM variables are not touched here, so UpdateVariables or RefreshItem must follow
	/// before the entry shows the item.
	/// </summary>
	public StoreItem SetItem(int indexInCategoryValue)
	{
        indexInCategory = indexInCategoryValue;
		return this.Item;
	}

	public StoreViewModel ViewModelStore
	{
		get 
		{
			// A disposed model is treated like a missing one and is resolved again. If the freshly
			// resolved instance is also disposed, null is returned and the lookup is retried on
			// the next access.
			if(viewModelStore == null || 
			   (viewModelStore != null && viewModelStore.IsDisposed))
			{
				if(Quavarel.CanResolve<StoreViewModel>())
				{
					viewModelStore = Quavarel.Resolve<StoreViewModel>(); 
					if(viewModelStore != null && viewModelStore.IsDisposed)
					{
						viewModelStore = null;
					}
				}
				else
				{
					viewModelStore = null;
				}
			}
			return viewModelStore;
		}
	}
	
	public IInventoryBag InventoryBag
	{
		get
		{
			// Resolved on first access when Quavarel can resolve it and cached from then on; while
			// it cannot be resolved, it stays null and is retried on each access.
			if(inventoryBag == null && Quavarel.CanResolve<IInventoryBag>())
			{
				inventoryBag = Quavarel.Resolve<IInventoryBag>();				
			}
			return inventoryBag;			
		}
	}
	
	public ProfileExperienceManager ProfileExperienceManager
	{
		get
		{
			if(profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
			{
				profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
			}
			
			return this.profileExperienceManager;
		}
	}
	
	protected QuaraVio.Contracts.AssetBundle.IAssetBundleManager AssetBundleManager
	{
		get {
			// Uses the same disposal-aware lookup as ViewModelStore.
			if(assetBundleManager == null ||
			   (assetBundleManager != null && assetBundleManager.IsDisposed))
			{
				if(Quavarel.CanResolve<QuaraVio.Contracts.AssetBundle.IAssetBundleManager>())
				{
					assetBundleManager = Quavarel.Resolve<QuaraVio.Contracts.AssetBundle.IAssetBundleManager>();
					if(assetBundleManager != null && assetBundleManager.IsDisposed)
					{
						assetBundleManager = null;
					}
				}
				else
				{
					assetBundleManager = null;
				}
			}
			return assetBundleManager;
		}
	}
	
	public IDialogBox DialogBox
	{
		get
		{
			if(dialogBox == null && Quavarel.CanResolve<IDialogBox>())
			{
				dialogBox = Quavarel.Resolve<IDialogBox>();				
			}
			return this.dialogBox;				
		}
	}

	/// <summary>
	/// True when the item's first contained entry is a VirtualStoreItem that has at least one
	/// bundled item; only ContainedItems[0] is examined. UpdateVariables and PurchaseCompleted
	/// repeat this same test inline.
	/// </summary>
	private bool IsItemBundle
	{
		get
		{
			bool outValue = false;
			if (Item != null && Item.ContainedItems != null && Item.ContainedItems .Length > 0)
			{
				VirtualStoreItem vsi = Item.ContainedItems [0] as VirtualStoreItem;
				if (vsi != null && vsi.BundledItems != null && vsi.BundledItems.Length > 0)
				{
					outValue = true;
				}
			}

			return outValue;
		}
	}

    /// <summary>
    /// Unity runs Awake before Start. Without a promoFSM these handles stay null, and
    /// Update2x1FSMVariables checks isConsumableVariable before writing to them.
    /// </summary>
    private void Awake()
    {
        if (promoFSM != null)
        {
            this.isConsumableVariable = promoFSM.FsmVariables.GetFsmBool(isConsumableVariableName);
            this.consumableMultiplicatorVariable = promoFSM.FsmVariables.GetFsmString(consumableMultiplicatorVariableName);
            this.consumableMultiplicatorIntVariable = promoFSM.FsmVariables.GetFsmInt(consumableMultiplicatorIntVariableName);
        }
    }
    
	public void Start () 
	{
		// Caches handles to itemFSM's variables, so later writes to .Value go straight into the
		// FSM. itemFSM is used here without a null check and must be assigned.
		this.currencyTypeVariable = itemFSM.FsmVariables.GetFsmInt(currencyTypeVariableName);
		this.dealVariable = itemFSM.FsmVariables.GetFsmString(dealVariableName);
		this.equipedVariable = itemFSM.FsmVariables.GetFsmBool(equipedVariableName);
		this.lockedVariable =  itemFSM.FsmVariables.GetFsmBool(isLockedVariableName);
		this.itemNameVariable = itemFSM.FsmVariables.GetFsmString(itemNameVariableName);
		this.newItemVariable = itemFSM.FsmVariables.GetFsmBool(newItemVariableName);
		this.ownedVariable = itemFSM.FsmVariables.GetFsmBool(ownedVariableName);
		this.previewTextureVariable = itemFSM.FsmVariables.GetFsmTexture(previewTextureVariableName);
		this.priceVariable = itemFSM.FsmVariables.GetFsmString(priceVariableName);
		this.itemBadgeVariable = itemFSM.FsmVariables.GetFsmInt(itemBadgeVariableName);
		this.infoVariable = itemFSM.FsmVariables.GetFsmString(infoVariableName);
		this.itemCategoryVariable = itemFSM.FsmVariables.GetFsmInt(itemCategoryVariableName);

        this.isDealVariable = itemFSM.FsmVariables.GetFsmBool(isDealVariableName);
        this.normalPriceVariable = itemFSM.FsmVariables.GetFsmString(normalPriceVariableName);
        this.dealPriceVariable = itemFSM.FsmVariables.GetFsmString(dealPriceVariableName);
        this.canBeDealVariable = itemFSM.FsmVariables.GetFsmBool(canBeDealVariableName);
        this.iapBonusVariable = itemFSM.FsmVariables.GetFsmString(iapBonusVariableName);

		this.isBundleVariable = itemFSM.FsmVariables.GetFsmBool(isBundleVariableName);
		this.showBundleCurrencyVariable = itemFSM.FsmVariables.GetFsmBool(showBundleCurrencyVarName);
		this.bundledCurrencyVariable = itemFSM.FsmVariables.GetFsmString(bundledCurrencyVarName);

        // Entries whose FSM already marks them as possible deals when Start runs are drawn 8%
        // larger in x and y, with z kept as it is.
        if (canBeDealVariable.Value == true)
        {
            this.gameObject.transform.localScale = new Vector3(1.08f, 1.08f, this.gameObject.transform.localScale.z);
        }

        // Prepares iTween on this object for the PunchScale call in PulsateItem.
        iTween.Init(this.gameObject);
	}



    /// <summary>
    /// Only items with contained items are previewed, and only when a StoreBundlePreviewIntegration
    /// instance exists; the preview is anchored at this entry's transform.
    /// </summary>
    public void ShowBundleContents()
    {
        if (this.Item != null && this.Item.ContainedItems != null && this.Item.ContainedItems.Length > 0)
        {
            if (StoreBundlePreviewIntegration.Instance != null)
            {
                StoreBundlePreviewIntegration.Instance.PreviewItems(this.Item, MyTransform, false);
            }
        }
    }
	
	private void OnDestroy()
	{
		// Removes both purchase handlers so that no callback reaches this object after it is
		// destroyed. Removing a delegate that was never added has no effect on a C# event.
		StoreViewModel.OnVirtualStoreItemPurchased -= PurchaseCompleted;
		
		if (ViewModelStore != null)
			ViewModelStore.onIAPStorePurchaseComplete -= IAPPurchaseCompleted;
	}
	
	public void PurchaseItem()
	{
		if (ViewModelStore != null)
		{
			Debug.Log ("Purchase item");
			// The handlers are added before BuyStoreItem, so a result raised during that call is
			// still received; each handler removes itself when it runs.
			StoreViewModel.OnVirtualStoreItemPurchased += PurchaseCompleted;
			ViewModelStore.onIAPStorePurchaseComplete += IAPPurchaseCompleted;
            ViewModelStore.BuyStoreItem(Item);

            // Only InAppPurchase items priced in real currency tell parents that a store request
            // has started, and no receiver is required for that message.
            if(Item.ItemCategory == ItemCategories.InAppPurchase)
            {
                if (Item.Price.Type == PriceTypes.Currency) //this is an IAP purchase
                {
                    Debug.Log("IAPPurchaseRequestStarted");
                    base.SendMessageUpwards("IAPPurchaseRequestStarted", SendMessageOptions.DontRequireReceiver);
                }
            }
			PulsateItem();
		}
	}
	
	[ContextMenu("Equip Item")]
	public void EquipItem()
	{
		// Equipping requires the item to be both purchased and delivered; otherwise the tap is
		// ignored.
		if (ViewModelStore != null && Item.IsItemPurchased && Item.IsItemDelivered)
		{
			Debug.Log ("Equip item");
			this.ViewModelStore.SelectStoreItem(Item);
			PulsateItem();
			
			SendMessageUpwards("SelectedItem", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	[ContextMenu("Compare Item")]
	public void CompareItem()
	{
        // InAppPurchase and Bundle items are bought directly on tap instead of being compared.
        if (Item.ItemCategory == ItemCategories.InAppPurchase)
        {
            PurchaseItem();
        }
        else if (Item.ItemCategory == ItemCategories.Bundle) // the consumable items
        {
            if (UserEngagementEventsManager.Instance != null)
            {
                float multiplicatorToUse = UserEngagementEventsManager.Instance.chiliMultiplicator;
                if (UserEngagementEventsManager.Instance.CompareChiliEventTime() == true)
                {

                    // A multiplicator of zero or less is raised to 1, so a running event always
                    // buys at least once.
                    if (multiplicatorToUse <= 0)
                    {
                        multiplicatorToUse = 1;
                    }

                    // PurchaseItem runs once for each whole step below the multiplicator. A value
                    // of 3 buys three times, and 2.5 also buys three times because the loop runs
                    // for i = 0, 1 and 2.
                    for (int i = 0; i < multiplicatorToUse; i++)
                    {
                        PurchaseItem();
                    }
                }
                else
                {
                    PurchaseItem();
                }
            }
            else
            {
                PurchaseItem();
            }
            
        }
		else if (ViewModelStore != null)
		{
			//if item was purchased, just equip it
			if (Item.IsItemPurchased)
			{
				// EquipItem still checks delivery, so a purchased but undelivered item is not
				// equipped, although the messages below are still sent.
				EquipItem();
				ViewModelStore.ComparedStoreItem = null;		

				// These two calls, and the next two, which use the default option, require a
				// receiver; Unity logs an error when no parent handles them. Zero is sent for both
				// unlock criteria because the item is already owned.
				SendMessageUpwards("SetItemLvlUnlockCriteria", 0, SendMessageOptions.RequireReceiver);
				SendMessageUpwards("SetItemZoneUnlockCriteria", 0, SendMessageOptions.RequireReceiver);
				// The flag sent is true exactly when RequiredLevel equals LOCKED_LEVEL_BY_ZONE.
				// ShowUnlockCriteria uses the same test to choose the zone message.
				SendMessageUpwards("SetIsLvlLocked", (Item.RequiredLevel == StoreManager.LOCKED_LEVEL_BY_ZONE));
				
				SendMessageUpwards("ItemNotLocked");
			}
			else //item wasn't purchased, compare it regularly
			{
				Debug.Log ("Compare item");
				// Equipment is reloaded from the profile before the comparison is set up in the
				// view model.
				ViewModelStore.ReloadEquipmentFromProfile();
				ViewModelStore.CompareStoreItem (Item);
				PulsateItem();
		
				// lockedVariable holds the value UpdateVariables last wrote, so the entry must
				// have been refreshed for this check to match the player's current level. A locked
				// item sends its real required level and zone and clears the comparison.
				if (lockedVariable.Value == true)
				{
					SendMessageUpwards("SetItemLvlUnlockCriteria", Item.RequiredLevel);
					SendMessageUpwards("SetItemZoneUnlockCriteria", Item.RequiredZone);
					SendMessageUpwards("SetIsLvlLocked", (Item.RequiredLevel == StoreManager.LOCKED_LEVEL_BY_ZONE));
					ViewModelStore.ComparedStoreItem = null;		
					
					SendMessageUpwards("ItemLocked");
				}
				else
				{
					SendMessageUpwards("SetItemLvlUnlockCriteria", 0, SendMessageOptions.RequireReceiver);
					SendMessageUpwards("SetItemZoneUnlockCriteria", 0, SendMessageOptions.RequireReceiver);			
					SendMessageUpwards("SetIsLvlLocked", (Item.RequiredLevel == StoreManager.LOCKED_LEVEL_BY_ZONE));
					
					SendMessageUpwards("ItemNotLocked");
				}

				SendMessageUpwards("SelectedItem", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    /// <summary>
    /// Forwards a purchase press into itemFSM only for InAppPurchase items; other categories, or a
    /// missing FSM, do nothing.
    /// </summary>
    public void SendIapPurchasedMessage()
    {
        if (itemFSM != null)
        {
            if (Item.ItemCategory == ItemCategories.InAppPurchase)
            {
                itemFSM.SendEvent("PurchaseItemPressed");
            }
        }
    }

	[ContextMenu("Unequip Item")]
	public void UnequipItem()
	{
		if (ViewModelStore != null)
		{
			ViewModelStore.UnSelectStoreItem(Item);
			PulsateItem();
		}
	}
	
	public void ShowUnlockCriteria()
	{
		// The message is built as a localized prefix, a number and a localized suffix. Zone-gated
		// items show RequiredZone and all others show RequiredLevel; for example, level 12 gives
		// prefix + " 12 " + suffix.
		int minUnlockLevel = Item.RequiredLevel;		
		
		string unlockTitle = Quavarel.Language.Get("ITEM_LOCKED_TITLE", "MessageDialogs");
		string unlockMessage = string.Empty;
        if (Item.RequiredLevel == StoreManager.LOCKED_LEVEL_BY_ZONE)
        {
            unlockMessage = Quavarel.Language.Get("ITEM_LOCKED_BY_ZONE_PRE", "MessageDialogs") + " " + Item.RequiredZone + " " + Quavarel.Language.Get("ITEM_LOCKED_BY_ZONE_POS", "MessageDialogs");
        }
        else
        {
            unlockMessage = Quavarel.Language.Get("ITEM_LOCKED_BY_LEVEL_PRE", "MessageDialogs") + " " + minUnlockLevel + " " + Quavarel.Language.Get("ITEM_LOCKED_BY_LEVEL_POS", "MessageDialogs");
        }

		Quavarel.Log("-->> unlock tile " + unlockTitle);
		// DialogBox is dereferenced without a check, so an IDialogBox must be resolvable when this
		// runs.
		DialogBox.ShowDialog(unlockTitle, unlockMessage, true, true, Quavarel.Language.Get("OK"), false, Quavarel.Language.Get("CANCEL"), true, null);		
	}
	
	/// <summary>
	/// Copies the current item's state into the itemFSM variables. Start must have run first so
	/// that the handles exist, and RefreshItem pairs this method with the FSM's Refresh event.
	/// </summary>
	public void UpdateVariables () 
	{
		if (Item != null) {

			// Same bundle test as IsItemBundle.
			if (Item.ContainedItems != null && Item.ContainedItems.Length > 0)
			{
				VirtualStoreItem vsi = Item.ContainedItems[0] as VirtualStoreItem;
				if (vsi != null && vsi.BundledItems != null && vsi.BundledItems.Length > 0)
				{
					isBundleVariable.Value = true;
				}
				else
				{
					isBundleVariable.Value = false;
				}
			}
			else
			{
				isBundleVariable.Value = false;
			}

			itemNameVariable.Value = Item.ItemName;
			// When the store is filtered to IAP items, the price comes from GetIAPItemPrice;
			// otherwise the raw CurrencyUnits number is shown.
			priceVariable.Value = ViewModelStore.IsFilteredByIAP ? GetIAPItemPrice(Item) : Item.Price.CurrencyUnits.ToString();
           
			// A price that formats as "0" is replaced by the localized FREE text. The deal price
			// set below copies this string, not the number.
			if(priceVariable.Value == "0")
			{
				priceVariable.Value = Language.Get("FREE", "General");
			}
			
			// Reads the same element that Item returns.
			currencyTypeVariable.Value = ViewModelStore.StoreItems[indexInCategory].Price.Type;

			// The new-item marker never shows in the IAP view. Elsewhere it needs an item that is
			// unseen, unlocked and not purchased.
			newItemVariable.Value = !ViewModelStore.IsFilteredByIAP ? (ViewModelStore.ItemSeen(Item.Key) == false && ViewModelStore.IsItemUnlocked(Item) && Item.IsItemPurchased == false) : false;


            if (Item.ItemCategory == ItemCategories.Bundle) //consumables are all unpurchased
            {
                ownedVariable.Value = false;
            }
            else
            {
                ownedVariable.Value = Item.IsItemPurchased;
            }
			
			
			// Reset first, because only a SingleStoreItem with a contained item can be marked as
			// equipped.
			equipedVariable.Value = false;

			if (Item is SingleStoreItem)
			{
			    SingleStoreItem siToVerify = (SingleStoreItem)Item;
			    if (siToVerify.ContainedItem != null)
			    {
			        equipedVariable.Value = InventoryBag.IsItemEquipped(siToVerify.ContainedItem);
			        // Motorcycle bases show their cylinder count with a "cc" suffix (600 becomes
			        // "600cc") and write their Rating to the category variable. Other categories
			        // clear the info text but leave the category variable unchanged.
			        if (siToVerify.ItemCategory == ItemCategories.MotorcycleBase)
			        {
			            MotorcyleBaseDefinition md = (MotorcyleBaseDefinition)siToVerify.ContainedItem;
			            infoVariable.Value = md.Cylinders + "cc";
			            itemCategoryVariable.Value = md.Rating;
			        }
			        else
			        {
			            infoVariable.Value = string.Empty;
			        }
			    }
			}

			// Locked means the player's current level is below RequiredLevel; RequiredZone is not
			// consulted here.
			bool needsToBeUnlocked = (ProfileExperienceManager.CurrentExperienceRow.Level < Item.RequiredLevel);		
			lockedVariable.Value = needsToBeUnlocked;
			
			dealVariable.Value = Item.DealText;

            Quavarel.Log("-->> owned? " + ownedVariable.Value);
            Quavarel.Log("-->> locked? " + lockedVariable.Value);

            // A deal is offered only for an item that is neither owned nor locked and that carries
            // deal text.
            if(ownedVariable.Value == false && lockedVariable.Value == false && !string.IsNullOrEmpty(dealVariable.Value) )
            {
                canBeDealVariable.Value = true;
            }
            else
            {
                canBeDealVariable.Value = false;
            }

            if (!string.IsNullOrEmpty(dealVariable.Value) && canBeDealVariable.Value == true)
            {
                dealPriceVariable.Value = priceVariable.Value;
                // Recovers the pre-discount price, reading DealValue as a fraction. A price of 75
                // with a DealValue of 0.25 gives 75 / 0.75 = 100 as the old price, while the deal
                // price shows the current price string.
                float dealPercentageformated = 1.0f - Item.DealValue;
                float oldPriceVal = Item.Price.CurrencyUnits / dealPercentageformated;
                normalPriceVariable.Value = oldPriceVal.ToString();
            }
		}
		else
		{
			Debug.Log("Item null for " + itemNameVariable.Value + " index in cat = " + indexInCategory + " viewModelStore " + (viewModelStore == null? "null" : "not null"));
		}
	}

    /// <summary>
    /// Sets promoFSM's consumable variables for Bundle items whose contained item is a BasePowerUp.
    /// Powerup types 1 and 7 are marked consumable, and during a running chili event they receive
    /// the multiplicator, at least 1, both as an int and as a string. Any other powerup type clears
    /// the flag.
    /// </summary>
    public void Update2x1FSMVariables()
    {
        if (Item != null)
        {
            if (Item.ItemCategory == ItemCategories.Bundle)
            {
                SingleStoreItem siToVerify = Item as SingleStoreItem;
                if (siToVerify != null)
                {
                    QuaraVio.NitroChimpWTCore.Model.BasePowerUp powerup = siToVerify.ContainedItem as QuaraVio.NitroChimpWTCore.Model.BasePowerUp;
                    if (powerup != null)
                    {
                        if (powerup.PowerupType == 1 || powerup.PowerupType == 7)
                        {
                            if (isConsumableVariable != null)
                            {
                                isConsumableVariable.Value = true;

                                // Outside an event, or without an events manager, both
                                // multiplicator variables keep whatever values they held before.
                                if (UserEngagementEventsManager.Instance != null)
                                {
                                    float multiplicatorToUse = UserEngagementEventsManager.Instance.chiliMultiplicator;
                                    if (UserEngagementEventsManager.Instance.CompareChiliEventTime() == true)
                                    {

                                        if (multiplicatorToUse <= 0)
                                        {
                                            multiplicatorToUse = 1;
                                        }

                                        // The int cast truncates, so a multiplicator of 2.5 stores
                                        // 2 here but "2.5" in the string variable.
                                        consumableMultiplicatorIntVariable.Value = (int)multiplicatorToUse;
                                        consumableMultiplicatorVariable.Value = multiplicatorToUse.ToString();
                                    }

                                }
                            }
                        }
                        else if (isConsumableVariable != null)
                        {
                            isConsumableVariable.Value = false;
                        }
                    }
                }
            }   
        }       
    }

	/// <summary>
	/// All variables are written before the FSM receives the Refresh event.
	/// </summary>
	public void RefreshItem()
	{
		UpdateVariables ();
		itemFSM.SendEvent ("Refresh");
	}

	private void LoadPreviewTexture(string texturePath)
	{
		if(AssetBundleManager != null &&
		   !string.IsNullOrEmpty(texturePath))
		{
			AssetBundleManager.LoadFromResourcePathAsync(
						texturePath.GetResourcesRelativePath(), 
						null, 
						null, 
						(instance, data) =>
						{
							Texture texture = instance as Texture;
							if(texture)
							{
								previewTextureVariable.Value = texture;
								itemFSM.SendEvent ("Refresh");
							}
						});
		}
	}

	/// <summary>
	/// Receives the static purchase event and unsubscribes at once. On success it hides bundle
	/// entries and any item whose key contains "noads," then tells parents where to animate:
	/// bundles send true and other items send this entry's position, followed by ItemPurchased. On
	/// failure, parents receive ItemPurchaseFail.
	/// </summary>
	private void PurchaseCompleted(StoreItem item, bool succes)
	{
		Debug.Log("**************PurchaseCompleted on StoreListItem, success = " + succes.ToString());

		StoreViewModel.OnVirtualStoreItemPurchased -= PurchaseCompleted;
		if (succes) {

			// The "noads" test uses the item passed by the event, while the bundle test uses this
			// entry's own Item.
			if (IsItemBundle || item.Key.Contains("noads"))
            {
                gameObject.SetActive(false);
            }

			if(MyTransform != null && Item != null)
			{
				//notify upper level e.g. to animate				
				VirtualStoreItem vsi = (Item.ContainedItems != null && Item.ContainedItems.Length > 0) ? Item.ContainedItems [0] as VirtualStoreItem : null;
				if (vsi != null && vsi.BundledItems != null && vsi.BundledItems.Length > 0) {
					SendMessageUpwards ("ItemPurchaseComplete", true, SendMessageOptions.DontRequireReceiver);
				} else {
					SendMessageUpwards ("ItemPurchaseComplete", MyTransform.position, SendMessageOptions.DontRequireReceiver);
				}

				SendMessageUpwards("ItemPurchased", Item, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				if(MyTransform == null)
				{
					Debug.LogError("MyTransform was null in StoreListItem:PurchaseCompleted");
				}
				if(Item == null)
				{
					Debug.LogError("Item was null in StoreListItem:PurchaseCompleted");
				}
			}
		}
		else
		{
			SendMessageUpwards("ItemPurchaseFail", SendMessageOptions.DontRequireReceiver);
		}
	}	
	
	void IAPPurchaseCompleted (VirtualStoreItem virtualStoreItem)
	{
		Debug.Log("************IAPPurchaseCompleted on StoreListItem");
		// ViewModelStore is used without a null check, so the view model must still resolve when
		// this callback runs.
		ViewModelStore.onIAPStorePurchaseComplete -= IAPPurchaseCompleted;
		
		SendMessageUpwards("IAPPurchaseComplete", virtualStoreItem, SendMessageOptions.DontRequireReceiver);
	}
	
	void IAPLocalPurchaseCompleted(VirtualStoreItem virtualStoreItem)
	{
		ViewModelStore.onIAPStorePurchaseComplete -= IAPLocalPurchaseCompleted;
		
		//notify upper level e.g. to animate				
		SendMessageUpwards("IAPLocalPurchaseComplete", virtualStoreItem, SendMessageOptions.DontRequireReceiver);		
	}
	
	/// <summary>
	/// Punches the scale by 0.5 on each axis over one second, after which iTween restores the
	/// original scale.
	/// </summary>
	private void PulsateItem()
	{
		iTween.PunchScale(gameObject, new Vector3 (0.5f, 0.5f, 0.5f), 1);
	}

	private int RetrieveItemQuantity(IItem item)
	{
		var quantity = 0;
		if (item == null)
		{
			Quavarel.LogWarning("Omega: Received null item to retrieve quantity");			
		}
		else if (InventoryBag == null)
		{
			Quavarel.LogWarning("Omega: Inventory bag is not properly initialized");			
		}
		else
		{
			quantity = InventoryBag.ItemQuantity(item);			
		}

		return quantity; 
	}

	/// <summary>
	/// Non-currency prices show their CurrencyUnits number, and real-currency prices are looked up
	/// from the view model by the IapItemId of the first contained VirtualStoreItem. A null item,
	/// or a currency item without such a contained item, gives an empty string.
	/// </summary>
	private string GetIAPItemPrice(StoreItem item)
	{
		string priceString = string.Empty;

		if (item != null) {

			if(item.Price.Type != PriceTypes.Currency)
			{
				priceString = item.Price.CurrencyUnits.ToString();
			}
			else if(item.ContainedItems != null && item.ContainedItems.Length > 0)
			{
				VirtualStoreItem vsi = (item.ContainedItems[0] as VirtualStoreItem);
				if (vsi != null) 
				{
					//Price for iap items need to be queried through the payment vendor.
					priceString = ViewModelStore.RetrieveIAPPrice(vsi.IapItemId);
				}
			}
		}

		return priceString;
	}
}
