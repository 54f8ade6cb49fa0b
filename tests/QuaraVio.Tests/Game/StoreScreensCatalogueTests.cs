using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G7: the store catalogue, its prices and deals, and buying and equipping from it.</summary>
    public class StoreScreensCatalogueTests
    {
        readonly ProfileManager profiles;

        public StoreScreensCatalogueTests()
        {
            StoreScene.Start();
            profiles = Quavarel.Resolve<ProfileManager>();
        }

        /// <summary>The map scene's discount manager, with the given deals pushed to the game's push service.</summary>
        static DiscountManager Discounts(Dictionary<string, object> pushedDeals)
        {
            EngineLoop.Step();
            OneSignal.ReceiveNotificationForTests("Deals", pushedDeals, true);
            var discounts = new GameObject("DiscountManager").AddComponent<DiscountManager>();
            EngineLoop.Run(3);
            return discounts;
        }

        /// <summary>The game's catalogue, reloaded with the balance data and deals now at hand.</summary>
        static StoreCatalogController Catalogue()
        {
            var catalogue = Quavarel.Resolve<StoreCatalogController>();
            catalogue.ReloadCatalog();
            EngineLoop.Run(10);
            return catalogue;
        }

        [Fact]
        public void G7_TheCatalogueListsTheUnlockedItemsAtTheirDealPricesAndBuysAndEquipsThem()
        {
            Discounts(new Dictionary<string, object> { { "Desert Racer", 0.2f } });
            profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity = 1000;

            StoreCatalogController catalogue = Catalogue();
            List<StoreItem> bikes = catalogue.RetrieveStoreItems(StoreCategory.Vehicle);
            var racer = (SingleStoreItem)catalogue.RetrieveItem("Desert Racer", StoreCategory.Vehicle);

            // The shipped bikes, less the one kept for tournament rivals; the default bike is granted.
            Assert.Equal(new[] { "Rusty Bike", "Desert Racer" }, bikes.Select(bike => bike.Key));
            Assert.Equal(400f, racer.Price.CurrencyUnits);
            Assert.Equal("20 % off", racer.DealText);
            Assert.Equal("cap", ((SingleStoreItem)catalogue.RetrieveItem("Cap", StoreCategory.CharacterGearHead)).ContainedItem.Id);
            // Each gear slot lists its own items: the helmets are the cap alone.
            Assert.Equal(new[] { "Cap" }, catalogue.RetrieveStoreItems(StoreCategory.CharacterGearHead).Select(item => item.Key));
            Assert.NotNull(profiles.GetVehicleById(((SingleStoreItem)bikes[0]).ContainedItem.Id));

            StoreManagerBase store = Quavarel.Resolve<StoreManagerBase>();
            bool? equipped = null;
            store.BuyStoreItem(racer, (item, bought) => store.UseItem(item, (used, result) => equipped = bought && result));

            Assert.True(equipped);
            Assert.Equal(600f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal(racer.ContainedItem.Id, profiles.CurrentPlayerProfile.SelectedVehicleId);
        }

        [Fact]
        public void TwoListingsInARowShowTheDealsOnABikeARiderAndAGearItemCutOnceWithTheirText()
        {
            Discounts(new Dictionary<string, object> { { "Desert Racer", 0.2f }, { "Rosa", 0.5f }, { "Cap", 0.15f } });
            var viewModel = new GameObject("StoreViewModel").AddComponent<StoreViewModel>();

            // The map and the store screens list the catalogue each time they open.
            viewModel.LoadStoreInventory();
            viewModel.LoadStoreInventory();

            StoreItem[] dealt = { viewModel.VehicleCollection["Desert Racer"], viewModel.CharacterCollection["Rosa"], viewModel.HelmetCollection["Cap"] };
            Assert.Equal(new[] { 400f, 10f, 127f }, dealt.Select(item => item.Price.CurrencyUnits));
            Assert.Equal(new[] { "20 % off", "50 % off", "15 % off" }, dealt.Select(item => item.DealText));
        }

        [Fact]
        public void AListingWhoseStoreBundleIsNotAtHandEndsEmptyInsteadOfWaiting()
        {
            // The loading scene's bundle manager, on a device offline before its first bundle index download.
            new GameObject("Bundles").AddComponent<BundleDownloadManager>();
            var viewModel = new GameObject("StoreViewModel").AddComponent<StoreViewModel>();
            int loaded = 0;
            viewModel.onItemListLoadComplete += () => loaded++;

            viewModel.LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);
            EngineLoop.Run(10);

            Assert.Equal(1, loaded);
            Assert.Empty(viewModel.StoreItems);
        }

        [Fact]
        public void APushedDealIsSavedAndStillGivenInTheNextSession()
        {
            Discounts(new Dictionary<string, object> { { "Desert Racer", 0.2f } });
            StoreScene.Restart();

            DiscountManager nextSession = Discounts(null);

            Assert.Equal(0.2f, nextSession.itemsDiscounts["Desert Racer"]);
        }
    }
}
