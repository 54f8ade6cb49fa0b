using Prime31;
using QuaraVio.NitroChimpWT.Adapters.Dummy;
using QuaraVio.NitroChimpWT.Adapters.Store;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>S2: the test store that stands for the platform billing in the editor.</summary>
    public class StoreScreensBillingTests
    {
        [Fact]
        public void TheDummyStoreListsEveryProductItIsAskedForAndPaysAtOnce()
        {
            StoreScene.Start();
            var dummy = new VirtualStoreDummy();
            // The full id is what the cache reports back, so the cache assertion compares against
            // it rather than the short key.
            string gemsPack = dummy.GetFullIapItemId("gems_100");
            dummy.IapProductsIdsList.Add(gemsPack);
            bool? paid = null;

            dummy.PurchaseProductAsync(new VirtualStoreItem { IapItemId = "gems_100", IsConsumable = true }, (item, result) => paid = result);
            UnityEngine.EngineLoop.Run(10);

            Assert.True(paid);
            Assert.Equal(gemsPack, dummy.StoreItemsDataCache[0].IapId);
            Assert.Equal("3,000", dummy.StoreItemsDataCache[0].Price);
            Assert.Empty(GoogleIAB.PurchaseRequests);
        }
    }
}
