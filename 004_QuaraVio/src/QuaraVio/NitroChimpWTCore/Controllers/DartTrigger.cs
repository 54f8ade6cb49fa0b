/*
 * A looping dart hazard: ShootDart tweens the object to the target, and when the tween completes
 * ResetShootDartCor waits, restores the mesh, start position and collider, and shoots again while
 * canShoot is set. A solid collider that touches the dart in flight triggers ExecuteOil, which
 * raises the oil-hazard events and hides the mesh until the next reset. StopDart only clears the
 * flag, so the loop ends after the current flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.Core.Audio;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class DartTrigger : MonoBehaviour
    {
        public Transform target;
        public float timeDart = 2.0f;
        public MeshRenderer dartMesh;
        public TrailRenderer trailRenderer;
        public AudioManager shootSound;
        /// <summary>
        /// The original position, which will be used to return to the start position.
        /// </summary>
        private Vector3 originalPos;

        /// <summary>
        /// Is it able to shoot?
        /// </summary>
        private bool canShoot;

        /// <summary>
        /// The sphere collider.
        /// </summary>
        private SphereCollider sphereCollider;

        /// <summary>
        /// The track controller.
        /// </summary>
        private TrackController trackController;

        /// <summary>
        /// Gets the track controller instance.
        /// </summary>
        /// <value>The track controller.</value>
        public TrackController TrackController
        {
            get
            {
                // The cached controller is re-resolved whenever it is missing or has been
                // disposed, so a stale instance is never returned.
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();

                        // Double check due to Quavarel behaviour.
                        if (trackController != null && trackController.IsDisposed)
                        {
                            // A resolved but already disposed controller is treated the same as no
                            // controller.
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }

        void Awake()
        {
            // World position captured once; every reset returns the dart here.
            this.originalPos = this.transform.position;
            this.sphereCollider = this.GetComponent<SphereCollider>();
        }

    	void OnTriggerEnter(Collider triggerCollider)
    	{
    		if (!triggerCollider.isTrigger)
    		{
                GameObject objectTrigger = null;

                // For wheel colliders, use the game object of the attached rigidbody.
                if (triggerCollider is WheelCollider)
                {
                    // For a wheel, the vehicle lookup runs on the object that owns the rigidbody,
                    // not on the wheel collider's own object.
                    objectTrigger = triggerCollider.attachedRigidbody.gameObject;
                }
                else
                {
                    objectTrigger = triggerCollider.gameObject;
                }

                if (objectTrigger.layer != Layers.RemoteVehicle)
    			{
                    IVehicleActionObject vehicle = objectTrigger.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;

                    // The vehicle may be null when the object has no IVehicleActionObject;
                    // ExecuteOil still stops the oil and hides the dart in that case.
                    this.ExecuteOil(vehicle);
    			}
    		}
    	}

    	void ExecuteOil(IVehicleActionObject targetVehicle)
    	{
            if(targetVehicle != null)
    		{
    			targetVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
    			// Only the player's vehicle also raises the global event; other vehicles receive
    			// only their own.
    			if(targetVehicle == this.TrackController.PlayerVehicle)
    			{
    				Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
    			}
    		}

    		// Published on every hit, whether or not a vehicle was found.
    		Quavarel.EventAggregator.GetEvent<StopOilEvent>().Publish();

            this.dartMesh.enabled = false;
    	}

        public void ResetShootDart()
        {
            this.trailRenderer.gameObject.SetActive(false);
            this.StartCoroutine("ResetShootDartCor");
        }

        IEnumerator ResetShootDartCor()
        {
            // The wait matches the trail's lifetime before the dart reappears at its start.
            yield return new WaitForSeconds(this.trailRenderer.time);
            this.dartMesh.enabled = true;
            this.transform.position = originalPos;
            this.sphereCollider.enabled = true;
            this.trailRenderer.gameObject.SetActive(true);
            // canShoot is false until ShootDart runs, so ResetShootDart alone resets the dart
            // without relaunching it.
            if(canShoot)
            {
                ShootDart();
                if (this.shootSound != null)
                {
                    this.shootSound.Play(0);
                }
            }
        }

        public void ShootDart()
        {
            canShoot = true;
            // The target position is read once when the tween is built, so moving the target
            // mid-flight has no effect.
            AbstractGoTween dartShooted = Go.to(transform, this.timeDart, new GoTweenConfig().position(target.position, false).onComplete((complete) => 
            {
                StartCoroutine("ResetShootDartCor");
            }));
            dartShooted.play();
        }

        public void StopDart()
        {
            this.canShoot = false;
        }
    }
}
