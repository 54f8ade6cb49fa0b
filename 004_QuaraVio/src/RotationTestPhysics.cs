/*
 * Physics test that turns the object about world up at rotationSpeed degrees per second and pushes
 * it forward by forceStrength on each Space press. Every physics step it also strips positive
 * local sideways speed.
 */
using UnityEngine;

public class RotationTestPhysics : MonoBehaviour {
   public float rotationSpeed = 10;
   public float forceStrength = 100;

	// Use this for initialization
	void Start () {	}
	
	// Update is called once per frame
	void Update () {
      ApplyForce();
   }

   void FixedUpdate () {
      Rotate();
      RemoveLateralSpeed();
   }

   private void Rotate() {
      transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
   }

   private void RemoveLateralSpeed() {
      Vector3 vel = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
      // Only rightward local speed above 0.5 is zeroed. For example, local velocity (0.8, 0, 5)
      // becomes (0, 0, 5), while (-2, 0, 5) is left unchanged.
      if (vel.x > 0.5f) {
         vel.Set(0, vel.y, vel.z);
         GetComponent<Rigidbody>().velocity = transform.TransformDirection(vel);
      }
   }

   private void ApplyForce() {
      if (Input.GetKeyDown(KeyCode.Space)) {
         transform.GetComponent<Rigidbody>().AddForce (transform.forward * forceStrength);
      }
   }
}
