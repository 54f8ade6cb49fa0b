/*
 * Serializable pairing of a cylinder count with motorcycle engine settings.
 */
using UnityEngine;

[System.Serializable]
public class VehicleEngine {
	public int cylinders;
	public MotorcycleEngineSettingsAsset engineSettings;
}
