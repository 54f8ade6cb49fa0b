using System;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// An amount of one resource (soft or hard currency) contained in a virtual store item.
    /// </summary>
    [Serializable]
    public class VirtualCurrency
    {
        public Resource Resource { get; set; }
    }
}
