/*
 * Test rig that runs in the editor and in play mode. It keeps a Rigidbody's roll at zero, applies
 * the configured center of mass every frame, lets the bracket keys push the body sideways and S
 * stop it, and draws gizmos for the center of mass.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AddForceTest : MonoBehaviour
{
    public Rigidbody target;
    public Vector3 centerOfMass;
    public float forceStrength = 10000f;
    public bool freezeRoll = true;


    void Update()
    {
        if (!target) return;

        if (freezeRoll) {
            Vector3 euler = target.transform.localEulerAngles;
            euler.z = 0;
            target.transform.localEulerAngles = euler;
        }
        

        target.centerOfMass = centerOfMass;

        if (Input.GetKeyDown(KeyCode.LeftBracket)) {
            target.AddRelativeForce(-Vector3.right * forceStrength);
        }

        if (Input.GetKeyDown(KeyCode.RightBracket)) {
            target.AddRelativeForce(Vector3.right * forceStrength);
        }

        if (Input.GetKeyDown(KeyCode.S)) {
            target.velocity = Vector3.zero;
        }
    }


    void FixedUpdate()
    {
    }


    void OnDrawGizmos()
    {
        if (!target) return;

        Gizmos.color = Color.red;
        // The local-space centerOfMass is drawn as a world position, so it lines up with the cyan
        // sphere only for a body at the origin with no rotation.
        Gizmos.DrawSphere(target.centerOfMass, 0.1f);
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(target.worldCenterOfMass, 0.1f);
    }
}
