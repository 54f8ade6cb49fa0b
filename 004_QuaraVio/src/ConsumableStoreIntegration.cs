/*
 * Connects the in-race consumables store to the chilli and super chilli inventory widgets. It
 * looks up each pack in the store catalog by key, reads the owned quantity of the pack's first
 * contained item from the inventory bag, and updates that widget's badge. The store view model and
 * the inventory bag come from the C2gs container and are cached. The object hides itself when a
 * race starts and reappears on restart, and the component is enabled only while the Android
 * back-key state is Consumables, so Escape closes the store only then. ItemPurchaseComplete
 * records the position where ItemPurchased plays its effect.
 */
using UnityEngine;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Contracts.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using HutongGames.PlayMaker;

public class ConsumableStoreIntegration : MonoBehaviour
{
	private const string CHILLI_PACK_NAME = "chili01";
	private const string SUPER_CHILLI_PACK_NAME = "superchili01";
	
	/// <summary>
	/// Set by ItemPurchaseComplete; stays Vector3.zero until then.
	/// </summary>
	public Vector3 PurchasePosition {
		get;
		set;
	} 
	
	public ConsumableItemInventoryIntegration chilliInventoryItem;
	public ConsumableItemInventoryIntegration superChilliInventoryItem;

	private StoreItem chilliPackItem;
	private StoreItem superChilliPackItem;
	
	private StoreViewModel storeViewModel;
	private IInventoryBag inventoryBag;
	
	/// <summary>
	/// Cached once resolved; resolution is retried on each read while the value is still null.
	/// </summary>
	public IInventoryBag InventoryBag {
		get {
			if (inventoryBag == null && C2gs.CanResolve<IInventoryBag> ()) {
				inventoryBag = C2gs.Resolve<IInventoryBag> ();
			}
			return inventoryBag;
		}
	}
	
	protected StoreViewModel StoreViewModel {
		get {
			// Cached like the bag, but a cached or newly resolved view model that is disposed gets
			// replaced or dropped, so the result is either live or null.
			if ((storeViewModel == null) && (C2gs.CanResolve<StoreViewModel> ())) {
				storeViewModel = C2gs.Resolve<StoreViewModel> ();
				if (storeViewModel.IsDisposed) {
					storeViewModel = null;
				}
			} else if (storeViewModel != null && storeViewModel.IsDisposed) {
				storeViewModel = C2gs.Resolve<StoreViewModel> ();
				if (storeViewModel.IsDisposed) {
					storeViewModel = null;
				}
			}
			return storeViewModel;
		}
	}


	private void Start()
	{
		C2gs.EventAggregator.GetEvent<RaceStartEvent> ().Subscribe (OnRaceStart);
		C2gs.EventAggregator.GetEvent<RaceRestartEvent> ().Subscribe (OnRaceRestart);
		
		// Starts disabled so Update ignores Escape until OnBackStateChange sees the Consumables
		// state.
		this.enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}
	
	private void OnDestroy()
	{
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		C2gs.EventAggregator.GetEvent<RaceStartEvent> ().Unsubscribe (OnRaceStart);
		C2gs.EventAggregator.GetEvent<RaceRestartEvent> ().Unsubscribe (OnRaceRestart);
	}

	private void OnRaceStart()
	{
		this.gameObject.SetActive(false);
	}

	private void OnRaceRestart()
	{
		this.gameObject.SetActive(true);
	}

	public void UpdateStoreItems()
	{
		UpdateChilliQuantity();
		UpdateSuperChilliQuantity();
	}
	
	public void UpdateChilliQuantity()
	{
		// The catalog lookup is cached after the first success; a failed lookup is retried next
		// time, and until then the badge is left as it is.
		if(chilliPackItem == null)
		{
			chilliPackItem = RetrieveItemFromCatalog(CHILLI_PACK_NAME);
			if(chilliPackItem == null)
			{
				return;
			}
		}
		
		// The badge shows the inventory quantity of the pack's first contained item, or 0 if that
		// item or the bag is missing.
		chilliInventoryItem.UpdateBadge( RetrieveItemQuantity(chilliPackItem.ContainedItems[0]) );
		this.chilliInventoryItem.PlayPurchaseEffect();
	}
	
