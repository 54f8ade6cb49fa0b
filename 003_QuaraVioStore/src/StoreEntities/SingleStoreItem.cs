using QuaraVio.Contracts.Repository;
using QuaraVio.Store.Currencies;

namespace QuaraVio.Store.StoreEntities
{
    public class SingleStoreItem : StoreItem
    {
        public SingleStoreItem()
        {
            // Always exactly one slot, so ContainedItem can index 0 without a bounds check; the
            // slot itself stays null until something assigns it.
            ContainedItems = new IItem[1];
            ContainedCurrency = new Currency[0];
        }

        /// <summary>
        /// The single item contained in this store item.
        /// </summary>
        public IItem ContainedItem
        {
            get { return ContainedItems[0]; }
        }
    }
}
