using UnityEngine;

public class TestTime : MonoBehaviour {

	// Use this for initialization
	void Start () {

    // Local time plus 24 hours, printed in the current culture's date format.
    System.DateTime difDate = System.DateTime.Now.AddHours(24);

    Debug.Log("--> DateTime: " + difDate);
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
