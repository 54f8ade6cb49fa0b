/*
 * Loads the game configuration from a ScriptableObject under Resources. The partition name
 * "Configuration" is joined to the asset collection base path, the asset is loaded and cast to
 * ConfigurationAssetCollection, and the wrapped configuration item is returned. Every call goes
 * back to Resources.Load, because this class keeps no cache of its own. A missing asset or an
 * empty definition gives null.
 */
using System;
using QuaraVio.Core;
using QuaraVio.Core.AssetCollections;
using QuaraVio.Store.Repository;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using QuaraVio.NitroChimpWTCore.Model;

    /// <summary>
    /// Configuration asset repository.
    /// </summary>
    public class ConfigurationAssetRepository : RepositoryBase<ConfigurationAsset>
    {
        protected string RepositoryPartitionName
        {
            get
            {
                return "Configuration";
            }
        }

        /// <summary>
        /// Gets the configuration item.
        /// </summary>
        /// <returns>The configuration item.</returns>
        public NitroGameConfiguration GetConfigurationItem()
        {
            NitroGameConfiguration ConfigurationItem = null;
            
            if (String.IsNullOrEmpty(this.RepositoryPartitionName))
            {
                Quavarel.LogError("In the repository there is no partition name");
            }
            else
            {
                // The base path and partition name are joined with no separator between them, and
                // the result passes through GetResourcesRelativePath before loading.
                string ResourcePath = string.Format("{0}{1}", AssetCollection.ASSET_COLLECTION_BASE_PATH, this.RepositoryPartitionName);
                Quavarel.Log(string.Format("Repository asset path {0}", ResourcePath));

                ScriptableObject AssetCollectionObject = Resources.Load(ResourcePath.GetResourcesRelativePath()) as ScriptableObject;

                // The as cast gives null both when nothing exists at the path and when the asset
                // is of another type, so both cases end in the same warning and a null result.
                ConfigurationAssetCollection Collection = AssetCollectionObject as ConfigurationAssetCollection;
                if (Collection == null)
                {
                    Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found", this.RepositoryPartitionName));
                }
                else
                {
                    if (Collection.Definition != null)
                    {
                        // Item deserializes the stored JSON on first access, or creates a default
                        // instance when no JSON is stored.
                        ConfigurationItem = Collection.Definition.Item;
                    }
                }
            }

            return (ConfigurationItem);
        }
    }
}
