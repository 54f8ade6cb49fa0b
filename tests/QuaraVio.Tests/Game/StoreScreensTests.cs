/*
 * Drives the store screens on a started game: each test starts the store scene with the map HUD,
 * gives the player 100 coins and a store view model, then builds a store panel in code the way its
 * prefab holds it. It then pushes one row through SetItem, RefreshItem and CompareItem and steps
 * the engine loop. The row FSM's variables and its last received event show what the screen
 * displays, while the profile's currencies and power-ups show what a purchase did. A second class
 * lists a store section right after the race rig starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Tests.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G23: the store screens, their item rows and the store view model behind them.</summary>
    public class StoreScreensTests : IDisposable
    {
        readonly ProfileManager profiles;
        readonly StoreViewModel viewModel;

        public StoreScreensTests()
        {
            StoreScene.Start();
            StoreScene.Map();
            profiles = Quavarel.Resolve<ProfileManager>();
            // 100 coins is the balance behind the worked sums: the 30-coin chili pack leaves 70.
            profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity = 100;
            viewModel = new GameObject("StoreViewModel").AddComponent<StoreViewModel>();
        }

        public void Dispose()
        {
            // Every test ends with the network unreachable, undoing the reachable network the IAP
            // test sets before it queries Google Play.
            Application.internetReachability = NetworkReachability.NotReachable;
        }

        /// <summary>The chili store panel with its chili badge and one row, as its prefab holds them.</summary>
        internal static (ConsumableItemInventoryIntegration chilies, StoreListItem row) ChiliStore()
        {
            var panel = new GameObject("ConsumableStore");
            // The panel stays inactive while its fields are wired, so its components first run
            // only at SetActive(true), with every reference already in place.
            panel.SetActive(false);
            var store = panel.AddComponent<ConsumableStoreIntegration>();

            var chiliSlot = new GameObject("ChiliInventory");
            chiliSlot.transform.parent = panel.transform;
            var chilies = chiliSlot.AddComponent<ConsumableItemInventoryIntegration>();
            // The badge, its label and the particle controller are what a chili purchase updates;
            // the first test checks that the badge shows, what its label reads and where the
            // particles moved.
            chilies.badge = new GameObject("Badge");
            chilies.badge.transform.parent = chiliSlot.transform;
            chilies.badgeLabel = chilies.badge.AddComponent<TextMeshProUGUI>();
            chilies.purchaseParticleController = chiliSlot.AddComponent<CoinsUIParticleController>();
            chilies.purchaseParticleController.particleSystem = chiliSlot.AddComponent<ParticleSystem>();
            chilies.purchaseParticleController.audioManager = chiliSlot.AddComponent<AudioManager>();
            // Without this link the store panel has no chili slot to update after a purchase.
            store.chilliInventoryItem = chilies;

            StoreListItem row = Row(panel, "ChiliRow");

            panel.SetActive(true);
            // One engine step lets the newly activated components run their first frame before the
            // test drives them.
            EngineLoop.Step();
            return (chilies, row);
        }

        /// <summary>The IAP store panel with its currency tab and one row, as its prefab holds them.</summary>
        static (IAPStoreIntegration store, Toggle currencyTab, StoreListItem row) IAPStore()
        {
            var panel = new GameObject("IAPStore");
            panel.SetActive(false);
            var store = panel.AddComponent<IAPStoreIntegration>();
            store.IAPStoreFSM = panel.AddComponent<PlayMakerFSM>();
            var currencyTab = new GameObject("CurrencyTab").AddComponent<Toggle>();
            // The tab starts off, so switching it on in the IAP test is a change of value that the
            // store sees.
            currencyTab.isOn = false;
            // The tab goes into currencyListButton through Inspector.Set by field name instead of
            // through a public field.
            Inspector.Set(store, "currencyListButton", currencyTab);
            StoreListItem row = Row(panel, "GemsRow");

            panel.SetActive(true);
            EngineLoop.Step();
            return (store, currencyTab, row);
        }

        /// <summary>
        /// Builds a row under the panel with a RectTransform and its own FSM; the tests read what
        /// the row displays from that FSM.
        /// </summary>
        static StoreListItem Row(GameObject panel, string name)
        {
            var rowObject = new GameObject(name);
            rowObject.transform.parent = panel.transform;
            rowObject.AddComponent<RectTransform>();
            var row = rowObject.AddComponent<StoreListItem>();
            row.itemFSM = rowObject.AddComponent<PlayMakerFSM>();
            return row;
        }

        [Fact]
        public void G23_AChiliPackRowShowsItsOfferAndBuysItIntoTheChiliBadge()
        {
            var (chilies, row) = ChiliStore();
            viewModel.LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);

            // SetItem(0) points the row at the first power-up the view model listed, the chili
            // pack, and RefreshItem writes its name, price and lock flag into the FSM, then sends
            // Refresh.
            row.SetItem(0);
            row.RefreshItem();
            var rowVariables = row.itemFSM.FsmVariables;
            Assert.Equal("3 chilies", rowVariables.GetFsmString("ItemName").Value);
            Assert.Equal("30", rowVariables.GetFsmString("Price").Value);
            Assert.False(rowVariables.GetFsmBool("IsLocked").Value);
            Assert.Equal("Refresh", row.itemFSM.Fsm.ReceivedEvents.Last());

            // CompareItem buys the row's item; five frames give the purchase and the badge time to
            // finish.
            row.CompareItem();
            EngineLoop.Run(5);

            // 100 coins less the 30-coin price leaves 70, and the three power-ups show as "3" on
            // the badge.
            Assert.Equal(70f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal(3, profiles.CurrentPlayerProfile.CharacterPowerUps.Length);
            Assert.True(chilies.badge.activeSelf);
            Assert.Equal("3", chilies.badgeLabel.text);
            // The particles sit at the row's position, offset by Vector3.back.
            Assert.Equal(row.transform.position + Vector3.back, chilies.purchaseParticleController.transform.position);
        }

        [Fact]
        public void TheChiliBadgeWaitsForTheCatalogueToHoldTheChiliPackAndThenCountsItsPurchase()
        {
            var (chilies, row) = ChiliStore();
            var store = chilies.GetComponentInParent<ConsumableStoreIntegration>();

            // The in-race store opens while the view model holds no chili pack yet.
            store.UpdateStoreItems();

            // The view model lists the chili pack only after the store has already refreshed, yet
            // the badge still counts the purchase that follows.
            viewModel.LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);
            row.SetItem(0);
            row.CompareItem();
            EngineLoop.Run(5);
            Assert.Equal("3", chilies.badgeLabel.text);
        }

        [Fact]
        public void AGemsPackRowOfTheIAPStoreIsPaidThroughGooglePlayAndAnUnpaidOneIsReportedFailed()
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // One paid purchase of the game's gems pack, listed by Google Play as the store queries it.
            string gemsPack = Quavarel.Resolve<VirtualStoreManagerBase>().GetFullIapItemId("gems_100");
            // Exactly one purchase is queued, so only the first CompareItem below is paid.
            GoogleIAB.QueuePurchaseForTests(gemsPack, "$0.99", "USD", "100 gems (Test App)");

            var (iapStore, currencyTab, row) = IAPStore();

            // Switching on the currency tab lists the currency products; ten frames give the store
            // query time to complete.
            currencyTab.isOn = true;
            EngineLoop.Run(10);
            row.SetItem(0);
            row.RefreshItem();
            // The price comes from Google Play's listing, shown as the currency code followed by
            // the amount.
            Assert.Equal("USD 0.99", row.itemFSM.FsmVariables.GetFsmString("Price").Value);

            row.CompareItem();
            EngineLoop.Run(10);
            // The one paid purchase credits 100 gems, and the IAP FSM receives the currency and
            // the quantity of that purchase.
            Assert.Equal(100f, profiles.CurrentPlayerProfile.Resources.HardCurrency.Quantity);
            Assert.Equal("HardCurrency", iapStore.IAPStoreFSM.FsmVariables.GetFsmString("LastIAPCurrencyID").Value);
            Assert.Equal(100, iapStore.IAPStoreFSM.FsmVariables.GetFsmInt("LastIAPQuantity").Value);

            // A second purchase finds nothing left in the queue: the FSM gets IAPPurchaseFail and
            // the gems stay at 100.
            row.CompareItem();
            EngineLoop.Run(10);
            Assert.Equal("IAPPurchaseFail", iapStore.IAPStoreFSM.Fsm.ReceivedEvents.Last());
            Assert.Equal(100f, profiles.CurrentPlayerProfile.Resources.HardCurrency.Quantity);
        }
    }
}

namespace QuaraVio.Tests.Game
{
    /// <summary>G23: a store section's list, built right after the start, before any race.</summary>
    public class StoreSectionTests
    {
        [Fact]
        public void RightAfterTheStartTheRiderSectionListsTheShippedRidersAndLocksThoseAboveTheNewPlayersLevel()
        {
            RaceRig.Start();
            // The store scene's view model and its rider section, with the section's FSM and item list.
            NitroStoreSectionIntegration section = null;
            ResultsAndUiScene.Prefab("Store", go =>
            {
                go.AddComponent<StoreViewModel>();
                section = go.AddComponent<NitroStoreSectionIntegration>();
                section.storeSectionFSM = go.AddComponent<PlayMakerFSM>();
                section.sourceList = go.AddComponent<StoreItemListCollection>();
                section.category = StoreCategory.Character;
            });
            // One step starts the view model and the section before the section is asked to load.
            EngineLoop.Step();

            section.LoadStoreSection();
            EngineLoop.Run(5);

            Assert.Equal(new[] { "Rookie", "Rosa" }, section.sourceList.list.Select(item => item.itemName));
            // The shipped table puts a new player at level 1; the second rider needs level 2.
            Assert.Equal(new[] { false, true }, section.sourceList.list.Select(item => item.locked));
            // Once the list is built, the section's FSM has received ItemListLoaded as its last
            // event.
            Assert.Equal("ItemListLoaded", section.storeSectionFSM.Fsm.ReceivedEvents.Last());
        }
    }
}
