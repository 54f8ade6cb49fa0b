using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// One asset of a bundle listing, with the object to pack for each platform.
/// </summary>
[Serializable]
public class AssetBundleEntry
{
	public List<PlatformAssetPair> platformAssets = new List<PlatformAssetPair>();

	/// <summary>
	/// The asset given for the platform; null when it has none (AssetBundleListingMemory then
	/// falls back to the "Default" platform).
	/// </summary>
	public UnityEngine.Object GetAssetForPlatform(string platform)
	{
		if(this.platformAssets == null)
		{
			this.platformAssets = new List<PlatformAssetPair>();
		}
		var item = this.platformAssets.FirstOrDefault(x => x.platform == platform);
		return (item != null ? item.asset : null);
	}
}
