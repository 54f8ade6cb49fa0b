/*
 * Serializable pairing of a platform name with the Unity asset used for it.
 */
using UnityEngine;
using System;

[Serializable]
public class PlatformAssetPair {

	public string platform;
	public UnityEngine.Object asset;

}
