/*
 * Store repository for the "Vehicles" partition that turns caching off: with UseCache false, every
 * request reloads the collection from the "Store" bundle or AssetCollections/Vehicles instead of
 * reusing earlier results.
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
	public class StoreVehiclesRepository : StoreItemAssetRepository
	{
		public const string STORE_PARTITION  = "Vehicles";

		#region implemented abstract members of StorePartitionRepository

		public override bool UseCache
		{
			get
			{
				return false;
			}
		}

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
