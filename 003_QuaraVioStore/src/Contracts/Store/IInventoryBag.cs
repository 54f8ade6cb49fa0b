using System.Collections.Generic;
using QuaraVio.Contracts.Repository;

namespace QuaraVio.Contracts.Store
{
    /// <summary>
    /// What the player owns: a count per store item, and the items themselves.
    /// </summary>
    public interface IInventoryBag
    {
        IList<ItemQuantityPair> Inventory { get; }
        bool AddItem(IItem item, int quantity);
        IItem FindItem(string itemId);
        int ItemQuantity(IItem item);
        bool IsItemEquipped(IItem item);
        bool IsPowerUp(IItem item);
    }
}
