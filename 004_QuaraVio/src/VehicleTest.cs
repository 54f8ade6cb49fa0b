/*
 * Bike physics test. Every physics step it applies the inspector centerOfMass and drives the rear
 * wheel with motorTorque. While W is held it also adds wheelieTorque about the local x axis,
 * unless the tilt from world up exceeds angleLimit. A gizmo marks the center of mass.
 */
using UnityEngine;

public class VehicleTest : MonoBehaviour 
{
    #region Fields

    public float motorTorque;
    public float wheelieTorque;

    public Vector3  centerOfMass;

    public WheelCollider rearWheel;
    public Rigidbody vehicleRigidBody;

    public Vector3 forcePosition;
    public Vector3 forceToApply;

    private bool doWheelie;
    public float angleLimit = 15f;

    #endregion

    #region Methods

    void Update() {
        // Read every frame, so a wheelie cancelled for tilt in FixedUpdate resumes on the next
        // frame if W is still held.
        doWheelie = Input.GetKey(KeyCode.W);
        Debug.Log("velocity = " + this.vehicleRigidBody.velocity.magnitude);
    }

	void FixedUpdate () {
        UpdateCenterOfMass();
	    float angle = Vector3.Angle(transform.up,Vector3.up);
        // Example: with angleLimit 15 and a 20 degree tilt, no wheelie torque is added in this
        // step.
        if(angle > angleLimit) {
            doWheelie = false;
        }
        if(doWheelie) {
            UpdateWheelie();
        }
        rearWheel.motorTorque = motorTorque;
	}

    private void UpdateWheelie() {
        this.vehicleRigidBody.AddRelativeTorque(Vector3.right *this.wheelieTorque);
    }

    private void UpdateCenterOfMass() {
        this.vehicleRigidBody.centerOfMass = this.centerOfMass;
    }

    void OnDrawGizmos() {
      Gizmos.color = Color.yellow;
      Gizmos.DrawSphere(this.vehicleRigidBody.transform.TransformPoint(this.centerOfMass),0.2f);
    }

    #endregion
}
