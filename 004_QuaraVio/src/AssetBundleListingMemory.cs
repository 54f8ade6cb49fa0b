/*
 * Holds a bundle listing in memory as an IAssetBundleListing. The constructor switches on all four
 * build flags and allocates empty asset and CRC lists, so AddCrc and GetListingForPlatform work
 * straight away. GroupName applies the same before-first-underscore rule as
 * AssetBundleIndexEntry.GetGroupNameFromString.
 */
using UnityEngine;
using System.Linq;
using System;

using System.Collections.Generic;

public class AssetBundleListingMemory : IAssetBundleListing
{

	public AssetBundleListingMemory()
	{
		CompleteAsset = true;
		Compressed = true;
		Deterministic = true;
		GatherDependencies = true;
		Assets = new List<AssetBundleEntry>();
		PlatformToCrc = new List<PlatformCrcPair>();

	}

	#region Fields

	public List<AssetBundleEntry> Assets{get;set;}
	public bool CompleteAsset { get; set; }
	public bool Compressed { get; set; }
	public bool Deterministic{ get; set; }
	public bool GatherDependencies { get; set; }
	public string GroupName
	{
		get
		{
			var grp = string.Empty;
			if(!string.IsNullOrEmpty(Name))
			{
				var j = Name.IndexOf('_');
				if(j > -1)
				{
					grp = Name.Substring(0,j);
				}
			}
			
			return grp;
		}
	}
	public string Name { get; set; }
	public List<PlatformCrcPair> PlatformToCrc{get;set;}
	public int Version { get; set; }


	#endregion

	#region Methods

	public void AddCrc(string platform, uint crc)
	{
		// Replaces the CRC when the platform is already listed, so each platform appears at most
		// once when added through here.
		var existingCrc = PlatformToCrc.FirstOrDefault(x => x.platform == platform);
		if(existingCrc==null)
		{
			existingCrc = new PlatformCrcPair(); 
			PlatformToCrc.Add(existingCrc);
		}
		
		existingCrc.platform = platform;
		existingCrc.Crc = crc;
	}

	public uint GetCrcForPlatform(string platform)
	{
		if(this.PlatformToCrc == null)
		{
			this.PlatformToCrc = new List<PlatformCrcPair>();
		}
		var item = this.PlatformToCrc.FirstOrDefault(x=>x.platform == platform);
		return (item != null ? item.Crc : 0);
	}

	
	#endregion

	
	public List<UnityEngine.Object> GetListingForPlatform(string platform)
	{

		// The result has one element per entry, in the same order. An entry with no usable asset
		// for the platform falls back to its "Default" asset, which may itself be null.
		return Assets.ConvertAll<UnityEngine.Object>(x =>
		                                {
			var asset = x.GetAssetForPlatform(platform);
			// Unity's bool conversion treats both null and destroyed objects as missing.
			if(!asset)
			{
				return x.GetAssetForPlatform("Default");
			}
			return asset;
		}
		                                            
		                                           ).ToList<UnityEngine.Object>();
	}


}
