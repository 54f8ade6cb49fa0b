// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB): the billing service answers,
// but nothing is ever paid. A purchase request ends in purchaseFailedEvent (cancelled) unless a
// test has queued a successful purchase for that sku with QueuePurchaseForTests. Answers come
// through GoogleIABManager's events on the next frame.
using System.Collections.Generic;
using NativeCallbacks;

namespace Prime31
{
    public static class GoogleIAB
    {
        /// <summary>Google's response code for a purchase the user cancelled.</summary>
        public const int UserCancelledResponse = 1;

        static readonly List<string> queuedTestPurchases = new List<string>();
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
        static int orderCount;

        /// <summary>The skus the game asked to buy, in order.</summary>
        public static readonly List<string> PurchaseRequests = new List<string>();

        /// <summary>Purchases made and not consumed yet (only ever those a test queued).</summary>
        public static IList<GooglePurchase> OwnedPurchases
        {
            get { return owned.AsReadOnly(); }
        }

        /// <summary>
        /// For tests only: the next purchase request for this sku succeeds. Nothing else can make a
        /// purchase succeed.
        /// </summary>
        public static void QueuePurchaseForTests(string sku)
        {
            queuedTestPurchases.Add(sku);
        }

        /// <summary>For tests only: forgets queued and owned purchases and the recorded requests.</summary>
        public static void ResetForTests()
        {
            queuedTestPurchases.Clear();
            owned.Clear();
            PurchaseRequests.Clear();
        }

        public static void init(string publicKey)
        {
            NativeCallbackQueue.Post(GoogleIABManager.RaiseBillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            if (skus == null || skus.Length == 0)
            {
                NativeCallbackQueue.Post(() => GoogleIABManager.RaiseQueryInventoryFailed("No skus were given"));
                return;
            }
            List<GooglePurchase> found = new List<GooglePurchase>();
            foreach (GooglePurchase purchase in owned)
            {
                if (System.Array.IndexOf(skus, purchase.productId) >= 0)
                {
                    found.Add(purchase);
                }
            }
            // No store listing is reachable from here, so no sku details come back.
            List<GoogleSkuInfo> details = new List<GoogleSkuInfo>();
            NativeCallbackQueue.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(found, details));
        }

        public static void purchaseProduct(string sku)
        {
            PurchaseRequests.Add(sku);
            if (queuedTestPurchases.Remove(sku))
            {
                orderCount++;
                GooglePurchase purchase = new GooglePurchase(sku, "TEST." + orderCount);
                owned.Add(purchase);
                NativeCallbackQueue.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
            }
            else
            {
                NativeCallbackQueue.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase cancelled: nothing was paid for " + sku, UserCancelledResponse));
            }
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                NativeCallbackQueue.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
                return;
            }
            owned.Remove(purchase);
            NativeCallbackQueue.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
        }
    }
}
