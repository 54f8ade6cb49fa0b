/*
 * Runs a pooled missile pickup from launch to explosion. PlayEffect chooses a target position: the
 * target vehicle, or a point ahead along the launcher's lane or facing. FireMissile makes the
 * rigidbody dynamic and arms the collider, and each physics step then sets velocity along the
 * missile's facing. Update counts down the self-destruct timer and refreshes the lane waypoint,
 * while FixedUpdate steers homing missiles along that waypoint or straight at a close target. A
 * contact, reaching the target or a timeout calls ExplodeItem, which crashes nearby vehicles and
 * shields and then resets the missile through StopEffect.
 */
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Animations;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Missile Trigger")]
    public class MissileTrigger : BasePickupTrigger, IVehiclePickupEffect, IVehiclePartEffect
    {
        public bool homing;

        public AudioManager beepSound;

        #region Constants

        /// <summary>
        /// Horizontal distance to targetPosition below which a flying missile explodes by itself.
        /// </summary>
        private const float MISSILE_EXPLOSION_RANGE = 0.5f;

        /// <summary>
        /// Beyond this horizontal distance a homing missile follows the track direction. Within it,
        /// the missile looks straight at the target and starts the beep.
        /// </summary>
        private const float MISSILE_FINAL_RANGE = 30f;

        /// <summary>
        /// Distance ahead of an untargeted missile's aim point. PlayEffect also multiplies it by 40
        /// to get a squared-distance threshold.
        /// </summary>
        private const float MISSILE_RANGE = 100f;
        /// <summary>
        /// Radius of the overlap sphere in ExplodeItem. Vehicles and layer-14 shields inside it are
        /// hit.
        /// </summary>
        public const float EXPLOSION_RADIUS = 15f;

        #endregion

        #region Private fields

        /// <summary>
        /// Pool transform remembered when the missile detaches into the scene during flight.
        /// StopEffect puts the missile back under it.
        /// </summary>
        private Transform cacheParent;

        private IEffectController effectController;

        [SerializeField] private ParticleSystem ignitionParticles;

        [SerializeField] private Transform ignitionTransform;

        /// <summary>
        /// Local X captured when the SetPosition timer wraps. It is the start value of the sideways
        /// lerp toward the waypoint.
        /// </summary>
        private float initialInterpolationX;

        private float initialInterpolationZ;

        /// <summary>
        /// Lerp progress in SetPosition, clamped to 0..1. Update sets it back to 0 every frame
        /// while the missile flies.
        /// </summary>
        private float interpolateTimer;

        /// <summary>
        /// Lane the owner was on at launch. Homing steering needs it, and so does the untargeted
        /// aim point.
        /// </summary>
        private TrackLaneBase laucherCurrentLane;

        /// <summary>
        /// Owner's lane offset, copied only when there is a target. Its X moves the waypoint
        /// sideways in UpdateWaypoint; with no target it stays zero, which keeps the lane centre.
        /// </summary>
        private Vector3 laneOffset;

        /// <summary>
        ///     Collider used for trigger detection.
        /// </summary>
        [SerializeField] private Collider missileCollider;

        /// <summary>
        /// True from FireMissile until StopEffect. Update, FixedUpdate and OnTriggerEnter do
        /// nothing while it is false.
        /// </summary>
        private bool missileFlying;

        /// <summary>
        /// Set true 0.1 s after a non-homing launch by the FixRotation coroutine, and cleared by
        /// StopEffect.
        /// </summary>
        private bool fixRotation = false;

        private IVehicleActionObject missileOwner;

        [SerializeField] private MeshRenderer missileRenderer;

        /// <summary>
        /// Seconds left before the timeout explosion. Every PlayEffect resets it to
        /// timeToAutoDestroy.
        /// </summary>
        private float selfDestruct;

        /// <summary>
        /// Becomes true after 0.7 s of flight. From then on SetRotation turns pitch as well as yaw.
        /// </summary>
        private bool autoCorrectHoming = false;

        /// <summary>
        /// Makes sure the beep starts only once per flight, the first time the missile enters final
        /// range.
        /// </summary>
        private bool startBeepSound = false;

        private Vector3 targetPosition;

        private IVehicleActionObject targetVehicle;

        private ITrackController trackController;

        [SerializeField] private TrailRenderer trailRenderer;

        /// <summary>
        /// Buffer for OverlapSphereNonAlloc. ExplodeItem replaces it with a fresh array, so the
        /// entries after the new results are null and no colliders from an earlier explosion
        /// remain.
        /// </summary>
        private Collider[] crashCollider = new Collider[30];

        #endregion
        
        #region Public fields

        /// <summary>
        ///     Seconds a missile has to hit anything before self destruct. If a missile
        ///     hits something before self destruct occurs it will be recycled and a
        ///     new missile will be available.
        /// </summary>
        public float timeToAutoDestroy = 3f;

        /// <summary>
        /// Small upward tilt added to a homing missile's launch direction: 0.1 for a near target,
        /// 0.12 otherwise.
        /// </summary>
        private Vector3 missileUp;

        #endregion

        #region Class Members

        /// <summary>
        /// Mask (1,0,1) that drops Y from target-distance checks, so a height difference alone
        /// never stops a proximity explosion.
        /// </summary>
        private Vector3 allowedMovementAxes = new Vector3(1, 0, 1);

        /// <summary>
        /// Nearest waypoint on the launch lane, moved sideways by the lane offset. It stays Empty
        /// when there is no lane.
        /// </summary>
        private WayPoint closestWayPoint = WayPoint.Empty;

        /// <summary>
        /// Vehicle hit by the launch sphere cast for the Missiles pickup type. UpdateWaypoint keeps
        /// the missile facing it every frame.
        /// </summary>
        private Transform targetSphereCast = null;

        /// <summary>
        /// Scales how fast the SetPosition lerp timer advances per second.
        /// </summary>
        [SerializeField] private float interpolateSpeed = 1f;

        /// <summary>
        /// Largest difference in lane-offset X at which AlignedWithVehicle still counts two
        /// vehicles as aligned.
        /// </summary>
        private const float SUBLANE_ALIGNMENT_TOLERANCE = 1f;
        #endregion
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            // On race restart or leave, a missile in flight goes back to its pool with no
            // explosion. OnDestroy removes both subscriptions.
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RecycleObjectImmediately);
            Quavarel.EventAggregator.GetEvent<LeaveRaceEvent>().Subscribe(RecycleObjectImmediately);
        }

        public Vector3 AllowedMovementAxes
        {
            get { return allowedMovementAxes; }
            set { allowedMovementAxes = value; }
        }

        public IEffectController EffectController
        {
            get
            {
                // Resolved lazily on first use, then cached.
                if (effectController == null)
                {
                    effectController = Quavarel.Resolve<IEffectController>();
                }

                return effectController;
            }
        }

        public Vector3 ForwardLane
        {
            get
            {
                var forwardLane = MyTransform.forward;

                // Falls back to the transform's forward when no waypoint has been found.
                if (closestWayPoint != WayPoint.Empty)
                {
                    forwardLane = closestWayPoint.Direction;
                }

                return forwardLane;
            }
        }

        #region Pickup effect members

        public override bool Emiting
        {
            // The missile counts as active exactly while its trigger collider is enabled.
            get { return missileCollider != null && missileCollider.enabled; }
        }
        #endregion

        public bool HasTarget
        {
            get { return targetVehicle != null; }
        }

        public PreAllocatedObject MissilePreAllocatedObject { get; set; }

        public float Speed
        {
            get
            {
                // Base speed plus the owner's absolute speed, so the missile always outruns its
                // launcher. Example: 120 with the owner at -30 gives 150.
                var speed = this.speed;
                if (missileOwner != null)
                {
                    speed += Mathf.Abs(missileOwner.CurrentSpeed);
                }
                return speed;
            }
        }

        public float SpeedRotation { get; set; }

        public float speed = 120f;

        public ITrackController TrackController
        {
            get
            {
                // Resolves again whenever the cached controller is disposed. Returns null when
                // none can be resolved or when the resolved one is already disposed.
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<ITrackController>())
                    {
                        trackController = Quavarel.Resolve<ITrackController>();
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

        private GameObject gameSetupGameObject = null;

        public override void ExplodeItem()
        {
            // Vehicle layer plus layer 14, which OnTriggerEnter treats as shields.
            var crashMask = ((1 << Layers.Vehicle) | (1 << 14));
            crashCollider = new Collider[30];
            Physics.OverlapSphereNonAlloc(MyTransform.position, EXPLOSION_RADIUS, crashCollider,
                                          crashMask);
            
            if (crashCollider != null)
            {
                //Find target that can be damaged
                GameObject crashedGameobject = null;
                // First pass crashes vehicles other than the owner that are neither invulnerable
                // nor shielded. It stops at the first null, where the non-alloc results end.
                for (int i = 0; i < crashCollider.Length; i++)
                {
                    if (crashCollider[i] == null)
                    {
                        break;
                    }

                    crashedGameobject = crashCollider[i].gameObject;
                    if (crashedGameobject.layer == Layers.Vehicle)
                    {
                        var targetActionObject =
                            crashedGameobject.GetComponent(typeof (IVehicleActionObject)) as IVehicleActionObject;

                        if (targetActionObject != null && !targetActionObject.IsInvulnerable &&
                            (targetActionObject != missileOwner) && !targetActionObject.IsShielded)
                        {
                            CrashVehicle(targetActionObject.MyTransform.gameObject, targetActionObject);
                        }
                    }
                }
                
                // Second pass sets off shields in range that belong to someone other than the
                // launcher.
                for (int i = 0; i < crashCollider.Length; i++)
                {
                    if (crashCollider[i] == null)
                    {
                        break;
                    }

                    crashedGameobject = crashCollider[i].gameObject;
                    if (crashedGameobject.layer == 14)
                    {
                        var targetShield =
                            crashedGameobject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;

                        if (targetShield != null && (targetShield.Owner != missileOwner))
                        {
                            targetShield.ExplodeItem();
                        }
                    }
                }
            }

            // MissileHit shows the effect, publishes the event and resets the missile through
            // StopEffect. The base explosion runs after that.
            MissileHit();
            base.ExplodeItem();

            targetVehicle = null;
        }
        public override void PlayEffect()
        {
            // Every launch restarts the timeout and turns pitch correction off again.
            selfDestruct = timeToAutoDestroy;
            autoCorrectHoming = false;
            // Aim direction for the untargeted fallback points, taken from the transform's yaw and
            // forward.
            var finalMissileForward = Quaternion.Euler(0f, MyTransform.eulerAngles.y, 0f) * MyTransform.forward;
            if (targetVehicle != null)
            {
                targetPosition = targetVehicle.MyTransform.position;
                
                var vectorToTarget = targetPosition - MyTransform.position;
                var distance = vectorToTarget.sqrMagnitude;

                // Compares sqrMagnitude with 4000 (100 × 40), so targets closer than about 63
                // units get the lower 0.1 tilt.
                if (distance < (MISSILE_RANGE * 40))
                {
                    missileUp = new Vector3(0, 0.1f, 0);
                }
                else
                {
                    missileUp = new Vector3(0, 0.12f, 0);
                }
            }
            else
            {
                missileUp = new Vector3(0, 0.12f, 0);
                if (laucherCurrentLane == null)
                {
                    targetPosition = MyTransform.position + finalMissileForward * MISSILE_RANGE;
                }
                else
                {
                    // Untargeted launch on a lane: aim at the lane point 100 units further along
                    // the spline than the nearest waypoint, at the missile's own height.
                    var closePoint = laucherCurrentLane.GetClosestWayPoint(MyTransform.position, Vector3.zero);
                    if (closePoint == WayPoint.Empty)
                    {
                        targetPosition = MyTransform.position + finalMissileForward * MISSILE_RANGE;
                    }
                    else
                    {
                        var referencePos = laucherCurrentLane.DistanceToMapPoint(closePoint.DistanceSpline + (MISSILE_RANGE));
                        targetPosition = new Vector3(referencePos.x, MyTransform.position.y, referencePos.z);                            
                    }
                }
            }

            if (SoundFX != null)
            {
                SoundFX.PlayAllClips();
            }
            if (Application.isEditor)
            {
                // Editor-only line to the aim point, kept for as long as the missile can fly.
                Debug.DrawLine(MyTransform.position, targetPosition, Color.black, selfDestruct);
            }

            FireMissile();
        }

        public override void PlayEffect(IVehicleActionObject owner)
        {
            // Launch with no target, which sends the missile along the lane or its facing.
            PlayEffect(null, owner);
        }

        public virtual void PlayEffect(IVehicleActionObject target, IVehicleActionObject owner)
        {
            targetVehicle = target;

            // Captures the owner's lane at launch, so steering does not depend on where the owner
            // moves afterwards.
            laucherCurrentLane = owner.CurrentLane;
            laneOffset = Vector3.zero;
            if (targetVehicle != null)
            {
                laneOffset = owner.CurrentLaneOffset;
            }

            missileOwner = owner;
            // Sets both the local owner, used for self-hit checks, and the base-class Owner.
            Owner = owner;
            PlayEffect();
        }

        /// <summary>
        /// Puts the missile back at rest: kinematic body, mesh visible, trail and collider off,
        /// target cleared, local pose zeroed, pooled object recycled, and the flight and beep flags
        /// reset.
        /// </summary>
        public override void StopEffect(bool includeSound)
        {
            if (MyRigidbody != null)
            {
                MyRigidbody.isKinematic = true;
                MyRigidbody.interpolation = RigidbodyInterpolation.None;
            }
            if (missileRenderer != null)
            {
                missileRenderer.enabled = true;
            }

            if (trailRenderer != null)
            {
                trailRenderer.enabled = false;
            }

            if (missileCollider != null)
            {
                missileCollider.enabled = false;
            }

            targetPosition = Vector3.zero;
            targetVehicle = null;
            MyTransform.localPosition = Vector3.zero;
            MyTransform.localRotation = Quaternion.identity;

            if (MissilePreAllocatedObject != null)
            {
                MissilePreAllocatedObject.RecycleObject();
            }

            if (cacheParent != null)
            {
                MyTransform.parent = cacheParent;
            }

            missileFlying = false;
            fixRotation = false;

            if (beepSound)
            {
                if (beepSound.GetComponent<AudioSource>() != null)
                {
                    beepSound.StopAllClips ();
                }
                startBeepSound = false;
            }
        }

        protected override void Awake()
        {
            // Starts every instance in the idle state, with the collider off and the body
            // kinematic.
            StopEffect(true);
        }

        protected virtual void CrashVehicle(GameObject targetGameobject, IVehicleActionObject vehicle)
        {
            if (vehicle != null)
            {
                if (targetGameobject.layer == Layers.Vehicle)
                {
                    // The owner is credited with the crash only when the owner or the victim is a
                    // player.
                    if (missileOwner != null && (missileOwner.IsPlayer || vehicle.IsPlayer))
                    {
                        CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Missile, missileOwner);
                    }
                    else
                    {
                        CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Missile);
                    }
                }
            }
        }

        protected virtual void ExplodeHazard(HazardCollisionTrigger hazard)
        {
            if(hazard != null) hazard.ExplodeHazard(MyTransform.position);
        }

        protected override void OnDestroy()
        {
            // Drops the serialized references unless the base class has already been disposed.
            if (!IsDisposed)
            {
                missileRenderer = null;
                trailRenderer = null;
                missileCollider = null;
                ignitionTransform = null;
            }
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RecycleObjectImmediately);
            Quavarel.EventAggregator.GetEvent<LeaveRaceEvent>().Unsubscribe(RecycleObjectImmediately);
            base.OnDestroy();
        }

        private void FireMissile()
        {
            missileFlying = true;
            // Clears any sphere-cast target left from an earlier flight.
            targetSphereCast = null;

            if (beepSound)
            {
                beepSound.StopAllClips ();
                startBeepSound = false;
            }

            if (MyRigidbody != null)
            {
                // Gravity stays off, so only the velocity set in FixedUpdate moves the missile.
                MyRigidbody.useGravity = false;
                MyRigidbody.isKinematic = false;
                MyRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                // Refreshes the waypoint before ForwardLane is read, so the launch direction
                // follows the lane.
                UpdateWaypoint();
                var forwardLane = ForwardLane;
                if (homing)
                {
                    forwardLane += missileUp;
                }
                else
                {
                    fixRotation = false;
                    StartCoroutine("FixRotation"); 
                }

                // Missiles type: a radius-2 sphere cast up to 200 units ahead, against vehicles
                // only. The first hit becomes the look-at target. Other types simply face the lane
                // direction.
                if (PickupType == PickupEffectType.Missiles)
                {
                    RaycastHit hit;
                    int raycastMask = (1 << Layers.Vehicle);

                    if (Physics.SphereCast(MyTransform.position, 2f, MyTransform.forward, out hit, 200f, raycastMask))
                    {
                        targetSphereCast = hit.transform;
                    }
                }
                else
                {
                    MyTransform.forward = forwardLane;
                }
            }
            if (ignitionParticles != null)
            {
                ignitionParticles.Play();
            }
            if (missileCollider != null)
            {
                // Enabled last, so contacts and Emiting only start once the missile is fully
                // launched.
                missileCollider.enabled = true;
            }
        }

        private IEnumerator FixRotation()
        {
            yield return new WaitForSeconds(0.1f);
            fixRotation = true;
        }

        private void FixedUpdate()
        {
            if (missileFlying)
            {
                // Velocity always follows the current facing, so any rotation change steers the
                // missile.
                var forwardLane = MyTransform.forward;
                if (homing)
                {
                    // Homing steering needs the launch lane. Without it the missile still moves
                    // but flies straight.
                    if (laucherCurrentLane != null)
                    {
                        if (HasTarget)
                        {
                            targetPosition = targetVehicle.MyTransform.position;
                        }
                        if (closestWayPoint != WayPoint.Empty)
                        {
                            // Moves the missile sideways toward the waypoint before rotation is
                            // chosen.
                            SetPosition(closestWayPoint.Point);

                            if (HasTarget)
                            {
                                // Horizontal distance only. Example: missile at (0,5,0) and target
                                // at (3,0,4) gives 5.
                                float dist = Vector3.Distance(Vector3.Scale(MyTransform.position, AllowedMovementAxes),
                                                              Vector3.Scale(targetPosition, AllowedMovementAxes));
                                if (dist > MISSILE_FINAL_RANGE)
                                {
                                    //Keep aligned with track orientation
                                    SetRotation(closestWayPoint.Direction);
                                    if (Application.isEditor)
                                    {
                                        Debug.DrawLine(MyTransform.position, MyTransform.position + (forwardLane * 3f),
                                                       Color.black, 3f);
                                    }
                                }
                                else
                                {
                                    //Keep aligned with target
                                    if (!startBeepSound)
                                    {
                                        startBeepSound = true;
                                        if (beepSound)
                                        {
                                            beepSound.PlayAllClips ();
                                        }
                                        if (SoundFX != null)
                                        {
                                            // Stops the flight sound so the beep is heard on the
                                            // final approach.
                                            SoundFX.Stop (0);
                                        }
                                    }
                                    MyTransform.LookAt(targetPosition);
                                }
                                if (dist < MISSILE_EXPLOSION_RANGE)
                                {
                                    ExplodeItem();
                                }
                            }
                        }
                    }

                    // After an explosion in this same step the body is kinematic again, so
                    // velocity is not set.
                    if (!MyRigidbody.isKinematic)
                    {
                        // On the first dynamic step the missile leaves its launcher hierarchy for
                        // the GameSetup object, so it no longer moves with the launcher. The pool
                        // transform is kept so it can be returned later.
                        if (MyTransform.parent != null)
                        {
                            cacheParent = MissilePreAllocatedObject.MyTransform;
                            if (gameSetupGameObject == null)
                            {
                                // The tag lookup runs only until it succeeds, then the result is
                                // cached.
                                gameSetupGameObject = GameObject.FindGameObjectWithTag("GameSetup");
                            }

                            if (gameSetupGameObject != null)
                            {
                                MyTransform.parent = gameSetupGameObject.transform;
                            }

                            if (trailRenderer != null)
                            {
                                trailRenderer.enabled = true;
                            }
                        }

                        MyRigidbody.velocity = forwardLane * Speed;
                    }
                }

                else
                {
                    // A non-homing missile never steers. It explodes on a contact, on timeout, or
                    // on reaching targetPosition horizontally.
                    float dist = Vector3.Distance(Vector3.Scale(MyTransform.position, AllowedMovementAxes),
                                                              Vector3.Scale(targetPosition, AllowedMovementAxes));
                    
                    if (dist < MISSILE_EXPLOSION_RANGE)
                    {
                        ExplodeItem();
                    }

                    if (!MyRigidbody.isKinematic)
                    {
                        if (MyTransform.parent != null)
                        {
                            cacheParent = MissilePreAllocatedObject.MyTransform;
                            if (gameSetupGameObject == null)
                            {
                                gameSetupGameObject = GameObject.FindGameObjectWithTag("GameSetup");
                            }

                            if (gameSetupGameObject != null)
                            {
                                MyTransform.parent = gameSetupGameObject.transform;
                            }

                            if (trailRenderer != null)
                            {
                                trailRenderer.enabled = true;
                            }
                        }

                        MyRigidbody.velocity = forwardLane * Speed;
                    }
                }
            }
        }

        private void MissileHit()
        {
            if (EffectController != null)
            {
                // The effect is shown only while the collider reference is still set, which
                // OnDestroy clears.
                if (missileCollider != null)
                {
                    EffectController.ShowEffect("MissileExplosion", MyTransform.position);
                }
            }

            Quavarel.EventAggregator.GetEvent<MissileExplodeEvent>()
                .Publish();

            StopEffect(true);
        }

        private void OnTriggerEnter(Collider triggerCollider)
        {
            // Ignores trigger colliders and any contact while the missile is not flying.
            if (!triggerCollider.isTrigger && missileFlying)
            {
                var crashedGameobject = triggerCollider.gameObject;
                switch (crashedGameobject.layer)
                {
                    case Layers.Vehicle:
                        var vehicle = crashedGameobject.GetComponent(typeof (IVehicleActionObject)) as IVehicleActionObject;

                        if (vehicle != null)
                        {
                            if (vehicle != missileOwner)
                            {
                                ExplodeItem();
                            }
                        }
                        break;
                    case 14: //Shield

                        // On the shield layer the missile explodes only against a non-owner
                        // vehicle object with IsSuperChillOn.
                        var shield = crashedGameobject.GetComponent(typeof (IVehicleActionObject)) as IVehicleActionObject;
                        if (shield != null)
                        {
                            if (shield != missileOwner)
                            {
                                if (shield.IsSuperChillOn)
                                {
                                    ExplodeItem();
                                }
                            }
                        }
                        break;
                    case Layers.Hazard:
                        var hazard = crashedGameobject.GetComponent(typeof (HazardCollisionTrigger)) as HazardCollisionTrigger;

                        if (hazard != null)
                        {
                            // Mud hazards let the missile pass. Any other hazard explodes together
                            // with the missile.
                            if (!(hazard is MudCollisionTrigger))
                            {
                                ExplodeItem();
                                ExplodeHazard(hazard);
                            }
                        }
                        break;
                    case Layers.Projectile:
                        // Hitting another projectile sets off both.
                        var pickup = crashedGameobject.GetComponent(typeof (BasePickupTrigger)) as BasePickupTrigger;
                        if (pickup != null)
                        {
                            pickup.ExplodeItem();
                            ExplodeItem();
                        }
                        break;

                    case 8: //Terrain
                    case 15: //Collision Objects
                        ExplodeItem();
                        break;
                }
            }
        }

        private void Reset()
        {
            // Editor reset: fills the references from children and puts the object on the
            // projectile layer.
            trailRenderer = GetComponentInChildren<TrailRenderer>();
            missileRenderer = GetComponentInChildren<MeshRenderer>();
            missileCollider = GetComponentInChildren<Collider>();
            ignitionParticles = GetComponentInChildren<ParticleSystem>();
            if (ignitionParticles != null)
            {
                ignitionTransform = ignitionParticles.GetComponent<Transform>();
            }
            gameObject.layer = Layers.Projectile;
        }

        private void SetMissileFlying()
        {
            missileFlying = true;
        }

        private void SetPosition(Vector3 closestPoint)
        {
            // The missile's own position in its local space.
            var missilelocalPos = MyTransform.InverseTransformPoint(MyTransform.position);

            // Once the timer reaches 1 it wraps to 0 and records a new start X and Z, and nothing
            // moves on that call.
            if (interpolateTimer >= 1f)
            {
                interpolateTimer = 0f;
                initialInterpolationX = missilelocalPos.x;
                initialInterpolationZ = missilelocalPos.z;
            }
            else
            {
                // Example: interpolateSpeed 1 and deltaTime 0.02 advance the timer by 0.02 per
                // call.
                interpolateTimer = interpolateTimer + (Time.deltaTime * interpolateSpeed);
                interpolateTimer = Mathf.Clamp(interpolateTimer, 0f, 1f);

                float linePointEndX, linePointEndZ;

                linePointEndX = MyTransform.InverseTransformPoint(closestPoint).x;
                linePointEndZ = MyTransform.InverseTransformPoint(closestPoint).z;

                // Only local X is lerped, so the missile slides sideways toward the waypoint while
                // Y and Z stay as they are.
                float result = Interpolation.Linear(initialInterpolationX, linePointEndX, interpolateTimer);
                Vector3 pos = new Vector3(result, missilelocalPos.y, missilelocalPos.z);

                var finalPos = MyTransform.TransformPoint(pos);

                MyRigidbody.MovePosition(finalPos);

                if (Application.isEditor)
                {
                    var missileLocationNow = MyTransform.TransformPoint(missilelocalPos);
                    Debug.DrawLine(missileLocationNow, closestPoint, Color.yellow, 3f);
                }
            }
        }

        private void SetRotation(Vector3 targetToDirection)
        {
            // A zero direction has no LookRotation, so it is ignored.
            if (targetToDirection != Vector3.zero)
            {
                Vector3 targetToReach;
                Vector3 actualRotation = MyTransform.rotation.eulerAngles;

                if (MyRigidbody.constraints != RigidbodyConstraints.None)
                {
                    MyRigidbody.constraints = RigidbodyConstraints.None;
                }

                targetToReach = Quaternion.LookRotation(targetToDirection).eulerAngles;

                // A rotation speed of 0 defaults to 400 degrees per second, which is 8 degrees for
                // a 0.02 s step.
                if (SpeedRotation == 0)
                {
                    SpeedRotation = 400f;
                }
                float steps = SpeedRotation * Time.deltaTime;

                // With auto-correction on, the missile turns both pitch and yaw toward the
                // direction. Otherwise only yaw changes, and roll is always kept.
                if (autoCorrectHoming)
                {
                    MyTransform.rotation = Quaternion.RotateTowards(MyTransform.rotation,
                                                                    Quaternion.Euler(targetToReach.x, targetToReach.y,
                                                                                     actualRotation.z), steps);
                }
                else
                {
                    MyTransform.rotation = Quaternion.RotateTowards(MyTransform.rotation,
                                                                    Quaternion.Euler(actualRotation.x, targetToReach.y,
                                                                                     actualRotation.z), steps);
                }
                if (!MyRigidbody.isKinematic)
                {
                    var forwardLane = MyTransform.InverseTransformDirection(MyRigidbody.velocity);
                    // When local sideways velocity is above 0.4, it is dropped so the missile does
                    // not drift off its new heading.
                    if (Mathf.Abs(forwardLane.x) > 0.4f)
                    {
                        forwardLane = new Vector3(0f, forwardLane.y, forwardLane.z);
                        MyRigidbody.velocity = MyTransform.TransformDirection(forwardLane);
                    }
                }

                // Roll is forced to zero after turning.
                Vector3 locRot = MyTransform.localRotation.eulerAngles;
                locRot = new Vector3(locRot.x, locRot.y, 0f);
                MyTransform.localRotation = Quaternion.Euler(locRot);

                if (Application.isEditor)
                {
                    Debug.DrawLine(MyTransform.position, MyTransform.position + Vector3.up * 1f, Color.magenta, 2f);
                    Debug.DrawLine(MyTransform.position,
                                   MyTransform.position + Vector3.Scale(targetToDirection, AllowedMovementAxes).normalized *
                                   3f, Color.magenta, 2f);
                }
            }
        }

        private void UpdateWaypoint()
        {
            // The Missiles type only tracks its sphere-cast target. Other types follow the lane
            // waypoint.
            if (PickupType == PickupEffectType.Missiles)
            {
                if (targetSphereCast != null)
                {
                    MyTransform.LookAt(targetSphereCast);
                }
            }
            else
            {
                if (laucherCurrentLane != null)
                {
                    closestWayPoint = laucherCurrentLane.GetClosestWayPoint(MyTransform.position, Vector3.zero);

                    if (closestWayPoint != WayPoint.Empty)
                    {
                        // On non-loop tracks the waypoint direction is forced to world forward.
                        if(TrackController != null && !TrackController.IsLoop) closestWayPoint.Direction = Vector3.forward;
                    }

                    // Shifts the waypoint to the owner's side of the lane. Example: direction
                    // (0,0,1) with offset X 2 gives -Cross = (1,0,0) × 2, which moves it +2 on X.
                    var missileRightMovement = -Vector3.Cross(closestWayPoint.Direction, Vector3.up) * laneOffset.x;
                    closestWayPoint.Point += missileRightMovement;
                }
            }
        }

        private void Update()
        {
            if (missileFlying)
            {
                interpolateTimer = 0f;
                // Counts down using the smoothed frame time.
                selfDestruct -= Time.smoothDeltaTime;
                if (selfDestruct <= 0f)
                {
                    ExplodeItem();
                }

                // Example: with timeToAutoDestroy 3, correction turns on once selfDestruct drops
                // below 2.3.
                if (timeToAutoDestroy - selfDestruct > 0.7f)
                {
                    autoCorrectHoming = true;
                }

                UpdateWaypoint();
            }
        }
        #region Utility members

        private bool AlignedWithVehicle(IVehicleActionObject target)
        {
            // True only when the target is on the launch lane and the offsets differ by at most 1.
            // Example: 0.5 and 1.3 give 0.8, so true.
            if (laucherCurrentLane == target.CurrentLane)
            {
                var sublaneDifference = Mathf.Abs(laneOffset.x - target.CurrentLaneOffset.x);
                if (sublaneDifference <= SUBLANE_ALIGNMENT_TOLERANCE)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        private void RecycleObjectImmediately()
        {
            if (MissilePreAllocatedObject != null)
            {
                // Re-parents to the pool before recycling, with no explosion or effect.
                MyTransform.parent = MissilePreAllocatedObject.MyTransform;
                MissilePreAllocatedObject.RecycleObject();
            }
        }
        #endregion
    }
}
