/*
 * Drives the store's paid packs and outside rewards through the game's controllers, against test
 * doubles of Google billing, push, video ads and the offer wall. The paid-pack class goes online
 * in its constructor, looks up the shipped gems pack and bundle, and queues one test purchase per
 * case. Only a queued SKU is paid, so any extra purchase is expected to fail. The reward class
 * places the ads and reward-effect prefabs as the scene starts. It then checks that gems land in
 * hard currency and that the reward panel's FSM receives its events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Heyzap;
using Prime31;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Tests.Core;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// S2 and the store's paid packs: a gems pack and a bundle bought through Google Play, the
    /// bundle from its preview panel.
    /// </summary>
    public class StoreScreensPaidPackTests : IDisposable
    {
        readonly ProfileManager profiles;
        /// <summary>
        /// The store resolved for VirtualStoreManagerBase; QueuePurchase builds SKUs with it so
        /// that the queued ids and the requested ids match.
        /// </summary>
        readonly VirtualStoreManagerBase googlePlay;
        readonly StoreViewModel viewModel;
        readonly StoreItem gemsPack;
        readonly StoreItem bundle;

        public StoreScreensPaidPackTests()
        {
            StoreScene.Start();
            // The billing queries in these tests expect a network. Dispose sets reachability back
            // to not reachable, since this property is static and shared with later tests in the
            // run.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            profiles = Quavarel.Resolve<ProfileManager>();
            googlePlay = Quavarel.Resolve<VirtualStoreManagerBase>();
            gemsPack = ShippedPack("gems_100");
            bundle = ShippedPack("bundle_starter");
            viewModel = new GameObject("StoreViewModel").AddComponent<StoreViewModel>();
        }

        /// <summary>A paid pack of the catalogue the game ships.</summary>
        static StoreItem ShippedPack(string key)
        {
            IList<StoreItem> packs = null;
            // The lambda must run before GetStoreItemsAsync returns; if the repository completed
            // later, packs would still be null and Single would throw.
            new StoreInAppPurchasesRepository().GetStoreItemsAsync(items => packs = items);
            // Single throws if the key is missing or listed twice, so a catalogue change fails
            // here rather than in an assertion.
            return packs.Single(pack => pack.Key == key);
        }

        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }

        /// <summary>A test-queued purchase of the pack, with its listing as Google Play writes it.</summary>
        string QueuePurchase(StoreItem pack, string title)
        {
            // The SKU is the first contained item's IAP id made full by the store, the same form
            // PurchaseProductAsync requests; a pack whose first item is not a VirtualStoreItem
            // throws on the cast.
            string sku = googlePlay.GetFullIapItemId(((VirtualStoreItem)pack.ContainedItems[0]).IapItemId);
            // The title carries the app name in parentheses; S2 expects the view model to report
            // it without that suffix, and the price as currency code plus amount, USD 4.99.
            GoogleIAB.QueuePurchaseForTests(sku, "$4.99", "USD", title + " (Test App)");
            return sku;
        }

        [Fact]
        public void S2_GemsArePaidThroughGooglePlayAtTheListingTheGameQueriedAndAnUnqueuedPackStaysUnpaid()
        {
            // Only the gems SKU is queued, which is why the later bundle purchase is expected to
            // be refused.
            string sku = QueuePurchase(gemsPack, "100 gems");

            // Ten frames let the listing's price query finish before the price and name are read.
            viewModel.LoadStoreItemsFilteredByCategory(StoreCategory.InAppPurchase);
            EngineLoop.Run(10);
            Assert.Equal(new[] { gemsPack }, viewModel.StoreItems);
            Assert.Equal("USD 4.99", viewModel.RetrieveIAPPrice("gems_100"));
            Assert.Equal("100 gems", viewModel.RetrieveIAPItemName("gems_100"));

            var paid = new List<bool>();
            // Each purchase runs its frames before the next starts, so the callbacks land in call
            // order: the gems pack first, then the bundle.
            googlePlay.PurchaseProductAsync(gemsPack.ContainedItems[0] as VirtualStoreItem, (item, result) => paid.Add(result));
            EngineLoop.Run(10);
            googlePlay.PurchaseProductAsync(bundle.ContainedItems[0] as VirtualStoreItem, (item, result) => paid.Add(result));
            EngineLoop.Run(10);

            Assert.Equal(new[] { true, false }, paid);
            // Only the queued gems SKU is recorded as a request; the unqueued bundle adds none.
            Assert.Equal(new[] { sku }, GoogleIAB.PurchaseRequests);
            Assert.Empty(GoogleIAB.OwnedPurchases);
            // The receipt kept is the test billing's, from the paid gems, and PurchaseStarted is
            // back to false so another purchase could begin.
            Assert.StartsWith("TEST.", googlePlay.LastPurchasedReceipt.ReceiptId);
            Assert.False(googlePlay.PurchaseStarted);
        }

        [Fact]
        public void TheBundlePreviewReportsAPaidPurchaseWithItsCardsAndAnUnpaidOneAsFailed()
        {
            // One queued purchase: the first PurchaseItem is paid and the second finds nothing
            // queued and fails.
            QueuePurchase(bundle, "Starter bundle");

            // The IAP store panel with its bundle tab, one row and the bundle preview, as its prefab holds them.
            var panel = new GameObject("IAPStore");
            // Unity defers Awake and OnEnable on an inactive object until it is activated, so the
            // panel stays off while the fields its components read are wired, and starts at
            // SetActive(true) below.
            panel.SetActive(false);
            var iapStore = panel.AddComponent<IAPStoreIntegration>();
            iapStore.IAPStoreFSM = panel.AddComponent<PlayMakerFSM>();
            var bundleTab = new GameObject("BundleTab").AddComponent<Toggle>();
            // Off first, so switching it on later is a change that selects the bundle list.
            bundleTab.isOn = false;
            Inspector.Set(iapStore, "bundleListButton", bundleTab);
            var rowObject = new GameObject("BundleRow");
            // The row and preview sit under the panel so that they activate with it.
            rowObject.transform.parent = panel.transform;
            rowObject.AddComponent<RectTransform>();
            var row = rowObject.AddComponent<StoreListItem>();
            row.itemFSM = rowObject.AddComponent<PlayMakerFSM>();
            var previewObject = new GameObject("BundlePreview");
            previewObject.transform.parent = panel.transform;
            var preview = previewObject.AddComponent<StoreBundlePreviewIntegration>();
            var previewFsm = previewObject.AddComponent<PlayMakerFSM>();
            var cards = previewObject.AddComponent<StoreBundlePreviewList>();
            Inspector.Set(preview, "mainFSM", previewFsm);
            Inspector.Set(preview, "previewElementList", cards);
            panel.SetActive(true);
            EngineLoop.Run(10);

            // Selecting the bundle tab and running frames lists the bundles; SetItem(0) binds the
            // row to the first one listed, and ShowBundleContents fills the preview FSM with its
            // price.
            bundleTab.isOn = true;
            EngineLoop.Run(10);
            row.SetItem(0);
            row.ShowBundleContents();
            Assert.Equal("USD 4.99", previewFsm.FsmVariables.GetFsmString("iapPrice").Value);

            preview.PurchaseItem();
            EngineLoop.Run(10);
            // A deferred LINQ query: it is evaluated again at the later assertion, so that check
            // sees the events from both purchases.
            var purchaseEvents = iapStore.IAPStoreFSM.Fsm.ReceivedEvents.Where(name => name.StartsWith("IAPPurchase"));
            Assert.Equal(new[] { "IAPPurchaseRequestStarted" }, purchaseEvents);
            Assert.Equal("BringIn", previewFsm.Fsm.ReceivedEvents.Last());
            Assert.True(previewFsm.FsmVariables.GetFsmBool("animateCards").Value);
            // The bundle's coins, and its bike and cap, now the player's.
            Assert.Equal(new[] { "SoftCurrency" }, cards.ItemList.Select(card => card.CurrencyId));
            Assert.Equal(500f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal(500, iapStore.IAPStoreFSM.FsmVariables.GetFsmInt("LastIAPQuantity").Value);
            Assert.NotNull(profiles.GetVehicleById("desert_racer"));

            // Nothing queued is left, so this purchase is expected to start and then fail, leaving
            // the 500 coins as they were.
            preview.PurchaseItem();
            EngineLoop.Run(10);
            Assert.Equal(new[] { "IAPPurchaseRequestStarted", "IAPPurchaseRequestStarted", "IAPPurchaseFail" }, purchaseEvents);
            Assert.Equal(500f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
        }

        [Fact]
        public void ABundleHoldingAnItemThePlayerOwnsPaysThatItemsPriceInItsCurrency()
        {
            QueuePurchase(bundle, "Starter bundle");
            // The IAP store lists its packs as it opens.
            viewModel.LoadStoreItemsFilteredByCategory(StoreCategory.InAppPurchase);
            EngineLoop.Run(10);
            // The player bought the bundle's cap with coins from the store.
            profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity = 150;
            StoreItem cap = Quavarel.Resolve<StoreCatalogController>().RetrieveItem("Cap", StoreCategory.CharacterGearHead);
            Quavarel.Resolve<StoreManagerBase>().BuyStoreItem(cap, (item, bought) => { });
            Assert.Equal(0f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);

            // Worked numbers: 150 coins minus the cap's 150 leaves 0; the bundle then adds its 500
            // coins and, since the cap is already owned, the cap's price of 150 in coins, giving
            // 650.
            viewModel.BuyStoreItem(bundle);
            EngineLoop.Run(10);

            // The bundle's 500 coins and the cap's 150.
            Assert.Equal(650f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
        }
    }

    /// <summary>G30 and G29: rewards that reach the player from outside the game, by push and by the offer wall.</summary>
    public class StoreScreensOutsideRewardTests
    {
        readonly PlayerResources resources;
        readonly PlayMakerFSM rewardPanel;

        public StoreScreensOutsideRewardTests()
        {
            // The callback places the ads prefabs and a reward-effect prefab with its FSM wired,
            // so RewardEffectController.Instance can be read on the next lines.
            StoreScene.Start(() =>
            {
                StoreScene.PlaceAdsPrefabs();
                StartAndDataScene.PlacedPrefab("StaticPrefabs/CustomRewardEffectController", go =>
                    go.AddComponent<RewardEffectController>().customRewardFMS = go.AddComponent<PlayMakerFSM>());
            });
            resources = Quavarel.Resolve<ProfileManager>().CurrentPlayerProfile.Resources;
            rewardPanel = RewardEffectController.Instance.customRewardFMS;
            EngineLoop.Step();
        }

        [Fact]
        public void AVideoPushBeforeAnyVideoIsLoadedRewardsOnceTheVideoIsWatchedAndALaterGemPushStillRewards()
        {
            AdsIntegration ads = AdsIntegration.Instance;

            // The push opens the game, which gains focus twice, before the ads integration has loaded any video.
            OneSignal.ReceiveNotificationForTests("Watch and win", new Dictionary<string, object> { { "OpenVideoGems", 20 } }, false);
            // Two focus broadcasts follow the push opening the game; the video is still expected
            // to be shown once, under the map video tag, and its 20 gems added once.
            EngineLoop.Broadcast("OnApplicationFocus", true);
            EngineLoop.Broadcast("OnApplicationFocus", true);
            // Sixty frames give the ads integration time to load a video and finish the watch that
            // pays the reward.
            EngineLoop.Run(60);
            Assert.Equal(new[] { ads.HEYZAP_MAP_VIDEO_TAG }, HZIncentivizedAd.ShownTags);
            Assert.Equal(20f, resources.HardCurrency.Quantity);
            // openVideo ends cleared after the reward.
            Assert.False(OneSignalController.Instance.openVideo);

            // A gem push needs no video: 5 more gems make 20 + 5 = 25.
            OneSignal.ReceiveNotificationForTests("Gems for you", new Dictionary<string, object> { { "RewardGems", 5 } }, false);
            EngineLoop.Broadcast("OnApplicationFocus", true);
            EngineLoop.Run(60);
            Assert.Equal(25f, resources.HardCurrency.Quantity);
            // One BringInInfo per rewarding push; the ads main FSM receives nothing.
            Assert.Equal(new[] { "BringInInfo", "BringInInfo" }, rewardPanel.Fsm.ReceivedEvents);
            Assert.Empty(ads.mainFSM.Fsm.ReceivedEvents);
        }

        [Fact]
        public void CurrencyEarnedOnTheOfferWallAddsGemsAndShowsTheRewardPanel()
        {
            // One frame after the earning is enough for the gems and the panel's HardReward text
            // of 15.
            Tapjoy.EarnCurrencyForTests("Gems", 15);
            EngineLoop.Step();

            Assert.Equal(15f, resources.HardCurrency.Quantity);
            Assert.Equal("15", rewardPanel.FsmVariables.GetFsmString("HardReward").Value);
            Assert.Equal(new[] { "BringInInfo" }, rewardPanel.Fsm.ReceivedEvents);
        }
    }
}
