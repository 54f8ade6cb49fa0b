using System.Collections.Generic;
using Prime31;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Dummy;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>S2: real-money products bought through the platform billing.</summary>
    public class StoreScreensBillingTests
    {
        const string GemsPack = "gems_100";

        readonly VirtualStoreManagerBase googlePlay;
        readonly VirtualStoreItem gems = new VirtualStoreItem { IapItemId = GemsPack, IsConsumable = true };
        bool? paid;

        public StoreScreensBillingTests()
        {
            StoreScene.Start();
            googlePlay = Quavarel.Resolve<VirtualStoreManagerBase>();
            googlePlay.IapProductsIdsList.Add(googlePlay.GetFullIapItemId(GemsPack));
        }

        void Purchase(VirtualStoreManagerBase store)
        {
            store.PurchaseProductAsync(gems, (item, result) => paid = result);
            EngineLoop.Run(10);
        }

        /// <summary>The store listing, which the billing stand-in cannot reach, as Google Play gives it.</summary>
        void ListGemsPack()
        {
            googlePlay.StoreItemsDataCache = new List<VirtualStoreItemData>
            {
                new VirtualStoreItemData("supernitrochimp_gems_100", "0.99", "USD", "100 gems")
            };
        }

        [Fact]
        public void S2_APaidProductIsOrderedFromGooglePlayConsumedAndReported()
        {
            ListGemsPack();
            GoogleIAB.QueuePurchaseForTests("supernitrochimp_gems_100");

            Purchase(googlePlay);

            Assert.True(paid);
            Assert.Equal(new[] { "supernitrochimp_gems_100" }, GoogleIAB.PurchaseRequests);
            Assert.Empty(GoogleIAB.OwnedPurchases);
            Assert.StartsWith("TEST.", googlePlay.LastPurchasedReceipt.ReceiptId);
            Assert.False(googlePlay.PurchaseStarted);
        }

        [Fact]
        public void AnUnlistedOrUnpaidProductFailsAndFreesTheStoreForTheNextPurchase()
        {
            Purchase(googlePlay);
            Assert.False(paid);
            Assert.Empty(GoogleIAB.PurchaseRequests);
            Assert.Empty(googlePlay.StoreItemsDataCache);

            ListGemsPack();
            paid = null;
            Purchase(googlePlay);
            Assert.False(paid);
            Assert.Equal(new[] { "supernitrochimp_gems_100" }, GoogleIAB.PurchaseRequests);
            Assert.False(googlePlay.PurchaseStarted);
        }

        [Fact]
        public void TheDummyStoreListsEveryProductItIsAskedForAndPaysAtOnce()
        {
            var dummy = new VirtualStoreDummy();
            dummy.IapProductsIdsList.Add(dummy.GetFullIapItemId(GemsPack));

            Purchase(dummy);

            Assert.True(paid);
            Assert.Equal("com.c2.nitrowt.dummystore.gems_100", dummy.StoreItemsDataCache[0].IapId);
            Assert.Equal("3,000", dummy.StoreItemsDataCache[0].Price);
            Assert.Empty(GoogleIAB.PurchaseRequests);
        }
    }
}
