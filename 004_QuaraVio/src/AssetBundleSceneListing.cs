/*
 * A listing type for scenes that adds no members to AssetBundleListing.
 */
using UnityEngine;


public class AssetBundleSceneListing : AssetBundleListing {

	public AssetBundleSceneListing()
	{

	}
}
