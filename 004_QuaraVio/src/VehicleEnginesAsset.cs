/*
 * Finds the engine whose cylinders equal the given value; on no match, logs, pauses the editor and
 * returns the first.
 */
using UnityEngine;

public class VehicleEnginesAsset : ScriptableObject {
	public VehicleEngine[] engines;

	public VehicleEngine GetEngineInfo(int ccValue) {
		for (int i = 0; i < engines.Length; i++) {
			if (engines[i].cylinders == ccValue)
				return engines[i];
		}

		Debug.LogError("Bike cc category not supported, cc = " + ccValue);
		Debug.Break();

		return engines[0];
	}
}
