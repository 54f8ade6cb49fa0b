/*
 * Each frame, draws a unit-length debug line from the object along its forward direction flattened
 * onto the horizontal plane.
 */
using UnityEngine;

public class TestVector : MonoBehaviour {

  Vector3 pos;

	void Update () {
	
    Vector3 flatForward = this.transform.forward;
    flatForward = new Vector3(flatForward.x, 0, this.transform.forward.z);

    Vector3 line = transform.position+flatForward.normalized;
    Debug.DrawLine(transform.position, line); 
	}
}
