using System;

namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// An upgrade of a vehicle part made of several pieces; a part lists its upgrades.
    /// </summary>
    [Serializable]
    public class VehicleCompositePartUpgrade
    {
    }
}
