using System;
using QuaraVio.Core;
using QuaraVio.Core;
using QuaraVio.Core.AssetCollections;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	/// <summary>
	/// A Store Item that is used as an asset
	/// You can specify all its data in inspector
	/// </summary>
	[Serializable]
	public class StoreItemAsset: ItemAssetGeneric<StoreItem>
	{
		#region Methods

		/// <summary>
		/// Rewrites the assembly type inside the serialized item text and refreshes the data; an
		/// empty string is left alone.
		/// </summary>
		public void FixAssembly()
		{
			if(!string.IsNullOrEmpty(serializeditem))
			{
				serializeditem = FixAssemblyType.FixDefinitionAssembly(serializeditem);
				UpdateSerializedData();
			}
		}

		public override void ResetPurchaseData()
		{
			// DateTime.MinValue marks the item as never purchased or delivered.
			Item.PurchasedTime = DateTime.MinValue;
			Item.DeliveredTime = DateTime.MinValue;
		}
		#endregion

		
	}
}