	/// <summary>
	/// Same cache-then-update scheme as UpdateChilliQuantity, applied to the super chilli pack.
	/// </summary>
	public void UpdateSuperChilliQuantity()
	{
		if(superChilliPackItem == null)
		{
			superChilliPackItem = RetrieveItemFromCatalog(SUPER_CHILLI_PACK_NAME);
			if(superChilliPackItem == null)
			{
				return;
			}
		}
		
		superChilliInventoryItem.UpdateBadge( RetrieveItemQuantity(superChilliPackItem.ContainedItems[0]) );
		this.superChilliInventoryItem.PlayPurchaseEffect();
	}
	
	/// <summary>
	/// Returns 0 with a warning on a null item or an unresolved bag, so the badge shows 0 instead
	/// of failing.
	/// </summary>
	private int RetrieveItemQuantity(IItem item)
	{
		int result = 0;
		
		if(item == null)
		{
			C2gs.LogWarning("Omega: Received null item to retrieve quantity");
		}
		else if(InventoryBag == null)
		{
			C2gs.LogWarning("Omega: Inventory bag is not properly initialized");
		}
		else
		{
			result = InventoryBag.ItemQuantity(item);
		}
		return result;
	}
	
	/// <summary>
	/// Linear search for the first catalog entry whose Key equals itemKey exactly; returns null for
	/// an empty key, a missing or empty catalog, or no match.
	/// </summary>
	private StoreItem RetrieveItemFromCatalog(string itemKey)
	{
		StoreItem result = null;
				
		if(string.IsNullOrEmpty(itemKey))
		{
			C2gs.LogWarning("Omega: Error with the received item name");
		}
		else if(StoreViewModel == null
			|| StoreViewModel.StoreItems == null
			|| StoreViewModel.StoreItems.Count < 1)
		{
			C2gs.LogWarning("Omega: Store catalog is not initialized correctly");
		}
		else
		{
			for(int i = 0; i < StoreViewModel.StoreItems.Count; i++)
			{
				var currentStoreItem = StoreViewModel.StoreItems[i];
				
				if(currentStoreItem != null
					&& !string.IsNullOrEmpty(currentStoreItem.Key)
					&& itemKey == currentStoreItem.Key)
				{
					result = currentStoreItem;
					C2gs.Log(string.Format("Omega: Successfully retrieved item with key {0}", itemKey));
					break;
				}
			}
		}
		
		// Every null result also logs this warning, so an empty key or an uninitialized catalog
		// logs twice.
		if(result == null)
		{
			C2gs.LogWarning(string.Format("Omega: Couldn't retrieve item with key {0}", itemKey));
		}
		
		return result;
	}
	
	private void ItemPurchased(StoreItem item)
	{
		// Only items whose first contained item is a BasePowerUp go on; anything else is ignored.
		var powerup = item.ContainedItems[0] as BasePowerUp;
		
		if(powerup == null)
		{
			return;
		}

		//Update power Up effect
		int quantityChilies = powerup.ItemQuantity;

		if(UserEngagementEventsManager.Instance!=null)
		{
			var multiplier = UserEngagementEventsManager.Instance.chiliMultiplicator;
			if(UserEngagementEventsManager.Instance.CompareChiliEventTime())
			{
				// During a chili event a multiplier of zero or less counts as 1. Quantity 5 with
				// multiplier 3 shows 15, and the int cast drops any fraction, so 2.5 acts as 2.
				if(multiplier <= 0)
				{
					multiplier = 1;
				}
				quantityChilies *= (int)(multiplier);
			}
		}

		Vector3 posEffect = PurchasePosition;
		// The effect is placed one unit lower on z than the purchase point, so z 0 becomes -1.
		posEffect.z = posEffect.z-1;
		
		// The two type checks are independent; a power-up of any other type plays no effect and
		// updates no badge.
		if( powerup.PowerupType == InGamePowerUpType.Chilli ){
			this.chilliInventoryItem.PlayPurchaseEffect( posEffect , quantityChilies);
			UpdateChilliQuantity();
		}
		
		if( powerup.PowerupType == InGamePowerUpType.SuperChilli ){
			this.superChilliInventoryItem.PlayPurchaseEffect( posEffect , quantityChilies);
			UpdateSuperChilliQuantity();
		}
	}
	
	public void ItemPurchaseComplete(Vector3 position)
	{
		PurchasePosition = position;
	}
	
	private void OnBackStateChange(AndroidSoftkeyController.UIState state)
	{
		this.enabled = state == AndroidSoftkeyController.UIState.Consumables;
	}
	
	/// <summary>
	/// Runs only while enabled, that is, while the back-key state is Consumables; Escape then
	/// broadcasts the close event to all FSMs.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PlayMakerFSM.BroadcastEvent("CloseConsumableStoreButtonPressed");
		}
	}
}
