using UnityEngine;

public class TestRot : MonoBehaviour {

	public Transform target;

	// Update is called once per frame
	void Update () 
	{
		Vector3 vec = target.position;
		// Using the own height keeps the rotation to the y axis only, with no pitch.
		vec.y = transform.position.y;
		transform.LookAt(vec);
	}
}
