using System;
using System.Collections.Generic;
using QuaraVio.Adapters;
using QuaraVio.Contracts.Repository;
using QuaraVio.Contracts.Store;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.Currencies;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Tests.Core;
using Xunit;

namespace QuaraVio.Tests.Store
{
    /// <summary>S1: buying, speeding up and using store items with the player's currencies.</summary>
    public class StoreTests
    {
        class Part : IItem
        {
            public string Id { get; set; }
            public int ItemVersion { get; set; }
        }

        class Bag : IInventoryBag
        {
            public readonly List<IItem> Items = new List<IItem>();
            public IList<ItemQuantityPair> Inventory { get; } = new List<ItemQuantityPair>();

            public bool AddItem(IItem item, int quantity)
            {
                Items.Add(item);
                return true;
            }

            public IItem FindItem(string itemId) { return Items.Find(item => item.Id == itemId); }
            public int ItemQuantity(IItem item) { return Items.FindAll(owned => owned == item).Count; }
            public bool IsItemEquipped(IItem item) { return false; }
            public bool IsPowerUp(IItem item) { return false; }
        }

        /// <summary>Joined to the player's currencies and inventory as the game's StoreManager is.</summary>
        class Store : StoreManagerBase
        {
            public readonly PlayerResources Resources = PlayerResources.DefaultResources();
            public readonly Bag Owned = new Bag();
            public readonly List<IItem> Using = new List<IItem>();
            readonly StoreTimePriceManagerBase timePrices = new StoreTimePriceManager();
            readonly INotifications notifications = new NotificationsAdapterAndroid();

            public override VirtualStoreManagerBase VirtualStore { get { return null; } }
            protected override ICurrencyBag CurrencyBag { get { return Resources; } }
            protected override IInventoryBag InventoryBag { get { return Owned; } }
            protected override INotifications Notifications { get { return notifications; } }
            protected override StoreTimePriceManagerBase StoreTimePriceManager { get { return timePrices; } }

            public override void UnloadStore()
            {
                Using.Clear();
            }

            protected override bool UseItem(IItem item, int quantity)
            {
                Using.Add(item);
                return true;
            }

            protected override bool UnUseItem(IItem item, int quantity)
            {
                return Using.Remove(item);
            }
        }

        readonly Store store;
        bool? bought;

        public StoreTests()
        {
            CoreScene.Start();
            store = new Store();
            store.Resources.SoftCurrency.Quantity = 100;
            store.Resources.HardCurrency.Quantity = 10;
        }

        static SingleStoreItem Item(string id, CurrencyType currency, int price, TimeSpan delivery)
        {
            var item = new SingleStoreItem
            {
                Id = id,
                ItemName = id,
                Price = new Currency { Type = (int)currency, CurrencyUnits = price },
                TimeToDeliverItem = DateTime.MinValue + delivery
            };
            item.ContainedItems[0] = new Part { Id = id + "-part" };
            return item;
        }

        void Buy(StoreItem item, int quantity = 1, bool bypassCheckout = false)
        {
            store.BuyStoreItem(item, quantity, bypassCheckout, (storeItem, result) => bought = result);
        }

        [Fact]
        public void S1_BuyingChargesTheCurrencyAndFillsTheInventory()
        {
            var helmet = Item("helmet", CurrencyType.SoftCurrency, 30, TimeSpan.Zero);

            Buy(helmet, 2);

            Assert.True(bought);
            Assert.Equal(40, store.Resources.SoftCurrency.Quantity);
            Assert.Equal(2, store.Owned.Inventory[0].Quantity);
            Assert.Equal("helmet-part", store.Owned.Items[0].Id);
            Assert.True(helmet.IsItemDelivered);

            bool? used = null;
            store.UseItem(helmet, (item, result) => used = result);
            Assert.True(used);
            Assert.Same(helmet.ContainedItem, store.Using[0]);
            store.UnUseItem(helmet, (item, result) => used = result);
            Assert.True(used);
            Assert.Empty(store.Using);
        }

        [Fact]
        public void TooLittleCurrencyRefusesAndChargesNothingUnlessCheckoutIsBypassed()
        {
            var bike = Item("bike", CurrencyType.SoftCurrency, 150, TimeSpan.Zero);

            Buy(bike);
            Assert.False(bought);
            Assert.Equal(100, store.Resources.SoftCurrency.Quantity);
            Assert.Empty(store.Owned.Inventory);

            Buy(bike, 1, true);
            Assert.True(bought);
            Assert.Equal(100, store.Resources.SoftCurrency.Quantity);
            Assert.Single(store.Owned.Inventory);
        }

        [Fact]
        public void TheInventoryCountStopsAtTheAllowedMaximum()
        {
            var boost = Item("boost", CurrencyType.SoftCurrency, 10, TimeSpan.Zero);

            Buy(boost, 3);
            Buy(boost, 3);

            Assert.Equal(store.AllowedMaxQuantity, store.Owned.Inventory[0].Quantity);
            Assert.Equal(40, store.Resources.SoftCurrency.Quantity);
        }

        [Fact]
        public void CuttingTheDeliveryTimeChargesHardCurrencyAndDeliversAtOnce()
        {
            var engine = Item("engine", CurrencyType.SoftCurrency, 20, TimeSpan.FromMinutes(30));
            Buy(engine);
            Assert.True(engine.IsItemPurchasedNotDelivered);

            bool? cut = null;
            store.CutDeliveryTimeItem(engine, (item, result) => cut = result);

            Assert.True(cut);
            Assert.True(engine.IsItemDelivered);
            Assert.InRange(store.Resources.HardCurrency.Quantity, 10 - 5.01f, 10 - 4.98f);
            Assert.True(store.Owned.Inventory[0].TimeToDeliverItem > DateTime.MinValue);
        }

        [Fact]
        public void OnlyASingleItemCanBeUsed()
        {
            var bundle = new StoreItem { Id = "bundle", ContainedItems = new IItem[] { new Part(), new Part() } };
            bool? used = null;

            store.UseItem(bundle, (item, result) => used = result);

            Assert.False(used);
            Assert.Empty(store.Using);
        }
    }
}
