/*
 * Trigger volume for lane switching. When a vehicle's non-trigger collider enters, it raises
 * laneSwitchTriggerEnter; listeners such as LaneSwitchRule decide whether to act and then call
 * SwitchLane. SwitchLane gets the vehicle's lanes from a track controller resolved through
 * Quavarel and publishes a LaneMainSwitchEvent with the target lane on the vehicle's own event
 * aggregator. In the editor, the trigger's box or sphere is drawn as an orange gizmo. When the
 * component is destroyed in edit mode, it removes itself from the ComposedRaceTrack switcher list.
 */
using System.Collections.Generic;
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.ActionProcessing;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;

[ExecuteInEditMode]
public class TrackLaneSwitcher : MonoBehaviour {
    public delegate void LaneSwitchTriggerEnterDelegate(IVehicleActionObject vehicle);
    /// <summary>
    /// This is a multicast delegate field; it is null when there are no subscribers, which is why
    /// it is checked before being invoked.
    /// </summary>
    public LaneSwitchTriggerEnterDelegate laneSwitchTriggerEnter;

    ITrackController trackController;

    public ITrackController TrackController
    {
        get
        {
     
            // The controller is resolved again whenever the cache is empty or disposed. The
            // property returns null if the controller cannot be resolved or the resolved one is
            // already disposed.
            if (trackController == null || (trackController != null && trackController.IsDisposed == true))
            {
      
                if (Quavarel.CanResolve<ITrackController>())
                {
               
                    trackController = Quavarel.Resolve<ITrackController>();
                  
                    if (trackController != null && trackController.IsDisposed == true)
                        trackController = null;
                }
                else
                {
                   
                    trackController = null;
                }
            }
     
            return trackController;
        }
    }

	/// <summary>
	/// Throws unless TrackController resolves and ActualTargetLaneIndex is a valid index into the
	/// vehicle's lanes.
	/// </summary>
	public void SwitchLane(IVehicleActionObject vehicle, TrackLaneChangeRule rule)
	{
        List<TrackLane> trackLanes = TrackController.GetLanesVehicle(vehicle);

        Quavarel.Log("Switching to lane index = " + rule.ActualTargetLaneIndex);

	    // Because the event is published on the vehicle's own aggregator, only handlers listening
	    // on that vehicle receive it.
	    LaneMainSwitchEvent laneMainSwitchEvent = vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneMainSwitchEvent>();
		LaneMainSwitchEventArguments laneMainSwitchEventArgs = new LaneMainSwitchEventArguments();
		// For example, an ActualTargetLaneIndex of 1 selects the second lane in the list returned
		// for this vehicle.
		laneMainSwitchEventArgs.TargetTrackLane = trackLanes[rule.ActualTargetLaneIndex];
		laneMainSwitchEvent.Publish(laneMainSwitchEventArgs);
	}
	
	void OnTriggerEnter(Collider triggerCollider)
	{
        GameObject collisionObject = null;
		
		// Trigger colliders that enter are ignored; only solid colliders count as vehicles.
		if (!triggerCollider.isTrigger)
        {
            collisionObject = triggerCollider.gameObject;

            // The non-generic GetComponent allows lookup by interface. It searches only the
            // collider's own GameObject, so a vehicle component on a parent object is not found.
            IVehicleActionObject vehicle = collisionObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;

            if (vehicle != null && laneSwitchTriggerEnter != null)
            {

             

                Quavarel.Log("laneSwitchTriggerEnter, " + collisionObject.name);
                laneSwitchTriggerEnter(vehicle);
            }
            
        }
	}
	
    void OnDrawGizmos()
    {
		Gizmos.color = new Color (1.0f, 0.4f, 0.0f, .6f);
		// With this matrix, the collider's local center and size are drawn following the object's
		// position, rotation and scale.
		Gizmos.matrix = gameObject.transform.localToWorldMatrix;
		
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
		if (boxCollider) {
			Gizmos.DrawCube(boxCollider.center, boxCollider.size);
		}
		
		
		// If both a box and a sphere collider are present, both are drawn.
		SphereCollider sphereCollider = gameObject.GetComponent<SphereCollider>();
		if (sphereCollider) {
			Gizmos.DrawSphere(sphereCollider.center, sphereCollider.radius);
		}
    }

    void OnDestroy()
    {       
        if (!Application.isPlaying && ComposedRaceTrack.Instance != null)
        {
            //remove reference to this track lane switcher

            List<TrackLaneSwitcher> tempList = new List<TrackLaneSwitcher>(ComposedRaceTrack.Instance.laneSwitchers);

            
            tempList.Remove(this);

            ComposedRaceTrack.Instance.laneSwitchers = tempList.ToArray();
            
        }
    }
}
