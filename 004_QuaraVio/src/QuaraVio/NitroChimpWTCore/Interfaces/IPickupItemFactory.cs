using QuaraVio.Core.PreAllocatedObjects;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// Hands out the pooled object of a pickup (missile, bomb, oil, bat) parented to the given
    /// transform. IsDisposed tells the cached holders to resolve the factory again.
    /// </summary>
    public interface IPickupItemFactory
    {
        bool IsDisposed { get; }

        PreAllocatedObject CreateItem(PickupEffectType pickupType, Transform parent);
    }
}
