/*
 * Applies a constant torque around the object's right axis on every physics step, using an
 * editable center of mass that starts at the Rigidbody's own.
 */
using UnityEngine;

public class TestRotation : MonoBehaviour
{
    public Vector3 centerOfMass;

    public float torque = 10.0f;

    private Rigidbody rigid;

    private Vector3 originalCenterOfMass;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        originalCenterOfMass = rigid.centerOfMass;
        centerOfMass = originalCenterOfMass;
    }

    void FixedUpdate()
    {
        rigid.centerOfMass = centerOfMass;
        // VelocityChange ignores inertia, so a torque of 10 at the default 0.02 s step adds 0.2
        // rad/s per step.
        rigid.AddTorque(transform.right * torque * Time.fixedDeltaTime, ForceMode.VelocityChange);
    }
}
