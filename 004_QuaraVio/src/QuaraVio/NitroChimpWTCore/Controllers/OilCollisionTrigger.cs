/*
 * Makes vehicles that drive into the trigger slip by raising OilHazardCollidedEvent on the
 * vehicle's own event aggregator, plus a global event when the vehicle is the player's.
 * OnTriggerEnter finds the vehicle behind a collider and hands it to ExecuteOil, which subclasses
 * override to filter or consume. ExplodeHazard runs at most once until HazardDestroyed is cleared
 * again; it drops the hazard onto physics and schedules the effect and the restore. The track
 * controller is fetched lazily from the Quavarel container.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Oil Trigger")]
    public class OilCollisionTrigger : HazardCollisionTrigger
    {
        private TrackController trackController;

        [SerializeField]
        protected AudioManager soundFX;

        public override bool IsRespawnOnly
        {
            get
            {
                return true;
            }
            protected set
            {
                base.IsRespawnOnly = false;
            }
        }

        /// <summary>
        /// Re-resolves the controller whenever the cached one is missing or disposed. Returns null
        /// if it cannot be resolved or if the resolved one is already disposed.
        /// </summary>
        public TrackController TrackController
        {
            get
            {
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();

                        if (trackController != null && trackController.IsDisposed)
                        {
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

        public override void ExplodeHazard(Vector3 explodeInitialPoint)
        {
            // HazardDestroyed is set on the first explosion, so later calls do nothing while it
            // stays set.
            if (!IsIndestructible && !HazardDestroyed)
            {
                HazardDestroyed = true;
                if (MyRigidbody != null && changeRigidbody)
                {
                    MyRigidbody.isKinematic = false;
                    MyRigidbody.useGravity = true;
                }

                if (hazardColliderGameObjectCache != null)
                {
                    hazardColliderGameObjectCache.layer = (int)LayerUsage.DestroyedNoPassThrough;
                }

                // Points away from the blast. For example, a hazard at (0,0,5) and a blast at
                // (0,0,0) give (0,0,1).
                blastDirection = (MyTransform.position - explodeInitialPoint).normalized;
                // ExplodeEffect runs 0.1 seconds later, and RestoreHazard runs after respawnTime
                // seconds.
                Invoke("ExplodeEffect", 0.1f);

                Invoke("RestoreHazard", respawnTime);
            }
        }

        protected override void Reset()
        {
            IsRespawnOnly = false;

            base.Reset();
        }

        protected override void Start()
        {
            base.Start();
            ThisHazardType = HazardType.Oil;
        }

        protected override void OnTriggerEnter(Collider triggerCollider)
        {
            // Only solid colliders count; trigger volumes entering this trigger are ignored.
            if (!triggerCollider.isTrigger)
            {
                GameObject collider = null;
                // For a wheel collider, the vehicle component is looked up on its attached
                // rigidbody's object rather than on the wheel's own object.
                var wheelCollider = triggerCollider as WheelCollider;
                if (wheelCollider != null)
                {
                    collider = wheelCollider.attachedRigidbody.gameObject;
                }
                else
                {
                    collider = triggerCollider.gameObject;
                }

                if (collider.layer != (int)LayerUsage.NonRepositionableDynamic)
                {
                    // An object without IVehicleActionObject gives null, which ExecuteOil ignores.
                    IVehicleActionObject vehicle = collider.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                    ExecuteOil(vehicle);
                }
            }
        }

        protected virtual void ExecuteOil(IVehicleActionObject targetVehicle)
        {
            if (targetVehicle != null)
            {
                targetVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();

                // Every vehicle hit gets the local event, but the global event is raised only for
                // the player's vehicle.
                if (targetVehicle == TrackController.PlayerVehicle)
                {
                    Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
                }
            }
        }
    }
}
