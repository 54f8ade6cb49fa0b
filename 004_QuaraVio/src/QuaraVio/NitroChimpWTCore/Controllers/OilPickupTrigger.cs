/*
 * Oil dropped by a pickup. It falls under physics, becomes visible and slippery once it lands, and
 * is consumed by the first vehicle that drives through it. PlayEffect runs PlaceOil: this
 * activates and reparents the oil under the GameSetup object, turns on gravity, enables the
 * collider one frame later and schedules a timeout. ActivateOil is scheduled 0.3 seconds out.
 * OnTriggerEnter reveals the slick on floor or terrain contact, and once active it passes vehicle
 * contacts to the base class. StopEffect, reached by a hit, the timeout or race start/finish,
 * hides the oil and returns it to its pool wrapper. A race restart or leaving the race recycles it
 * at once.
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Oil pickup Trigger")]
    public class OilPickupTrigger : OilCollisionTrigger, IVehiclePickupEffect, IVehiclePartEffect
    {
        [SerializeField]
        private ParticleSystem ignitionParticles;
        [SerializeField]
        private Transform ignitionTransform;
        [SerializeField]
        private Projector meshProjector;

        /// <summary>
        /// Set true by ActivateOil 0.3 seconds after placement; only then do vehicle contacts apply
        /// the oil.
        /// </summary>
        public bool isOilActive = false;

        /// <summary>
        /// Seconds between placement and the oil becoming active.
        /// </summary>
        private float oilActivationTime = 0.3f;
        /// <summary>
        /// Seconds the oil may fall without touching floor or terrain before PretouchTimeout
        /// removes it.
        /// </summary>
        private float oilPretouchLifeTime = 5f;

        /// <summary>
        /// Cached object tagged GameSetup; placed oil is reparented under it.
        /// </summary>
        private GameObject gameSetupGameObject;

        public PickupEffectType PickupType { get { return PickupEffectType.Oil; } }

        public bool Emiting { get { return isOilActive; } }
        public PreAllocatedObject OilPreAllocatedObject { get; set; }
        public IVehicleActionObject VehicleActivatedEffect { get; protected set; }
        public IVehicleActionObject Owner { get { return VehicleActivatedEffect; } }
        protected bool TouchedFloor { get; set; }

        public void PlayEffect(int vehicleId)
        {
            PlayEffect();
        }

        /// <summary>
        /// Records the vehicle as owner before playing. A null vehicle plays nothing and leaves the
        /// owner unchanged.
        /// </summary>
        public virtual void PlayEffect(IVehicleActionObject vehicle)
        {
            if (vehicle != null)
            {
                VehicleActivatedEffect = vehicle;
                PlayEffect(vehicle.GetInstanceID());
            }
        }

        protected override void Start()
        {
            base.Start();
            // These two handlers stay subscribed for the object's whole life, so a restart or
            // leaving the race recycles any placed oil. OnDestroy removes them.
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RecycleObjectImmediately);
            Quavarel.EventAggregator.GetEvent<LeaveRaceEvent>().Subscribe(RecycleObjectImmediately);
        }

        public void PlayEffect()
        {
            PlaceOil();
            Invoke("ActivateOil", oilActivationTime);

            // These handlers are added on each placement and removed again in StopEffect.
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
        }

        public void StopEffect(bool includeSound)
        {
            // Cancels pending timers so a stopped oil cannot later activate itself or time out.
            CancelInvoke("ActivateOil");
            CancelInvoke("PretouchTimeout");
            CancelInvoke("ActivateCollider");

            isOilActive = false;

            if (MyRigidbody != null)
            {
                MyRigidbody.isKinematic = true;
            }

            if (HazardRenderer != null)
            {
                HazardRenderer.enabled = false;
            }

            if (HazardCollider != null)
            {
                HazardCollider.enabled = false;
            }

            // Reattaches the ignition particles that PlaceOil detached, so they go back into the
            // pool with the oil.
            if (ignitionTransform != null)
            {
                ignitionTransform.parent = MyTransform;
            }


            if (meshProjector != null)
            {
                meshProjector.enabled = false;
            }

            MyTransform.localRotation = Quaternion.identity;

            // Without a pool wrapper, the oil is only hidden and disabled here, not recycled.
            if (OilPreAllocatedObject != null)
            {
                MyTransform.parent = OilPreAllocatedObject.MyTransform;
                OilPreAllocatedObject.RecycleObject();
            }

            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);

            if (soundFX != null)
            {
                // Sound is stopped only when includeSound is true.
                if (includeSound)
                {
                    soundFX.StopAllClips();
                }
            }
        }

        protected override void Reset()
        {
            // Editor reset. It takes the first child particle system and projector, moves the
            // object to the DynamicHazard layer and starts with the collider off.
            ignitionParticles = GetComponentInChildren<ParticleSystem>();

            if (ignitionParticles != null)
            {
                ignitionTransform = ignitionParticles.GetComponent<Transform>();
            }


            meshProjector = GetComponentInChildren<Projector>();

            if (MyGameObject != null)
            {
                MyGameObject.layer = (int)LayerUsage.DynamicHazard;
            }

            if (HazardCollider != null)
            {
                HazardCollider.enabled = false;
            }

            TouchedFloor = false;
        }

        protected override void OnDestroy()
        {
            // The event handlers are removed only if the object was not already disposed.
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceRestart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RecycleObjectImmediately);
                Quavarel.EventAggregator.GetEvent<LeaveRaceEvent>().Unsubscribe(RecycleObjectImmediately);

                ignitionTransform = null;
            }

            base.OnDestroy();
        }

        protected override void OnTriggerEnter(Collider triggerCollider)
        {
            GameObject collider = triggerCollider.gameObject;
            // Landing on floor or terrain ends the pretouch timeout and freezes the body in place.
            // It also reveals the slick: renderer, projector, and a collider switched to trigger
            // mode.
            if (collider.layer == (int)LayerUsage.Floor || collider.layer == (int)LayerUsage.Terrain)
            {
                CancelInvoke("PretouchTimeout");

                TouchedFloor = true;
                MyRigidbody.isKinematic = true;

                if (HazardRenderer != null)
                {
                    HazardRenderer.enabled = true;
                }

                if (HazardCollider != null)
                {
                    HazardCollider.isTrigger = true;
                }

                if (meshProjector != null)
                {
                    meshProjector.enabled = true;
                }


            }

            // The floor check above always runs, but vehicle contacts reach the base handling only
            // after activation.
            if (Emiting)
            {
                base.OnTriggerEnter(triggerCollider);
            }
        }

        protected override void ExecuteOil(IVehicleActionObject targetVehicle)
        {
            if (targetVehicle != null)
            {
                // Shielded or super-chilli vehicles are unaffected, but the oil is consumed and
                // stopped either way.
                if (!targetVehicle.IsShielded && !targetVehicle.IsSuperChillOn)
                {
                    base.ExecuteOil(targetVehicle);
                }

                StopEffect(true);
            }
        }

        protected override bool CheckTrackConfiguration()
        {
            return LevelCache != null && LevelCache.CurrentTrack != null && LevelCache.CurrentTrack.HasHazards;
        }

        private IEnumerator EnableCollider()
        {
            // Enables the collider one frame after placement, once PlaceOil has finished setting
            // the parent, physics and rotation.
            yield return null;
            ActivateCollider();
        }

        private void PlaceOil()
        {
            if (MyGameObject != null)
            {
                if (!MyGameObject.activeInHierarchy)
                {
                    MyGameObject.SetActive(true);
                }
            }

            // Moves the ignition particles to the oil's current parent before the oil itself is
            // reparented below, so they stop following the oil.
            if (ignitionTransform != null)
            {
                ignitionTransform.parent = MyTransform.parent;
            }


            if (ignitionParticles != null)
            {
                ignitionParticles.Play();
            }

            // Found by tag once and cached. If nothing has the tag, the oil keeps its current
            // parent.
            if (gameSetupGameObject == null)
            {
                gameSetupGameObject = GameObject.FindGameObjectWithTag("GameSetup");
            }

            if (gameSetupGameObject != null)
            {
                MyTransform.parent = gameSetupGameObject.transform;
            }

            // The oil falls under gravity until OnTriggerEnter meets floor or terrain.
            if (MyRigidbody != null)
            {
                MyRigidbody.useGravity = true;
                MyRigidbody.isKinematic = false;
            }

            if (HazardCollider != null)
            {
                StartCoroutine(EnableCollider());
                MyTransform.localRotation = Quaternion.identity;

                RepositionOil();
            }

            // The renderer and projector stay hidden while the oil falls; OnTriggerEnter shows
            // them on landing.
            if (HazardRenderer != null)
            {
                HazardRenderer.enabled = false;
            }

            if (meshProjector != null)
            {
                meshProjector.enabled = false;
            }

            if (soundFX != null)
            {
                soundFX.PlayAllClips();
            }

            // If no floor is touched within 5 seconds, PretouchTimeout stops the oil and sends it
            // back to its pool.
            Invoke("PretouchTimeout", oilPretouchLifeTime);
        }

        [AddComponentMenu("Reposition oil")]
        private void RepositionOil()
        {
            // A random yaw about the up axis. For example, a roll of 90 turns the slick a quarter
            // turn.
            MyTransform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 359f), Vector3.up);
        }

        private void ActivateOil()
        {
            isOilActive = true;
        }

        private void PretouchTimeout()
        {
            StopEffect(true);
        }

        private void ActivateCollider()
        {
            if (HazardCollider != null)
            {
                HazardCollider.enabled = true;
            }
        }

        private void RaceRestart()
        {
            // Only active oil is stopped. Oil placed within the last 0.3 seconds is left to its
            // timers.
            if (Emiting)
            {
                StopEffect(true);
            }
        }

        private void RaceFinished(RaceFinishedEventArguments args)
        {
            if (Emiting)
            {
                StopEffect(true);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (HazardCollider != null)
            {
                // Draws the collider's surface points in the editor, each one fainter by 0.2
                // alpha: point 0 at 1.0, point 4 at 0.2.
                Vector3[] bottomSurfaceVertices = HazardCollider.ColliderBottomSurfaceVertices();

                if (bottomSurfaceVertices != null)
                {
                    Gizmos.color = Color.green;
                    for (int i = 0; i < bottomSurfaceVertices.Length; i++)
                    {
                        Gizmos.color = new Color(Gizmos.color.r, Gizmos.color.g, Gizmos.color.b, 1f - (0.2f * i));
                        Gizmos.DrawSphere(bottomSurfaceVertices[i], 0.05f);
                    }
                }

                Vector3[] topSurfaceVertices = HazardCollider.ColliderTopSurfaceVertices();

                if (topSurfaceVertices != null)
                {
                    Gizmos.color = Color.red;
                    for (int i = 0; i < topSurfaceVertices.Length; i++)
                    {
                        Gizmos.color = new Color(Gizmos.color.r, Gizmos.color.g, Gizmos.color.b, 1f - (0.2f * i));
                        Gizmos.DrawSphere(topSurfaceVertices[i], 0.05f);
                    }
                }
            }
        }

        private void RecycleObjectImmediately()
        {
            // Only pooled oil reacts. It cancels every pending Invoke, deactivates and is
            // recycled, but sound, projector and race subscriptions are left as they are.
            if (OilPreAllocatedObject != null)
            {
                CancelInvoke();
                isOilActive = false;
                if (HazardCollider != null)
                {
                    HazardCollider.enabled = false;
                }
                MyTransform.parent = OilPreAllocatedObject.MyTransform;
                OilPreAllocatedObject.RecycleObject();
            }
        }
    }
}
