/*
 * Prices instant delivery of a pending store item in hard currency at one unit per six minutes
 * remaining, never below one.
 */
using System;
using QuaraVio.Store.StoreEntities;

namespace QuaraVio.Store.Controllers {
	public abstract class StoreTimePriceManagerBase {
		public abstract int HardCurrencyType { get; }

		public virtual float HardCurrencyValueDeliverFastStoreItem(StoreItem storeItem) {
			var delta = 1f;

			if (storeItem != null && storeItem.IsItemPurchasedNotDelivered) {
				delta = Convert.ToSingle(Math.Abs(storeItem.TimeToDeliverTime.TotalMinutes)) * (1/6f);
			}

			return delta >= 1 ? delta : 1;
		}
	}
}
