/*
 * A breakable piece that stores its local pose on Awake. HitPart pushes it with a velocity change
 * and plays its optional particle effect and sound; ResetProp puts it back.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
public class HittablePart : MonoBehaviour {

	public ParticleSystem effect;
	public Rigidbody MyRigidbody{ get; set; }
	private Vector3 positionOriginal;
	private Quaternion rotationOriginal;
	// Use this for initialization
	void Awake ()
	{
		MyRigidbody = GetComponent<Rigidbody> ();
		positionOriginal = transform.localPosition;
		rotationOriginal = transform.localRotation;
	}

	public void HitPart(Vector3 force)
	{
		// VelocityChange ignores mass, so every piece reacts the same to one force.
		MyRigidbody.AddForceAtPosition (force, MyRigidbody.centerOfMass, ForceMode.VelocityChange);
		if (effect != null) {
			effect.Play ();
		}
		if (GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource> ().Play ();
		}
	}

	public void ResetProp()
	{
		// Sleeping first stops residual motion before the pose is restored.
		MyRigidbody.Sleep ();
		transform.localPosition = positionOriginal;
		transform.localRotation = rotationOriginal;
	}
}
}
