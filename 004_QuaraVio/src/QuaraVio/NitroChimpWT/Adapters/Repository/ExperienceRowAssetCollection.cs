using QuaraVio.Contracts;
using QuaraVio.Contracts.Repository;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
    using QuaraVio.Core.AssetCollections;


    /// <summary>
    /// Experience row asset collection.
    /// </summary>
	public class ExperienceRowAssetCollection : AssetCollection<ExperienceRowAsset>
	{
        /// <summary>
        /// Serialized so the cap is set per asset and copied into
        /// ExperienceRowAssetRepository.LevelCap when the collection loads.
        /// </summary>
        [SerializeField] private int levelCap;

        public int LevelCap
        {
            get
            {
                return levelCap;
            }
            set
            {
                levelCap = value;
            }
        }

        /// <summary>
        /// Context menu to do a assembly unity-04 to 05 fix
        /// </summary>
        [ContextMenu("Fix assembly type")]
        public void FixAssembly()
        {
            // Rewrites the stored type names of every row in place; run it from the inspector
            // context menu before the rows are read.
            foreach (ExperienceRowAsset item in Collection)
            {
                item.FixAssembly();
            }
        }
	}
}
