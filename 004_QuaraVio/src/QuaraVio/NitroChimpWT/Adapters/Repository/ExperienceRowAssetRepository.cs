/*
 * Loads experience rows from the "Experience" asset collection under Resources. GetCollection does
 * the loading, keeps the non-null assets in ResultCache and records the collection's level cap as
 * a side effect. GetExperienceItems unwraps the assets returned by the base class's Get() into a
 * list of ExperienceRow.
 */
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using QuaraVio.Core.AssetCollections;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.Repository;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    /// <summary>
    /// Defines an experience row repository.
    /// </summary>
    public class ExperienceRowAssetRepository: RepositoryBase<ExperienceRowAsset>
    {
        /// <summary>
        /// Gets the level cap.
        /// </summary>
        /// <value>The level cap.</value>
        public int LevelCap
        {
            // Stays 0 until GetCollection has found the collection, because it is written only in
            // that load branch.
            get;
            protected set;
        }

        protected string RepositoryPartitionName
        {
            get
            {
                return "Experience";
            }
        }

        /// <summary>
        /// Gets the experience items.
        /// </summary>
        /// <returns>The experience items.</returns>
        public virtual IList<ExperienceRow> GetExperienceItems()
        {
            // Returns an empty list rather than null when there are no assets. Entries that are
            // null, or whose Item is null, are skipped: for three assets with one null, two rows
            // come back.
            IList<ExperienceRow> experienceCollection = new List<ExperienceRow>();
            IList<ExperienceRowAsset> assets = this.Get();

            if (assets != null && assets.Count > 0)
            {
                for (int i = 0; i < assets.Count; i++)
                {
                    if (assets[i] != null && assets[i].Item != null)
                    {
                        experienceCollection.Add(assets[i].Item);
                    }
                }
            }
            return experienceCollection;
        }

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <returns>The collection.</returns>
		public override IList<IRepositoryEntityBase> GetCollection()
		{
            // create cache
            if (this.ResultCache == null)
            {
                if (string.IsNullOrEmpty(this.RepositoryPartitionName))
                {
                    Quavarel.LogError("In the repository there is no partition name");
                }
                else
                {
                    // The path is built the same way as the configuration path, with the partition
                    // name joined directly to the base path.
                    string resourcePath = string.Format("{0}{1}", AssetCollection.ASSET_COLLECTION_BASE_PATH, this.RepositoryPartitionName);
                    Quavarel.Log(string.Format("Repository asset path {0}", resourcePath));

					ScriptableObject assetCollection = Resources.Load(resourcePath.GetResourcesRelativePath()) as ScriptableObject;

                    // The as cast gives null both for a missing asset and for an asset of another
                    // type.
                    ExperienceRowAssetCollection Collection = assetCollection as ExperienceRowAssetCollection;

                    if (Collection == null)
                    {
                        Quavarel.LogWarning(string.Format("In the repository the partition '{0}' was not found", this.RepositoryPartitionName));
                    }
                    else
                    {
                        // The level cap is stored even when Definition turns out to be null.
                        LevelCap = Collection.LevelCap;
                        Quavarel.LogWarning(string.Format("<color=magenta>Set Level cap '{0}'</color>", LevelCap));

                        // When Definition is null, ResultCache stays null, so the method returns
                        // null and the next call tries the load again.
                        if (Collection.Definition != null)
                        {
                            this.ResultCache = new List<IRepositoryEntityBase>();

                            for (int i = 0; i < Collection.Definition.Length; i++)
                            {
                                if(Collection.Definition[i] != null)
                                {
                                    // The cache holds the ExperienceRowAsset wrappers, not the
                                    // unwrapped rows.
                                    ResultCache.Add(Collection.Definition[i]);
                                }
                            }
                        }
                    }
                }
            }

			// Once filled, the cache is returned as is on later calls; Resources is not read
			// again.
			return this.ResultCache;
		}
	}
}
