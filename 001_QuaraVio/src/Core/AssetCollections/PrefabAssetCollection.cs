/*
 * Asset collection whose items are PrefabCollectionItem entries, adding nothing beyond the base.
 */
using UnityEngine;

namespace QuaraVio.Core.AssetCollections
{
    public class PrefabAssetCollection : AssetCollection<PrefabCollectionItem>
    {
        public PrefabAssetCollection() : base()
        {

        }        
    }
}
