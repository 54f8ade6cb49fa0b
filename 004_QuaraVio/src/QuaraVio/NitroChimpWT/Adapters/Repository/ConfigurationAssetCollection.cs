using QuaraVio.Core.AssetCollections;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// Defines a asset collection for configuration (wrap configurations in a ScriptableObject).
    /// </summary>
	public class ConfigurationAssetCollection : ScriptableObject
    {
        /// <summary>
        /// Marked for serialization so the asset pipeline fills this field from the stored asset.
        /// </summary>
        [SerializeField]
        private ConfigurationAsset definition;

        public ConfigurationAsset Definition
        {
            get { return definition; }
        }
	}
}
