using UnityEngine;

public class MapDebugHUD : MonoBehaviour {
    public GameObject rootObject;	
	
	// Update is called once per frame
	void Update () {
        if (SROptions.Current != null) {
            rootObject.SetActive(SROptions.Current.ShowDebugHUD);
	    }
	}
}
