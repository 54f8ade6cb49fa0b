/*
 * Rebuilds a UI layout group on each orientation change reported by OrientationCheck, ignoring
 * changes while portrait is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class reloadLayoutGroupForRotation : MonoBehaviour {

	public LayoutGroup layout;	// Use this for initialization
	void Start () {
		OrientationCheck.OnOrientationChange += ResetLayout;
	}

	private void ResetLayout(DeviceOrientation orientation){
		if (!OrientationCheck.IsPortraitEnabled)
			return;

		// Turning the layout off and back on makes it rebuild.
		layout.enabled = false;
		layout.enabled = true;	
	}

	void OnDestroy () {
		OrientationCheck.OnOrientationChange -= ResetLayout;
	}
}
