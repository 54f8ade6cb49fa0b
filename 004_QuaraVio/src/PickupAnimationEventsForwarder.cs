/*
 * Passes the SpawnCompleted animation event on to a TrackObjectBaseTrigger: the assigned target if
 * there is one, otherwise by sending the message up the hierarchy.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore;

public class PickupAnimationEventsForwarder : MonoBehaviour {

    public TrackObjectBaseTrigger target;

    private bool forwarding;

    void Reset() {
		target = GetComponentInParent<TrackObjectBaseTrigger>();
	}
	
	public void SpawnCompleted(){
		if(target != null){
			target.SpawnCompleted();
		} else if(!forwarding){
			// SendMessageUpwards also calls SpawnCompleted on this object, so this flag stops that
			// call from sending the message again.
			forwarding = true;
			try {
				SendMessageUpwards("SpawnCompleted");
			} finally {
				forwarding = false;
			}
		}
	}
}
