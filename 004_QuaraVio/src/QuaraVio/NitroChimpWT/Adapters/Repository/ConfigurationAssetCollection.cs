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
        /// Not marked for serialization here, so this field is only filled if the base types or the
        /// asset pipeline do it; Definition may be null.
        /// </summary>
        private ConfigurationAsset definition;

        public ConfigurationAsset Definition
        {
            get { return definition; }
        }
	}
}
