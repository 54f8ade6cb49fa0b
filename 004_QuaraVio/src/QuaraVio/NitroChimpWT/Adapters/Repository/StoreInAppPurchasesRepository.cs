/*
 * Store repository for the "InAppPurchases" partition; the base class loads that asset from the
 * "Store" bundle, or from AssetCollections/InAppPurchases in Resources as a fallback.
 */
using QuaraVio.Contracts;
using QuaraVio.Core;
using QuaraVio.Core.AssetCollections;
using QuaraVio.Core.Util;
using QuaraVio.Store.Repository;
using QuaraVio.Store.StoreEntities;
using UnityEngine;


namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	public class StoreInAppPurchasesRepository : StoreItemAssetRepository
	{
		public const string STORE_PARTITION  = "InAppPurchases";

		#region implemented abstract members of StorePartitionRepository

		protected override string RepositoryPartitionName
		{
			get
			{
				return STORE_PARTITION;
			}
		}
		#endregion
	}
}
