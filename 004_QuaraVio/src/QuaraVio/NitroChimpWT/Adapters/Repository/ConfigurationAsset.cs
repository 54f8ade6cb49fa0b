using System;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// Configuration asset.
    /// Generic item instance to wrap configuration in serializable container.
    /// </summary>
    [Serializable]
    public class ConfigurationAsset : ItemAssetGeneric<NitroGameConfiguration>
    {
		
    }
}
