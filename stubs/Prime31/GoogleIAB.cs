// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB): the billing service answers,
// but nothing is ever paid. A purchase request ends in purchaseFailedEvent (cancelled) unless a
// test has queued a successful purchase for that sku with QueuePurchaseForTests, which also lists
// the product (its store listing, given by the test); no other product is listed. Answers come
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
        static readonly List<GoogleSkuInfo> listed = new List<GoogleSkuInfo>();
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
        /// purchase succeed. With a price, the product is listed from now on as the store lists it
        /// (a price such as "$0.99", its currency code, a title such as "100 gems (App name)").
        /// </summary>
        public static void QueuePurchaseForTests(string sku, string price = null, string priceCurrencyCode = null, string title = null)
        {
            queuedTestPurchases.Add(sku);
            if (price != null)
            {
                listed.Add(new GoogleSkuInfo(sku, title, price, priceCurrencyCode));
            }
        }

        /// <summary>For tests only: forgets queued and owned purchases, listings and the recorded requests.</summary>
        public static void ResetForTests()
        {
            queuedTestPurchases.Clear();
            owned.Clear();
            listed.Clear();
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
            List<GoogleSkuInfo> details = listed.FindAll(info => System.Array.IndexOf(skus, info.productId) >= 0);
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
