using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.Currencies;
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
            StoreScene.ShipCatalogue("Vehicles",
                Offer("Rusty Bike", StoreCategory.Vehicle, 0, 0, new MotorcyleBaseDefinition { Id = "rusty", Name = "Rusty Bike" }),
                Offer("Ninja", StoreCategory.Vehicle, 500, 0, new MotorcyleBaseDefinition { Id = "ninja", Name = "Ninja" }),
                Offer("Dragon", StoreCategory.Vehicle, 900, 5, new MotorcyleBaseDefinition { Id = "dragon", Name = "Dragon" }));
            StoreScene.ShipCatalogue("Accessories",
                Offer("Cap", StoreCategory.CharacterGearHead, 200, 0, new CharacterPart { Id = "cap", CharacterId = "nitro", PartReferencePointName = CharacterBaseDefinition.HEAD_REFERENCE_POINT }));
        }

        static SingleStoreItem Offer(string key, StoreCategory category, int coins, int requiredLevel, IItem contained)
        {
            var item = new SingleStoreItem
            {
                Id = key,
                Key = key,
                ItemName = key,
                ItemCategory = (int)category,
                RequiredLevel = requiredLevel,
                Price = new Currency { Type = (int)CurrencyType.SoftCurrency, CurrencyUnits = coins }
            };
            item.ContainedItems[0] = contained;
            return item;
        }

        /// <summary>The map scene's discount manager and push service, with the given pushed deals.</summary>
        static DiscountManager Discounts(Dictionary<string, object> pushedDeals)
        {
            new GameObject("OneSignal").AddComponent<OneSignalController>();
            EngineLoop.Step();
            OneSignal.ReceiveNotificationForTests("Deals", pushedDeals, true);
            var discounts = new GameObject("DiscountManager").AddComponent<DiscountManager>();
            EngineLoop.Run(3);
            return discounts;
        }

        /// <summary>The bikes' balance data as the game downloaded and cached it on an earlier run.</summary>
        static void CacheBikeBalance(string rows)
        {
            string path = SerializedDataManager.GetCategoryDataUrl(StoreCategory.Vehicle, true);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<Vehicle_Items><VERSION>1.0.0</VERSION>" + rows + "</Vehicle_Items>");
        }

        static StoreCatalogController Catalogue()
        {
            new GameObject("StoreCatalogController").AddComponent<StoreCatalogController>();
            EngineLoop.Run(10);
            return Quavarel.Resolve<StoreCatalogController>();
        }

        [Fact]
        public void G7_TheCatalogueListsTheUnlockedItemsAtTheirDealPricesAndBuysAndEquipsThem()
        {
            CacheBikeBalance("<VEHICLE><ID>Ninja</ID><CURRENCY_CODE>1</CURRENCY_CODE><COIN_COST>450</COIN_COST><PARAMETERS/></VEHICLE>");
            Discounts(new Dictionary<string, object> { { "Ninja", 0.2f } });
            profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity = 1000;

            StoreCatalogController catalogue = Catalogue();
            List<StoreItem> bikes = catalogue.RetrieveStoreItems(StoreCategory.Vehicle);
            StoreItem ninja = catalogue.RetrieveItem("Ninja", StoreCategory.Vehicle);

            Assert.Equal(new[] { "Rusty Bike", "Ninja" }, bikes.Select(bike => bike.Key));
            Assert.Equal(360f, ninja.Price.CurrencyUnits);
            Assert.Equal("20 % off", ninja.DealText);
            Assert.Equal("cap", ((SingleStoreItem)catalogue.RetrieveItem("Cap", StoreCategory.CharacterGearHead)).ContainedItem.Id);
            Assert.NotNull(profiles.GetVehicleById("rusty"));

            StoreManagerBase store = Quavarel.Resolve<StoreManagerBase>();
            bool? equipped = null;
            store.BuyStoreItem(ninja, (item, bought) => store.UseItem(item, (used, result) => equipped = bought && result));

            Assert.True(equipped);
            Assert.Equal(640f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.Equal("ninja", profiles.CurrentPlayerProfile.SelectedVehicleId);
        }

        [Fact]
        public void APushedDealIsSavedAndStillGivenInTheNextSession()
        {
            DiscountManager firstSession = Discounts(new Dictionary<string, object> { { "Ninja", 0.2f } });
            UnityEngine.Object.Destroy(firstSession.gameObject);
            UnityEngine.Object.Destroy(OneSignalController.Instance.gameObject);
            EngineLoop.Step();

            DiscountManager nextSession = Discounts(null);

            Assert.Equal(0.2f, nextSession.itemsDiscounts["Ninja"]);
        }
    }
}
