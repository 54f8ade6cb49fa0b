/*
 * Keeps a Unity asset listing bundle entries by name, updated from listings and queried when
 * deciding what goes into a build. AddIndexedAsset updates an entry in place when its name is
 * already present, so names stay unique as long as entries are added only through it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AssetBundleIndex : ScriptableObject {
	public List<AssetBundleIndexEntry> indexedAssets;

	// Anytime this is changed, you need to rebuild all bundles.
	public string minimumRequiredVersion = "0.0.10.28";

	#region Update Flags

	/// <summary>
	/// A null listing logs an error and breaks into the debugger instead of adding anything.
	/// </summary>
	public void AddIndexedAsset(IAssetBundleListing assetBundleListing)
	{
		if(assetBundleListing != null)
		{
			AssetBundleIndexEntry entry = FindAssetBundleByName(assetBundleListing.Name);
			if(entry == null)
			{
				entry = new AssetBundleIndexEntry();
				this.indexedAssets.Add(entry);
			}

			entry.name = assetBundleListing.Name;
			entry.version = assetBundleListing.Version;	
			entry.platformToCrc = assetBundleListing.PlatformToCrc;
		}
		else
		{
			Debug.LogError("Asset bundle listing null");
			Debug.DebugBreak();
		}

		
	}

	public AssetBundleIndexEntry FindAssetBundleByName(string name)
	{
		return indexedAssets.FirstOrDefault(x => x.name == name);
	}

	/// <summary>
	/// Names not yet in the index default to included, indexed names follow their includeBuild
	/// flag, and null or unnamed listings are excluded.
	/// </summary>
	public bool IncludeAsset(IAssetBundleListing bundleItem)
	{
		var include = false;
		if(bundleItem != null && !string.IsNullOrEmpty(bundleItem.Name))
		{
			var existingEntry = indexedAssets.FirstOrDefault(x => x.name == bundleItem.Name);
			if(existingEntry == null)
			{
				include = true;
			}
			else
			{
				include = existingEntry.includeBuild;
			}
		}
		return include;
	}

	public bool IsAssetEntryIncluded(AssetBundleIndexEntry entry)
	{
		// Both name and version must match, so an entry whose version differs from the indexed one
		// counts as not included.
		var entryToFind = indexedAssets.FirstOrDefault(x=>x.name == entry.name && x.version == entry.version);
		return entryToFind != null;
	}

	#endregion
}
