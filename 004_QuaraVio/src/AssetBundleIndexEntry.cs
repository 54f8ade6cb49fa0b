using UnityEngine;
using System.IO;
using System;
using System.Linq;
using System.Collections.Generic;

using QuaraVio.Core;

[Serializable]
public class AssetBundleIndexEntry
{

	#region Static naming conventions

	public static char[] BUNDLE_SEPARATOR = new char[]{'@'};
	public const string BUNDLE_PATH_PATTERN = "{0}{1}@{2}";  // {0} = BUNDLE_PREFIX, {1} = bundle key, {2} = prefab name
	public const string BUNDLE_PREFIX = "bundle://";
	public const string URL_PATTERN = "{0}_{1}_{2}.unity3d";  //{0} = bundle name, {1} = version, {2} = platform
	/// <summary>
	/// Computed once, when the type is first initialised, from Application.dataPath.
	/// </summary>
	static string localBundlePath = string.Format("{0}/GameAssets/Bundles/", Application.dataPath);

	#endregion
	

	#region Properties

	public static string LocalBundlePath { get { return localBundlePath; } }

	public string CurrentPlatform
	{
		get
		{
			return "Android";
		}
	}

	public string GroupName
	{
		get
		{
			return GetGroupNameFromString(name);
		}
	}

	#endregion

	#region static helper methods

	/// <summary>
	/// Returns the text before the first underscore, so "ui_menu_main" gives "ui". A name with no
	/// underscore, or a null or empty name, gives an empty string.
	/// </summary>
	public static string GetGroupNameFromString(string name)
	{
		var grp = string.Empty;
		if(!string.IsNullOrEmpty(name))
		{
			var j = name.IndexOf('_');
			if(j > -1)
			{
				grp = name.Substring(0,j);
			}
		}

		return grp;
	}
	
	public static string GetPathFromKeyName(string bundleKey, string assetName)
	{
		return string.Format(BUNDLE_PATH_PATTERN, BUNDLE_PREFIX, bundleKey, assetName);
	}

	public static bool ParseAbsolutePath(string prefabAbsolutePath, out string bundleKey, out string assetName)
	{
		bool parsedOk = false;
		bundleKey = string.Empty;
		assetName = string.Empty;

		if(PathIsBundleAbsolutePath(prefabAbsolutePath))
		{
			// Replace strips every occurrence of the prefix, not only the leading one.
			var path = prefabAbsolutePath.Replace(BUNDLE_PREFIX, string.Empty);
			var bits = path.Split(BUNDLE_SEPARATOR);
			if(bits.Length > 0)
			{
				parsedOk = true;
				bundleKey = bits[0];
			}
			if(bits.Length > 1)
			{
				assetName = bits[1];
			}
		}
		return parsedOk;
	}

	public static bool PathIsBundleAbsolutePath(string prefabAbsolutePath)
	{
		return !string.IsNullOrEmpty(prefabAbsolutePath) && prefabAbsolutePath.IndexOf(BUNDLE_PREFIX)==0;
	}


	#endregion
	
	#region Public Methods

	public string GetBundleUrl(string baseBundleUrl)
	{
		return GetBundleUrl(baseBundleUrl, this.version);
	}

	public string GetBundleUrl(string baseBundleUrl, int requestVersion)
	{
		// With name "ui_menu", version 3 and platform "Android", the file part is
		// "ui_menu_3_Android.unity3d", which Path.Combine appends to the base.
		var url = Path.Combine(baseBundleUrl, string.Format(URL_PATTERN, name, requestVersion, CurrentPlatform));
		Debug.Log(string.Format("Bundle url {0}", url));
		if(string.IsNullOrEmpty(url)) Debug.LogError(string.Format("Url not created for bundle {0}", name));
		return url;
	}

	public uint GetCrcForPlatform(string platform)
	{
		if(this.platformToCrc == null)
		{
			this.platformToCrc = new List<PlatformCrcPair>();
		}
		var item = this.platformToCrc.FirstOrDefault(x=>x.platform == platform);
		// A missing platform and a stored CRC of zero both return 0.
		return (item != null ? item.Crc : 0);
	}

	/// <summary>
	/// Get target local bundle url for editing/accessing unversioned bundles
	/// </summary>
	public string GetLocalBundleUrl()
	{
		return GetBundleUrl(localBundlePath);
	}

	#endregion

	#region Public Members

	public int version;
	public bool includeBuild=true;
	public string name = string.Empty;
	public List<PlatformCrcPair> platformToCrc = new List<PlatformCrcPair>();


	#endregion

}
