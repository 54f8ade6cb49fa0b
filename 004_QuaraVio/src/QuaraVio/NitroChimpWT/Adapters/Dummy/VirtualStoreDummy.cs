/*
 * Stands in for a real billing store. Purchases return a receipt with a fresh GUID at once,
 * validation accepts any receipt whose data is non-empty, and restore yields a single product id.
 * Product data is handed back through a timer callback, with the same parsed price string on every
 * item. Only the product request goes through the timer; the other operations invoke their
 * callbacks before returning.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Dummy
{
    [AddComponentMenu("NitroChimpWT/Virtual Store/Dummy Virtual Store")]
    public class VirtualStoreDummy : VirtualStoreCommons
    {
        #region Fields

        private bool billingServiceEnabled;
        private bool autoConfirmPurchaseValidation;
        private TimeEvent timeoutDelay;
        private TimeEvent initServiceDelay;
        private TimeEvent requestProductsDelay;
        private TimeEvent purchaseProductsDelay;
        private TimeEvent validatePurchaseDelay;
        #endregion

        #region Properties

        /// <summary>
        /// Always returns true: a false field, including one cleared by CloseBillingService, is set
        /// back to true before it is returned.
        /// </summary>
        public bool BillingServiceEnabled
        {
            get
            {
                if (!this.billingServiceEnabled)
                {
                    this.billingServiceEnabled = true;
                }
                return this.billingServiceEnabled;
            }
        }

        protected override string VirtualStoreBuildIapIdPrefix
        {
            get { return "com.c2.nitrowt.dummystore"; }
        }

        protected override bool AutoConfirmPurchases
        {
            get { return this.autoConfirmPurchaseValidation; }
            set { this.autoConfirmPurchaseValidation = value; }
        }
        #endregion

        #region virtual store implementation

        public override void RestorePurchases(Action<string> actionResult)
        {
            // "bundle_1" is added only when the list is empty, so repeated restores add no
            // duplicates; the callback always reports success.
            if (this.RestorableProductIds == null)
            {
                this.RestorableProductIds = new List<string>();
            }

            if (this.RestorableProductIds.Count == 0)
            {
                this.RestorableProductIds.Add("bundle_1");
            }

            if (actionResult != null)
            {
                actionResult("Restore purchases succeeded");
            }
        }

        protected override void CloseBillingService()
        {
            this.billingServiceEnabled = false;
        }

        protected override void OrderPurchaseAsync(string iapProductId, int quantity, Action<VirtualStorePurchaseReceipt> actionResult)
        {
            // A new GUID per call gives each dummy receipt distinct data.
            VirtualStorePurchaseReceipt receiptData = new VirtualStorePurchaseReceipt("0", Guid.NewGuid().ToString());
            C2gs.Log("Purchased product. Proceeding with validation");

            if (actionResult != null)
            {
                actionResult(receiptData);
            }
        }

        protected override void RequestProductDataAsync(string[] iapProductsIds, Action<List<VirtualStoreItemData>> actionResult)
        {
            // The handle is kept so the callback can stop its own time event once it has run.
            this.requestProductsDelay = C2gs.Timer.ScheduleTimeEvent(() =>
            {
                List<VirtualStoreItemData> virtualStoreItemDatas = new List<VirtualStoreItemData>();
                // Because BillingServiceEnabled is always true, only a null id array yields an
                // empty list.
                if (this.BillingServiceEnabled && iapProductsIds != null)
                {
                    for (int i = 0; i < iapProductsIds.Length; i++)
                    {
                        // Regex.Split keeps captured groups, so "COP3,000" splits into "COP",
                        // "3,000", "," and an empty tail; element 1, "3,000", becomes the price
                        // string for every item whatever its id.
                        Regex regex = new Regex(@"(\d+(\.|\,)\d+)$");
                        string price = string.Empty;
                        string[] mySplit = regex.Split("USD99.99", 2);
                        string[] mySplitWon = regex.Split("¥99.99", 2);
                        string[] mySplitCOP = regex.Split("COP3,000", 2);
                        if (mySplitCOP.Length > 1)
                        {
                            var s = mySplitCOP[1];
                            if (!string.IsNullOrEmpty(s))
                            {
                                price = s;
                            }
                        }
                        C2gs.Log(
                            string.Format("Omega: Creating new virtual store item data element from found retrieved id: {0}", iapProductsIds[i]));
                        VirtualStoreItemData item = new VirtualStoreItemData(iapProductsIds[i], price, "USD", String.Empty);
                        virtualStoreItemDatas.Add(item);
                    }
                }
                C2gs.Timer.StopTimeEvent(this.requestProductsDelay);
                C2gs.Timer.StopTimeEvent(this.timeoutDelay);
                if (actionResult != null)
                {
                    actionResult(virtualStoreItemDatas);
                }
            }, this.ResolveServerDelayDummy());
        }

        protected override void ValidatePurchaseReceiptAsync(VirtualStorePurchaseReceipt receipt, Action<bool> actionResult)
        {
            // Only the presence of receipt data is checked; its content is never inspected.
            var resultIsValid = !string.IsNullOrEmpty(receipt.ReceiptData);
            C2gs.Log(string.Format("Validating purchase receipt with data: {0}", receipt.ReceiptData));
            if (actionResult != null)
            {
                actionResult(resultIsValid);
            }
        }

        /// <summary>
        /// Zero delay, so the product-data callback is scheduled with no wait.
        /// </summary>
        private float ResolveServerDelayDummy()
        {
            return 0.0f;
        }

        #endregion
    }
}
