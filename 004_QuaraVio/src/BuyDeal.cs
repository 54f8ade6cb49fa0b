/*
 * Buys a store item, chosen by category and key, after the player confirms. BuyItem stores the
 * category and key from its argument array and shows a confirmation dialog. On YES, GetItem
 * requests the category's item list, and OnItemListReturned buys the matching item that is not yet
 * purchased, then broadcasts RefreshProfile. ShowConfirmationMessage reports the result. After a
 * failure, answering YES broadcasts events to open the in-app purchase store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Store;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Contracts.UI;

public class BuyDeal : BaseStoreManagementComponent
{

	#region ATTRIBUTES	
	
	/// <summary>
	/// Set by BuyItem and read later by the dialog and list callbacks, so a second BuyItem before
	/// those callbacks run replaces the pending choice.
	/// </summary>
	int storeCategory;
	string storeItemName;
	
	StoreItem storeItem;
	
	#endregion /ATTRIBUTES 
	
	#region PROPERTIES
	
	public IList<StoreItem> StoreItems
	{
		get;
		set;
	}

	IDialogBox dialogBox;
	public IDialogBox DialogBox
	{
		get
		{
			if(dialogBox == null && Quavarel.CanResolve<IDialogBox>())
			{
				dialogBox = Quavarel.Resolve<IDialogBox>();
			}
			return dialogBox;
		}
	}
	#endregion /PROPERTIES
	
	
	/// <summary>
	/// argument[0] must be a boxed int, or the unboxing cast throws. argument[1] becomes null if it
	/// is not a string, and then no item matches.
	/// </summary>
	public void BuyItem(System.Object[] argument)
	{
		storeCategory = (int)argument[0];
		storeItemName = argument[1] as string;
		DialogBox.ShowDialog("Confirm", "Are you sure you want to purchase this item? ", false, true, "YES", true, "NO", true, GetItem);
	}
	
	/// <summary>
	/// Gets the store item.
	/// </summary>
	void GetItem(bool confirm)
	{
		if(confirm)
			GetStoreItemList(GetStoreCategory(), null, OnItemListReturned);
	}
	
	/// <summary>
	/// Raises the item list returned event.
	/// </summary>
	/// <param name='loadedStoreItems'>
	/// Loaded store items.
	/// </param>
	void OnItemListReturned (IList<StoreItem> loadedStoreItems)
	{	
		StoreItems = new List<StoreItem>();
		StoreItems = loadedStoreItems;
		
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			// Only an item whose Key equals the stored name and that is not already purchased is
			// bought.
			if(storeItemName != string.Empty && storeItemName == loadedStoreItems[i].Key && !loadedStoreItems[i].IsItemPurchased)
			{
				StoreManager.BuyStoreItem(StoreItems[i], 1, false, ShowConfirmationMessage);	
				
				// storeItem is kept only if the item already reports purchased when BuyStoreItem
				// returns.
				if(StoreItems[i].IsItemPurchased)
				{
					storeItem = StoreItems[i];
				}
				PlayMakerFSM.BroadcastEvent("RefreshProfile");
			}
		}	
		
	}
	
	
	void ShowConfirmationCompletedOnBuySucces(bool confirmed)
	{
	}
	
	
	void ShowConfirmationCompletedOnBuyFail(bool confirmed)
	{
		if(confirmed)
		{
			PlayMakerFSM.BroadcastEvent("ShowIAPStore");
			PlayMakerFSM.BroadcastEvent("LoadIAPStore");
		}
	}
	
	void ShowConfirmationMessage(StoreItem storeItem, bool confirmed)
	{
		if(confirmed)
		{
			Quavarel.Log("-->> compra exitosa");
			DialogBox.ShowDialog("New Unlocked!", "You unlocked "+ storeItem.Key , true, false, "YES", true, "OK", true, ShowConfirmationCompletedOnBuySucces);
		}
		else
		{
			Quavarel.Log("-->> compra fallida");
			DialogBox.ShowDialog("Fail", "Your purchase " +storeItem.Key + " could not be completed, do you want to purchase currency? ", false, true, "YES", true, "NO", true, ShowConfirmationCompletedOnBuyFail);
		}
	}

	/// <summary>
	/// Gets the store category.
	/// </summary>
	/// <returns>
	/// The store category.
	/// </returns>
	StoreCategory GetStoreCategory()
	{
		// Casts the stored int to the enum with no range check.
		return (StoreCategory)storeCategory;
	}
	
	#region UNITY_CALLBACKS
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	#endregion /UNITY_CALLBACKS
	
}
