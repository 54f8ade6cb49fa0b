/*
 * Asset collection of store item assets that can be viewed through an optional filter. When
 * IsFiltered is set and a predicate exists, Collection builds a fresh array of matching
 * definitions on each access. While filtered, insertion is refused and adding is allowed only when
 * FilterAddAction can adapt the new item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core.AssetCollections;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	public class StoreItemAssetCollection : AssetCollection<StoreItemAsset>
	{
		#region IAssetCollection implementation

		public override ICollection Collection
		{
			get
			{
				ICollection result = base.Collection;
				if(IsFiltered && FilterPredicate != null)
				{
					result = definition.Where(FilterPredicate).ToArray();
				}
				return result;
			}
		}

		public Action<StoreItemAsset> FilterAddAction { get; set; }
		public Func<StoreItemAsset, bool> FilterPredicate { get; set; }
		public bool IsFiltered { get; set; }
		#endregion
		public StoreItemAssetCollection(): base()
		{

		}

		#region IAssetCollectionManageable implementation
		
		public override QuaraVio.Contracts.IAssetCollectionItem AddItem()
		{
			QuaraVio.Contracts.IAssetCollectionItem item = base.AddItem();
			// The add action runs on each newly added item; with no filter it still runs if it is
			// set.
			if(CanAddItem() && FilterAddAction != null)
			{
				FilterAddAction(item as StoreItemAsset);
			}
			return item;
		}

		public override bool CanAddItem()
		{
			return !IsFiltered ||
				(IsFiltered && FilterAddAction != null);
		}

		public override bool CanInsertItem()
		{
			return !IsFiltered;
		}

		public override bool CanRepositionItem()
		{
			return true;
		}

		#endregion

		#region Implementation details, only for testing purposes

		[ContextMenu("Fix assembly type")]
		public void FixAssembly()
		{
			// Iterates Collection, so while a filter is active only matching assets are fixed.
			foreach(StoreItemAsset storeItemAsset in Collection)
			{
				storeItemAsset.FixAssembly();
			}
		}
		#endregion
	}
}
