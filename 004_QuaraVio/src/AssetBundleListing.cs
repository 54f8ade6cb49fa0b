using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bundle listing kept as an asset: the bundle is named after the asset, and the version and
/// per-platform CRCs are stored with it (AssetBundleListingMemory is the in-memory form).
/// </summary>
public class AssetBundleListing : ScriptableObject, IAssetBundleListing
{
	[SerializeField]
	private int version;

	[SerializeField]
	private List<PlatformCrcPair> platformToCrc = new List<PlatformCrcPair>();

	public string Name
	{
		get { return name; }
	}

	public int Version
	{
		get { return version; }
	}

	public List<PlatformCrcPair> PlatformToCrc
	{
		get
		{
			if(platformToCrc == null)
			{
				platformToCrc = new List<PlatformCrcPair>();
			}
			return platformToCrc;
		}
	}
}
