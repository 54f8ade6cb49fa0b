/*
 * Runs store purchases, instant-delivery speed-ups and item use against the currency and inventory
 * bags that subclasses supply. Buying checks funds with PlayerHasEnoughResource, stamps the
 * purchase time, schedules a delivery notification, records the item in inventory, and then
 * deducts currency under a lock on the currency resource. Speeding up delivery charges hard
 * currency priced by StoreTimePriceManager and rewrites the delivery time on the inventory entry.
 * Public actions report their outcome through an optional callback, and a missing dependency or a
 * null item yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Store;
using static QuaraVio.Core.Quavarel;
using QuaraVio.Core.Interfaces;
using QuaraVio.Store.StoreEntities;
using UnityEngine;


namespace QuaraVio.Store.Controllers {
	public abstract class StoreManagerBase {
		/// <summary>
		/// Cap applied to each inventory entry when a purchase is added; buying 2 while 3 are held
		/// stores 4, not 5.
		/// </summary>
		public virtual int AllowedMaxQuantity {
			get { return 4; }
		}
		public abstract VirtualStoreManagerBase VirtualStore {
			get;
		}

		protected abstract ICurrencyBag CurrencyBag {
			get;
		}

		protected abstract IInventoryBag InventoryBag {
			get;
		}

		protected abstract INotifications Notifications {
			get;
		}

		protected abstract StoreTimePriceManagerBase StoreTimePriceManager {
			get;
		}

		public abstract void UnloadStore();


		public virtual bool PlayerHasEnoughResource(StoreItem storeItem, int currencyType, bool cutDeliveryTime) {
			return PlayerHasEnoughResource(storeItem, currencyType, 1, cutDeliveryTime);
		}

		public virtual bool PlayerHasEnoughResourceToBuy(StoreItem storeItem, int currencyType) {
			return PlayerHasEnoughResource(storeItem, currencyType, 1, false);
		}

		public virtual bool PlayerHasEnoughResourceToCutDeliveryTime(StoreItem storeItem, int currencyType) {
			return PlayerHasEnoughResource(storeItem, currencyType, 1, true);
		}

		public virtual void BuyStoreItem(StoreItem storeItem, Action<StoreItem, bool> completedAction) {
			BuyStoreItem(storeItem, 1, completedAction);
		}

		public virtual void BuyStoreItem(StoreItem storeItem, int quantity, Action<StoreItem, bool> completedAction) {
			BuyStoreItem(storeItem, quantity, false, completedAction);
		}

		/// <summary>
		/// With bypassCheckout true, the funds check is skipped and no currency is taken, but the
		/// item is still granted only when a matching currency resource exists.
		/// </summary>
		public virtual void BuyStoreItem(StoreItem storeItem, int quantity, bool bypassCheckout,
			Action<StoreItem, bool> completedAction) {
			var buyResult = false;

			if (InventoryBag != null && CurrencyBag != null && storeItem != null) {
				var totalCost = storeItem.Price.CurrencyUnits*quantity;

				if (bypassCheckout
				    || PlayerHasEnoughResource(storeItem, storeItem.Price.Type, quantity, false)) {
					var itemCurrency = CurrencyBag.FindResourceByCurrencyTypeId(storeItem.Price.Type);

					if (itemCurrency != null) {
						// Locking the currency resource serializes callers that lock the same
						// object, so the inventory update and the deduction happen together.
						lock (itemCurrency) {
							storeItem.PurchasedTime = DateTime.Now;
							storeItem.RecalculateDeliveryDate();
							// The seconds value is negated, and a notification is scheduled only
							// when the result is positive; a TimeToDeliverTime of -90 seconds
							// gives 90, while zero or a positive span schedules nothing.
							var timeToDeliver = (int) storeItem.TimeToDeliverTime.TotalSeconds;
							timeToDeliver *= -1;
							if (Notifications != null && timeToDeliver > 0) {
								Notifications.ScheduleLocalNotification(
									timeToDeliver,
									Language.Get("ITEM_DELIVERED", "LocalNotifications"), 
									storeItem.ItemName,
									Language.Get("ITEM_NOTIFICATON_TICKER", "LocalNotifications"), 
									1,string.Empty, string.Empty, string.Empty, storeItem.Id, -1);
							}
							// Currency is deducted only after the inventory update reports
							// success, so a failed add costs nothing; the notification above has
							// already been scheduled either way.
							if (AddStoreItemInventory(storeItem, quantity)) {
								if (!bypassCheckout) {
									itemCurrency.Quantity -= totalCost;
								}
								buyResult = true;
							} else {
								buyResult = false;
							}
						}
					}
				}
			}

			if (completedAction != null) {
				completedAction(storeItem, buyResult);
			}
		}

		public virtual void CutDeliveryTimeItem(StoreItem storeItem, Action<StoreItem, bool> completedAction) {
			var cutDeliveryTimeResult = false;

			if (InventoryBag != null && StoreTimePriceManager != null && CurrencyBag != null && storeItem != null) {
				// The cost comes from the time-price manager, not from the item's own price, and
				// is paid in that manager's hard currency type.
				var totalCost = StoreTimePriceManager.HardCurrencyValueDeliverFastStoreItem(storeItem);

				if (Debug.isDebugBuild) {
					Debug.Log(string.Format("Total currency units : {0}; type: {1}", totalCost,
						StoreTimePriceManager.HardCurrencyType));
				}

				// This overload passes quantity 1 and cutDeliveryTime true, so the funds check
				// uses the same speed-up price computed above.
				if (PlayerHasEnoughResource(storeItem, StoreTimePriceManager.HardCurrencyType, true)) {
					var itemCurrency = CurrencyBag.FindResourceByCurrencyTypeId(StoreTimePriceManager.HardCurrencyType);

					if (itemCurrency != null) {
						lock (itemCurrency) {
							itemCurrency.Quantity -= totalCost;

							cutDeliveryTimeResult = true;
							// The time elapsed since purchase is captured as an offset from
							// DateTime.MinValue before RecalculateDeliverNow runs. An item bought
							// ten minutes ago gives MinValue plus ten minutes, which
							// RecalculatePurchaseData later copies back because it is above
							// MinValue.
							var setDate = DateTime.MinValue + (DateTime.Now - storeItem.PurchasedTime);

							storeItem.RecalculateDeliverNow();

							if (Notifications != null) {
								Notifications.CancelNotification(storeItem.Id);
								Notifications.CancelNotification(
										Language.Get("ITEM_DELIVERED", "LocalNotifications")
												+ ": " + storeItem.ItemName);
							}

							var purchasedItem = FindItem(storeItem.Id, InventoryBag);
							if (purchasedItem != null) {
								purchasedItem.TimeToDeliverItem = setDate;
							}
						}
					}
				}
			}

			if (completedAction != null) {
				completedAction(storeItem, cutDeliveryTimeResult);
			}
		}

		public void UseItem(StoreItem storeItem, Action<StoreItem, bool> completedAction) {
			UseItem(storeItem, 1, completedAction);
		}

		/// <summary>
		/// Only SingleStoreItem instances can be used; any other type, including null, reports
		/// false without calling the abstract UseItem.
		/// </summary>
		public void UseItem(StoreItem storeItem, int quantity, Action<StoreItem, bool> completedAction) {
			var singleItem = storeItem as SingleStoreItem;

			if (singleItem == null) {
				if (completedAction != null) {
					completedAction(storeItem, false);
				}
				return;
			}

			var result = UseItem(singleItem.ContainedItem, quantity);

			if (completedAction != null) {
				completedAction(storeItem, result);
			}
		}

		public void UnUseItem(StoreItem storeItem, Action<StoreItem, bool> completedAction) {
			UnUseItem(storeItem, 1, completedAction);
		}

		public void UnUseItem(StoreItem storeItem, int quantity, Action<StoreItem, bool> completedAction) {
			var storeSingleItem = storeItem as SingleStoreItem;

			if (storeSingleItem == null) {
				if (completedAction != null) {
					completedAction(storeItem, false);
				}
				return;
			}

			var result = UnUseItem(storeSingleItem.ContainedItem, quantity);

			if (completedAction != null) {
				completedAction(storeItem, result);
			}
		}

		protected abstract bool UseItem(IItem item, int quantity);

		protected abstract bool UnUseItem(IItem item, int quantity);

		protected virtual bool PlayerHasEnoughResource(StoreItem storeItem, int currencyType, int quantity,
			bool cutDeliveryTime) {
			var result = false;

			// A currency type of 0 means the item's own price type is used.
			var currencyTypeIndex = currencyType != 0 ? currencyType : storeItem.Price.Type;

			var itemCurrency = CurrencyBag.FindResourceByCurrencyTypeId(currencyTypeIndex);

			if (itemCurrency == null) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning(string.Format("Couldn't find resource with ID {0}", currencyTypeIndex));
				}
				return result;
			}

			// A speed-up check ignores quantity and price, while a purchase needs price times
			// quantity; for example, 25 units times 2 needs at least 50.
			var totalCirrencyUnits = cutDeliveryTime
				? StoreTimePriceManager.HardCurrencyValueDeliverFastStoreItem(storeItem)
				: storeItem.Price.CurrencyUnits*quantity;
			result = itemCurrency.Quantity >= totalCirrencyUnits;
			return result;
		}

		/// <summary>
		/// Returns the first inventory entry whose ItemId compares equal to itemId, or null when
		/// the bag, its inventory or the id is missing or empty.
		/// </summary>
		protected static ItemQuantityPair FindItem(string itemId, IInventoryBag inventoryBag) {
			ItemQuantityPair result = null;

			if (inventoryBag != null && !string.IsNullOrEmpty(itemId) && inventoryBag.Inventory != null) {
				result =
					inventoryBag.Inventory.FirstOrDefault(inventoryItem => string.Compare(inventoryItem.ItemId, itemId) == 0);
			}

			return result;
		}

		protected virtual bool AddStoreItemInventory(StoreItem storeItem, int quantity) {
			var result = false;

			if (InventoryBag != null && storeItem != null && storeItem.ContainedItems != null &&
			    storeItem.ContainedItems.Length > 0) {
				var purchasedItemPair = FindItem(storeItem.Id, InventoryBag);

				// A first purchase creates an entry at quantity 0 that carries the purchase time,
				// so the clamp below sets its count.
				if (purchasedItemPair == null) {
					purchasedItemPair = new ItemQuantityPair {
						ItemId = storeItem.Id, Quantity = 0,
						PurchasedTime = storeItem.PurchasedTime
					};

					InventoryBag.Inventory.Add(purchasedItemPair);
				}

				purchasedItemPair.Quantity = Mathf.Clamp(
						purchasedItemPair.Quantity + quantity, 0, AllowedMaxQuantity);

				// Each contained item is granted once with count 1, whatever the purchased
				// quantity, and the overall result reflects only this step.
				result = AddStoreItemContainedItemsInventory(storeItem.ContainedItems, InventoryBag);
			}

			return result;
		}

		protected virtual bool AddStoreItemContainedItemsInventory(IItem[] containedItems, IInventoryBag inventoryBag) {
			var result = false;

			if (containedItems != null && inventoryBag != null && containedItems.Length > 0) {
				for (var i = 0; i < containedItems.Length; i++) {
					inventoryBag.AddItem(containedItems[i], 1);
				}

				result = true;
			}

			return result;
		}

		/// <summary>
		/// Returns a new list with held items at nonzero quantity first, after refreshing their
		/// purchase data, then items that are absent or at zero; each group keeps its input order.
		/// With no inventory bag, the list is empty.
		/// </summary>
		protected virtual IList<StoreItem> SortUpdateItemsWithInventory(IList<StoreItem> storeItems) {
			var result = new List<StoreItem>();
			var itemPairExisted = new List<StoreItem>();
			var itemPairDontExist = new List<StoreItem>();

			if (InventoryBag != null && storeItems != null) {
				ItemQuantityPair itemPair = null;

				for (var i = 0; i < storeItems.Count; i++) {
					itemPair = FindItem(storeItems[i].Id, InventoryBag);

					if (itemPair == null) {
						itemPairDontExist.Add(storeItems[i]);
					} else {
						if (itemPair.Quantity == 0) {
							itemPairDontExist.Add(storeItems[i]);
						} else {
							itemPairExisted.Add(RecalculatePurchaseData(itemPair, storeItems[i]));
						}
					}
				}
			}

			result.AddRange(itemPairExisted);
			result.AddRange(itemPairDontExist);

			return result;
		}

		protected virtual StoreItem RecalculatePurchaseData(ItemQuantityPair inventoryItem, StoreItem storeOriginalItem) {
			if (storeOriginalItem != null && inventoryItem != null) {
				// Keeps the later of the two purchase times and copies a stored delivery time only
				// when one was set above DateTime.MinValue, then recomputes delivery from these
				// values.
				if (storeOriginalItem.PurchasedTime < inventoryItem.PurchasedTime) {
					storeOriginalItem.PurchasedTime = inventoryItem.PurchasedTime;
				}

				if (inventoryItem.TimeToDeliverItem > DateTime.MinValue) {
					storeOriginalItem.TimeToDeliverItem = inventoryItem.TimeToDeliverItem;
				}

				storeOriginalItem.RecalculateDeliveryDate();
			}

			return storeOriginalItem;
		}
	}
}
