/*
 * Pairs a store item with an integer index for sorting.
 */
using QuaraVio.Store.StoreEntities;
using System;

namespace QuaraVio.NitroChimpWT.Adapters.Store
{
    public class SortableStoreItem
    {
        public int Index { get; set; }
        public StoreItem Item { get; set; }
    }
}
