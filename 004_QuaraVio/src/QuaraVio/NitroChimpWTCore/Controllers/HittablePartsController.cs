/*
 * An obstacle that shatters into child parts. A projectile hit, a vehicle hit when the obstacle is
 * not a hazard, or a hit by a shielded or invulnerable vehicle calls BreakObstacle. BreakObstacle
 * shows and pushes the parts, plays a sound, hides the mesh, disables the collider and schedules
 * ResetProp after 4 s. An unprotected vehicle hitting a hazard receives a wall crash instead.
 * ResetProp retries every 4 s until no HittablePropVisible is visible.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Core.EventAggregator.Events;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
public class HittablePartsController : MonoBehaviour {

	public AudioManager audio;
	public GameObject partsParent;
	public GameObject meshObject;
	public HittablePart[] parts;
	public HittablePropVisible[] partsVisible;
    public bool isHazard = true;

	private Vector3 respawnPosition;
	public Transform respawnPositionTrans;
    
	private Rigidbody myRigidbody;
	private Vector3 positionOriginal;
	private Quaternion rotationOriginal;
	private BoxCollider boxCollider;
	LayerMask hitLayer = (1 << Layers.Vehicle) | (1 << 14);


	public Vector3 RespawnPosition {
		get {
			if (respawnPositionTrans != null) {
				return respawnPositionTrans.position;
			}
			return respawnPosition;
		}
	} 

	void Awake () 
	{
		// Parts stay hidden until a break reveals them.
		partsParent.SetActive (false);
		myRigidbody = GetComponent<Rigidbody> ();
		boxCollider = GetComponent<BoxCollider> ();
		positionOriginal = transform.localPosition;
		rotationOriginal = transform.localRotation;
		myRigidbody.Sleep ();
	}

	void OnCollisionEnter(Collision collision) 
	{
		if (collision != null && collision.contacts.Length > 0) 
		{
			// Only the first contact decides who hit the obstacle.
			GameObject responder = collision.contacts[0].otherCollider.gameObject;
		    if (responder.layer == Layers.Projectile)
		    {
		        BreakObstacle(collision);
		    }
            else if (responder.layer == Layers.Vehicle)
            {
                var crasher = responder.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                if (crasher != null)
                {
                    if (isHazard)
                    {
                        if(crasher.IsInvulnerable || crasher.IsShielded)
                        {
                            BreakObstacle(collision);
                        }
                        else
                        {
                            CrashTrigger.SendCrashMessage(crasher, CrashResponsible.Wall);
                        }
                    } else {
                        BreakObstacle(collision);
                    }
                }   
            }
		}
	}

	void BreakObstacle(Collision collision)
	{
		partsParent.SetActive (true);
		// Each part is pushed once per contact point, so two contacts push every part twice.
		// Example: relative speed 20 pushes 5 along the normal.
		foreach(ContactPoint entryPoint in collision.contacts)
		{
			for(int i = 0;i < parts.Length; i ++)
			{
				parts[i].HitPart (entryPoint.normal * collision.relativeVelocity.magnitude / 4);
			}
		}

		if (audio != null)
        {
			audio.Play (0);
		}
		// Started by name so that ResetProp can stop it with StopCoroutine.
		StartCoroutine ("DisableCollider");
		meshObject.SetActive (false);
		Invoke ("ResetProp", 4f);

	}

	IEnumerator DisableCollider()
	{
		// The collider stays enabled for one frame after the break.
		yield return null;
		boxCollider.enabled = false;
	}
		

	/// <summary>
	/// An empty partsVisible array counts as unseen, so the reset happens at once.
	/// </summary>
	public void ResetProp()
	{
		bool visible = false;
		for (int i = 0; i < partsVisible.Length; i++) 
		{
			if (partsVisible [i].Visible) 
			{
				visible = true;
				break;
			}
		}
		if (!visible) {
			StopCoroutine ("DisableCollider");
			boxCollider.enabled = true;
			meshObject.SetActive (true);
			partsParent.SetActive (false);
			myRigidbody.Sleep ();
			transform.localPosition = positionOriginal;
			transform.localRotation = rotationOriginal;
			for (int i = 0; i < parts.Length; i++) {
				parts [i].ResetProp ();
			}
		} else {
			Invoke ("ResetProp", 4f);
		}
	}


}
}
