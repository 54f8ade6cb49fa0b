using System;
using System.Collections.Generic;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.Store.Controllers
{
    /// <summary>
    /// Base class for the platform-specific store implementations.
    /// </summary>
    public abstract class VirtualStoreManagerBase
    {
        /// <summary>
        /// Null means product data was never requested; an empty list means it was requested but
        /// nothing came back. Availability checks refetch in both cases.
        /// </summary>
        private List<VirtualStoreItemData> storeItemsDataCache;
        private List<string> iapProductsIdsList = new List<string>();

        /// <summary>
        /// The last purchase receipt.
        /// </summary>
        private VirtualStorePurchaseReceipt lastPurchasedReceipt;

        /// <summary>
        /// True if there is a pending purchase to be confirmed.
        /// </summary>
        private bool purchaseStarted = false;

        #region Properties

        public List<VirtualStoreItemData> StoreItemsDataCache
        {
            get { return storeItemsDataCache; }
            set { storeItemsDataCache = value; }
        }

        public List<string> IapProductsIdsList
        {
            get { return iapProductsIdsList; }
            protected set { iapProductsIdsList = value; }
        }

        public VirtualStorePurchaseReceipt LastPurchasedReceipt
        {
            get { return lastPurchasedReceipt; }
            protected set { lastPurchasedReceipt = value; }
        }

        public bool PurchaseStarted
        {
            get { return purchaseStarted; }
            protected set { purchaseStarted = value; }
        }

        /// <summary>
        /// When true, every purchase reports failure before any billing call and without setting
        /// PurchaseStarted.
        /// </summary>
        protected virtual bool SimulateFailedPurchase
        {
            get { return false; }
        }

        protected abstract string VirtualStoreBuildIapIdPrefix { get; }

        protected virtual string VirtualStoreBuildIapSeparator
        {
            get { return "."; }
        }

        protected virtual string[] IapProductsIds
        {
            // Builds a fresh array on each read, so changing it never alters the list.
            get { return IapProductsIdsList.ToArray(); }
        }

        protected abstract bool AutoConfirmPurchases { get; set; }

        #endregion
        
        /// <summary>
        /// Purchases a product asynchronously.
        /// </summary>
        /// <param name="itemToPurchase">Store item to purchase.</param>
        /// <param name="actionResult">Action to execute after operation
        /// completes. Bool argument is set to true if operation succeeds, false
        /// otherwise.</param>
        public void PurchaseProductAsync(VirtualStoreItemBase itemToPurchase, Action<VirtualStoreItemBase, bool> actionResult)
        {
            // Computed before the early exits, so a null item throws here even when the purchase
            // would be rejected.
            string fullIapId = GetFullIapItemId(itemToPurchase.IapItemId);

            // The simulated failure is checked before the pending-purchase guard, so it wins even
            // while a purchase is running.
            if (SimulateFailedPurchase)
            {
                Debug.LogWarning("VirtualStoreManagerBase.PurchaseProductAsync(): " +
                                    "Simulated purchase failure.");
                if (actionResult != null)
                {
                    actionResult(itemToPurchase, false);
                }
                return;
            }
            if (this.PurchaseStarted)
            {
                Debug.LogWarning("VirtualStoreManagerBase.PurchaseProductAsync(): " +
                    "There is a pending purchase in progress.");
                if (actionResult != null)
                {
                    actionResult(itemToPurchase, false);
                }
                return;
            }
            // Set before the async chain so a second call arriving before the callbacks fire is
            // rejected.
            this.PurchaseStarted = true;
            //Check if the product is available
            RequestProductAvailabilityAsync(fullIapId, productAvailable =>
            {
                if (productAvailable)
                {
                    Debug.Log(string.Format("Requested product is available: {0}. Proceeding with purchase.",
                        fullIapId));
                    //Buy the product
                    OrderPurchaseAsync(fullIapId,
                        purchaseReceipt =>
                        {
                            // The order matters: availability, then order, then validation. The
                            // flag is cleared and billing closed only after validation returns, so
                            // if OrderPurchaseAsync never calls back, PurchaseStarted stays true.
                            ValidatePurchaseReceiptAsync(purchaseReceipt, purchaseValid =>
                            {
                                this.PurchaseStarted = false;
                                CloseBillingService();
                                if (actionResult != null)
                                {
                                    actionResult(itemToPurchase, purchaseValid);
                                }
                            });
                        });
                }
                else
                {
                    // Cleared before the callback so actionResult can start another purchase
                    // straight away.
                    this.PurchaseStarted = false;
                    Debug.Log(string.Format("Requested product is not available: {0}", fullIapId));
                    CloseBillingService();
                    if (actionResult != null)
                    {
                        actionResult(itemToPurchase, false);
                    }
                }
            });
        }

        /// <summary>
        /// Retrieves all products from store asynchronously.
        /// </summary>
        /// <param name="actionResult">Action to execute after operation
        /// completes.</param>
        public void LoadStoreItemsDataAsync(Action actionResult)
        {
            RequestProductDataAsync(IapProductsIds, retrievedItems =>
            {
                // A failed fetch (null) is stored as an empty list, so the next availability check
                // fetches again instead of reusing failure.
                this.storeItemsDataCache = retrievedItems != null ? retrievedItems : new List<VirtualStoreItemData>();
                if (actionResult != null)
                {
                    actionResult();
                }
            });
        }

        /// <summary>
        /// Formats the full store item ID based on the VirtualStoreBuildIapIdPrefix property.
        /// </summary>
        public string GetFullIapItemId(string iapItemId)
        {
            // The separator sits between prefix and id only when a prefix exists. Example: prefix
            // "com.game" and id "gems" give "com.game.gems"; an empty prefix gives "gems".
            string iapId = string.Format("{0}{2}{1}",
                VirtualStoreBuildIapIdPrefix,
                iapItemId,
                !string.IsNullOrEmpty(VirtualStoreBuildIapIdPrefix) ? VirtualStoreBuildIapSeparator : string.Empty);

            return iapId;
        }

        /// <summary>
        /// Restores non-consumable purchases of the current user.
        /// </summary>
        /// <param name="actionResult">Action executed after operation
        /// completes.</param>
        public abstract void RestorePurchases(Action<string> actionResult);

        protected abstract void CloseBillingService();

        /// <summary>
        /// Checks if the requested product is available for purchase.
        /// </summary>
        /// <param name="iapProductId">Product IAP ID.</param>
        /// <param name="actionResult">Action executed after operation
        /// completes. Bool argument is set to true if operation succeeds, false
        /// otherwise.</param>
        protected virtual void RequestProductAvailabilityAsync(string iapProductId, Action<bool> actionResult)
        {
            // Captured by the lambda below so the async branch can set it.
            bool operationCompleted = false;

            //Check if there's no cache of store items or
            //the cache was created without data
            if (this.StoreItemsDataCache == null ||
                (!(this.StoreItemsDataCache == null) && this.StoreItemsDataCache.Count <= 0))
            {
                // This refreshes the shared cache as a side effect. A null result leaves the cache
                // unchanged and reports the product unavailable.
                RequestProductDataAsync(IapProductsIds, requestActionResult =>
                {
                    if (requestActionResult != null)
                    {
                        this.StoreItemsDataCache = requestActionResult;
                        for (int i = 0; i < requestActionResult.Count; i++)
                        {
                            Debug.Log(string.Format("Comparing retrieved ID {0} and requested ID {1}",
                                requestActionResult[i].IapId, iapProductId));
                            // Ids must match the full prefixed form exactly, since the comparison
                            // is case-sensitive.
                            if (requestActionResult[i].IapId == iapProductId)
                            {
                                Debug.Log("<color=magenta>Operation finished successfully</color>");
                                operationCompleted = true;
                                break;
                            }
                        }
                    }
                    if (actionResult != null)
                    {
                        actionResult(operationCompleted);
                    }
                });
            }
            else
            {
                // A warm cache is trusted without refetching, so products removed from the store
                // still pass here until the cache is cleared.
                for (int i = 0; i < StoreItemsDataCache.Count; i++)
                {
                    if (this.StoreItemsDataCache[i].IapId == iapProductId)
                    {
                        operationCompleted = true;
                        break;
                    }
                }
                if (actionResult != null)
                {
                    actionResult(operationCompleted);
                }
            }
        }

        /// <summary>
        /// Purchases the requested product.
        /// </summary>
        /// <param name="iapProductId">Product IAP ID.</param>
        /// <param name="actionResult">Action executed after operation
        /// completes.</param>
        private void OrderPurchaseAsync(string iapProductId, Action<VirtualStorePurchaseReceipt> actionResult)
        {
            // Purchases through this base always request a quantity of one.
            OrderPurchaseAsync(iapProductId, 1, actionResult);
        }

        /// <summary>
        /// Purchases the requested product.
        /// </summary>
        /// <param name="iapProductId">Product IAP ID.</param>
        /// <param name="quantity">Product quantity.</param>
        /// <param name="actionResult">Action executed after operation
        /// completes.</param>
        protected abstract void OrderPurchaseAsync(string iapProductId, int quantity, Action<VirtualStorePurchaseReceipt> actionResult);

        /// <summary>
        /// Retrieves information for a set of products.
        /// </summary>
        /// <param name="iapProductsIds">Array of Iaps IDs.</param>
        /// <param name="actionResult">Action executed after operation
        /// completes. The list argument is set to null if the
        /// operation fails.</param>
        protected abstract void RequestProductDataAsync(string[] iapProductsIds, Action<List<VirtualStoreItemData>> actionResult);

        /// <summary>
        /// Validates the purchase receipt.
        /// </summary>
        /// <param name="receipt">Receipt to be validated.</param>
        /// <param name="actionResult">Action executed after operation
        /// completes. Boolean argument is set to true if operation succeeds,
        /// false otherwise.</param>
        protected abstract void ValidatePurchaseReceiptAsync(VirtualStorePurchaseReceipt receipt, Action<bool> actionResult);
    }
}
