/*
 * Covers the store's buy, use, unuse and delivery-time paths on hand-built store items, using the
 * StoreManagerBase and ProfileManager that the started game registers. Each test starts a fresh
 * store scene with 100 coins and 10 gems and builds a SingleStoreItem with Item. It buys the item
 * through Buy, which stores the callback's result in bought, and then checks the currencies, the
 * profile's inventory and the item's delivery state. The asserts run straight after each call with
 * no engine steps, so they rely on the callbacks running before the call returns.
 */
using System;
using System.Linq;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.Currencies;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Tests.Game;
using Xunit;

namespace QuaraVio.Tests.Store
{
    /// <summary>
    /// S1: buying, speeding up and using store items with the player's currencies, through the
    /// game's StoreManager and ProfileManager as GameSetup registers them.
    /// </summary>
    public class StoreTests
    {
        readonly StoreManagerBase store;
        readonly ProfileManager profiles;
        /// <summary>
        /// Stays null until a purchase callback runs, so a callback that never ran fails both
        /// Assert.True and Assert.False.
        /// </summary>
        bool? bought;

        public StoreTests()
        {
            StoreScene.Start();
            store = Quavarel.Resolve<StoreManagerBase>();
            profiles = Quavarel.Resolve<ProfileManager>();
            // These starting balances feed the sums below: 100 coins and 10 gems.
            Resources.SoftCurrency.Quantity = 100;
            Resources.HardCurrency.Quantity = 10;
        }

        PlayerResources Resources
        {
            get { return profiles.CurrentPlayerProfile.Resources; }
        }

        /// <summary>
        /// The delivery time is DateTime.MinValue plus the delay, so the default zero delay leaves
        /// the item delivered at purchase, while 30 minutes leaves it purchased but not delivered.
        /// </summary>
        static SingleStoreItem Item(string id, StoreCategory category, CurrencyType currency, int price, IItem contained, TimeSpan delivery = default(TimeSpan))
        {
            var item = new SingleStoreItem
            {
                Id = id,
                Key = id,
                ItemName = id,
                ItemCategory = (int)category,
                Price = new Currency { Type = (int)currency, CurrencyUnits = price },
                TimeToDeliverItem = DateTime.MinValue + delivery
            };
            // Slot 0 holds the definition that the purchase grants and that UseItem applies to the
            // profile.
            item.ContainedItems[0] = contained;
            return item;
        }

        void Buy(StoreItem item)
        {
            store.BuyStoreItem(item, 1, (storeItem, result) => bought = result);
        }

        [Fact]
        public void S1_BuyingChargesCoinsAndTheUsedGearIsWornByTheSelectedRider()
        {
            var rider = Item("rider", StoreCategory.Character, CurrencyType.SoftCurrency, 40, new CharacterBaseDefinition { Id = "rider" });
            var helmet = Item("helmet", StoreCategory.CharacterGearHead, CurrencyType.SoftCurrency, 30,
                new CharacterPart { Id = "helmet", CharacterId = "rider", PartReferencePointName = CharacterBaseDefinition.HEAD_REFERENCE_POINT });
            bool? used = null;

            Buy(rider);
            store.UseItem(rider, (item, result) => used = result);
            Buy(helmet);
            store.UseItem(helmet, (item, result) => used = result);

            Assert.True(bought);
            Assert.True(used);
            // 100 coins less the 40-coin rider and the 30-coin helmet leaves 30.
            Assert.Equal(30, Resources.SoftCurrency.Quantity);
            Assert.Equal(new[] { "rider", "helmet" }, profiles.Inventory.Select(pair => pair.ItemId));
            Assert.True(helmet.IsItemDelivered);
            Assert.Equal("rider", profiles.CurrentPlayerProfile.SelectedCharacterId);
            CharacterBaseDefinition wearer = profiles.GetCharacterById("rider");
            Assert.Equal("helmet", wearer.CurrentHeadAccessory);
            Assert.Equal("helmet", wearer.Accesories.Single().Id);

            // Unusing the helmet takes it off the rider's accessories and resets the head
            // accessory to an empty string.
            store.UnUseItem(helmet, (item, result) => used = result);

            Assert.True(used);
            Assert.Empty(wearer.Accesories);
            Assert.Equal(string.Empty, wearer.CurrentHeadAccessory);
        }

        [Fact]
        public void TooLittleCurrencyRefusesAndChargesNothingUnlessCheckoutIsBypassed()
        {
            var bike = Item("bike", StoreCategory.Vehicle, CurrencyType.SoftCurrency, 150, new MotorcyleBaseDefinition { Id = "bike" });

            // The 150-coin price is more than the 100 coins on hand, so the purchase is refused
            // and nothing is granted.
            Buy(bike);
            Assert.False(bought);
            Assert.Equal(100, Resources.SoftCurrency.Quantity);
            Assert.Empty(profiles.Inventory);

            // With the third argument true, the bike is granted but nothing is charged, so the
            // coins stay at 100.
            store.BuyStoreItem(bike, 1, true, (storeItem, result) => bought = result);
            Assert.True(bought);
            Assert.Equal(100, Resources.SoftCurrency.Quantity);
            Assert.NotNull(profiles.GetVehicleById("bike"));
        }

        [Fact]
        public void ABoughtBikeIsFoundInTheBagAndOneNotBoughtIsNot()
        {
            Buy(Item("bike", StoreCategory.Vehicle, CurrencyType.SoftCurrency, 50, new MotorcyleBaseDefinition { Id = "bike" }));
            // ItemExistsInBag is called on the concrete StoreManager, so the resolved base type is
            // cast.
            var storeManager = (StoreManager)store;

            Assert.True(bought);
            Assert.True(storeManager.ItemExistsInBag("bike"));
            Assert.False(storeManager.ItemExistsInBag("racer"));
        }

        [Fact]
        public void CuttingTheDeliveryTimeChargesGemsAndDeliversAtOnce()
        {
            var exhaust = Item("exhaust", StoreCategory.VehicleExhaust, CurrencyType.SoftCurrency, 20, new VehiclePart { Id = "exhaust" }, TimeSpan.FromMinutes(30));
            Buy(exhaust);
            Assert.True(exhaust.IsItemPurchasedNotDelivered);

            bool? cut = null;
            store.CutDeliveryTimeItem(exhaust, (item, result) => cut = result);

            Assert.True(cut);
            Assert.True(exhaust.IsItemDelivered);
            // Cutting the delivery time costs about 5 gems, and the range allows for float
            // rounding: from 4.99 to 5.02 of the 10 gems remain.
            Assert.InRange(Resources.HardCurrency.Quantity, 10 - 5.01f, 10 - 4.98f);
            // The inventory entry now carries a delivery time later than DateTime.MinValue.
            Assert.True(profiles.Inventory.Single().TimeToDeliverItem > DateTime.MinValue);
        }
    }
}
