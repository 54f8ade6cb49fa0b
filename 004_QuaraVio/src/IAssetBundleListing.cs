using System.Collections.Generic;

/// <summary>
/// The contents list of one asset bundle as the bundle index reads it: its name, the version it
/// was built at and the CRC of its build for each platform.
/// </summary>
public interface IAssetBundleListing
{
	string Name { get; }

	int Version { get; }

	List<PlatformCrcPair> PlatformToCrc { get; }
}
