/*
 * Keeps a root object's active state matched to SROptions.Current.EnableDebugOptions, checking on
 * Awake and every frame and calling SetActive only when the two differ.
 */
using UnityEngine;

public class ToggleDebugOptions : MonoBehaviour {
	public GameObject rootObject;	

	// Use this for initialization
	void Awake () {
	    if (SROptions.Current != null && rootObject.activeSelf != SROptions.Current.EnableDebugOptions) {
            rootObject.SetActive(SROptions.Current.EnableDebugOptions);
	    }
	}
	
	// Update is called once per frame
	void Update () {
	    if (SROptions.Current != null && rootObject.activeSelf != SROptions.Current.EnableDebugOptions) {
            rootObject.SetActive(SROptions.Current.EnableDebugOptions);
	    }	
	}
}
