/*
 * Gives a vehicle a bat pickup that can strike vehicles and shields in front of it.
 * PrepareSubAction arms a five-second BatTimer and schedules DisplayBat, which after 1.25 s spawns
 * the bat model from the pickup factory and makes it follow the driver's BatPosition point. Each
 * EnableSubAction swing goes through BatHit. TargetCharacterHit picks a target to turn toward,
 * TargetCrash sends crash messages 0.5 s later, and ResetAnimation at 0.7 s runs StuntCharacter
 * over a wider sphere that damages vehicles and explodes shields. ExecuteFrameUpdate counts
 * BatTimer down, and DisableSubAction recycles the bat, cancels a pending display and clears the
 * target.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.Core.SubActions;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    public class BatAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        /// <summary>
        /// Radius of the targeting and crash sphere, centred 9 units ahead of the vehicle, so it
        /// reaches 21 units forward.
        /// </summary>
        public const float CRASH_RADIUS = 12f;
        /// <summary>
        /// Radius of the stunt sphere, centred 14 units ahead, so it reaches 38 units forward.
        /// </summary>
        public const float STUNT_RADIUS = 24f;
        private const float BAT_TIME = 5f;
        private const float BOOST_STRENGTH = 20;
        private const int SHIELD_LAYER = 14;
        private const int VEHICLE_LAYER = 9;
        /// <summary>
        /// Bit mask of layers 14 and 9: (1 &lt;&lt; 14) | (1 &lt;&lt; 9) = 16384 + 512 = 16896, so
        /// overlap queries return only shield and vehicle colliders.
        /// </summary>
        private static readonly LayerMask hitLayer = (1 << SHIELD_LAYER | 1 << VEHICLE_LAYER);

        private IPickupItemFactory pickupItemFactory;

        /// <summary>
        /// Up to 30 results per overlap query; the query methods replace these arrays before each
        /// use.
        /// </summary>
        private Collider[] hitCollider = new Collider[30];
        private Collider[] stuntCollider = new Collider[30];
        /// <summary>
        /// Gate for BatHit; AllowHit sets it in LoadElements and again 1.2 s after each hit.
        /// </summary>
        private bool canHit;
        /// <summary>
        /// The spawned bat model; DisplayBat replaces it, and DisableSubAction and Dispose recycle
        /// it.
        /// </summary>
        private PreAllocatedObject batPrealocatedObject;
        private float batTimer;
        private Transform batTransform;
        /// <summary>
        /// Pending DisplayBat timer, kept so a new PrepareSubAction or a disable can cancel it
        /// before it fires.
        /// </summary>
        private TimeEvent batDisplayEvent;
        /// <summary>
        /// Vehicle that swung last; the crash and stunt queries skip the shields and the vehicle it
        /// owns.
        /// </summary>
        private IVehicleActionObject batOwner;
        private TrackController trackController;

        public BatAction() : base()
        {
            IsActive = false;
        }
        public int ActivationRemainingCount
        {
            get;
            set;
        }

        public TrackController TrackController
        {
            get
            {
                // Re-resolves when the cached controller is missing or disposed; the result is
                // null when none can be resolved or the resolved one is already disposed.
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

        protected IPickupItemFactory PickupItemFactory
        {
            get
            {
                // Re-resolves on null or disposed, without the CanResolve check that
                // TrackController uses.
                if (pickupItemFactory == null || pickupItemFactory.IsDisposed)
                {
                    pickupItemFactory = Quavarel.Resolve<IPickupItemFactory>();
                }

                return pickupItemFactory;
            }
        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }


        public float BatTimer
        {
            get
            {
                return batTimer;
            }

            private set
            {
                batTimer = value;
            }
        }

        public void DisableSubAction(bool clearRemainingCount)
        {
            // Zeroing the timer and IsActive makes BatHit, TargetCharacterHit and StuntCharacter
            // return at once for any swing still in progress.
            BatTimer = 0;
            IsActive = false;
            EntityTarget.CharacterTarget = null;

            if (batPrealocatedObject != null)
            {
                // Effects on the bat object are stopped before it returns to the pool.
                batPrealocatedObject.BroadcastMessage("StopEffect", SendMessageOptions.DontRequireReceiver);
                batPrealocatedObject.RecycleObject();
                batPrealocatedObject = null;
            }

            if (batDisplayEvent != null)
            {
                // Cancels a DisplayBat that is still waiting, so a bat cannot appear after the
                // pickup ended.
                Quavarel.Timer.StopTimeEvent(batDisplayEvent);
                batDisplayEvent = null;
            }

            if (clearRemainingCount)
            {
                ActivationRemainingCount = 0;
            }
        }

        public void DisableSubAction()
        {
            // Unlike in ApplyChilliAction, this parameterless overload clears the remaining count.
            DisableSubAction(true);
        }

        public override void Dispose()
        {
            if (batDisplayEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(batDisplayEvent);
                batDisplayEvent = null;
            }

            // The bat is recycled only on the first Dispose; the pending timer is stopped either
            // way.
            if (!Disposed && batPrealocatedObject != null)
            {
                batPrealocatedObject.RecycleObject();
                batPrealocatedObject = null;
            }

            base.Dispose();
        }

        public void EnableSubAction(SubActionFiredArgument argument)
        {
            // Every swing request goes through BatHit's active and canHit checks.
            BatHit();
        }

        public override void ExecuteFrameUpdate()
        {
            if (IsActive)
            {
                BatTimer -= Time.deltaTime;

                // Runs out after about five seconds of active frames, counted from the BatTimer
                // set in PrepareSubAction.
                if (BatTimer <= 0)
                {
                    DisableSubAction();
                }

                IsActive = BatTimer > 0;
            }
        }

        public override bool LoadElements()
        {
            // Set before the readiness check so the first swing after loading is allowed.
            AllowHit();

            bool isReady = EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehiclePickupEffects != null;
            if (isReady)
            {
                for (int i = 0; i < EntityTarget.VehicleConfig.VehiclePickupEffects.Count; i++)
                {
                    // The BatPosition point is looked up only when a Bat effect is configured;
                    // DisplayBat looks it up again in any case.
                    if (EntityTarget.VehicleConfig.VehiclePickupEffects[i].PickupType == PickupEffectType.Bat)
                    {
                        batTransform = EntityTarget.Character.GetReferencePointTransform("BatPosition");
                        break;
                    }
                }
            }
            else
            {
                Quavarel.LogWarning("Punch action: Not all components loaded");
            }

            // base.LoadElements runs only if the config check passed.
            return isReady && base.LoadElements();
        }

        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            // Set to one, not incremented: a new bat replaces any earlier charge.
            ActivationRemainingCount = 1;
            BatTimer = BAT_TIME;

            // A pending display from an earlier pickup is cancelled, so only one DisplayBat fires.
            if (batDisplayEvent != null)
            {
                Quavarel.Timer.StopTimeEvent(batDisplayEvent);
                batDisplayEvent = null;
            }

            // The bat model appears 1.25 s after the pickup is prepared.
            batDisplayEvent = Quavarel.Timer.ScheduleTimeEvent(DisplayBat, 1.25f);
        }

        private void DisplayBat()
        {
            // Looked up at spawn time so the current character's reference point is used.
            batTransform = EntityTarget.Character.GetReferencePointTransform("BatPosition");

            // An existing bat is stopped and recycled before a new one is taken from the factory.
            if (batPrealocatedObject != null)
            {
                batPrealocatedObject.BroadcastMessage("StopEffect", SendMessageOptions.DontRequireReceiver);
                batPrealocatedObject.RecycleObject();
            }

            //Get bat item:
            batPrealocatedObject = new PreAllocatedObject();
            batPrealocatedObject = this.PickupItemFactory.CreateItem(PickupEffectType.Bat, EntityTarget.MyTransform);

            // Without a BatPosition point the bat is left as the factory created it, with no
            // follower target.
            if (batTransform == null)
            {
                Debug.Log("--> No exist BatPosition in Reference Points.");
            }
            else
            {
                C2FollowTransform follow = batPrealocatedObject.MyGameObject.GetComponent<C2FollowTransform>();
                follow.TransformFollow = batTransform;
                batPrealocatedObject.MyTransform.localPosition = Vector3.zero;
            }
        }


        /// <summary>
        /// A hit needs the bat to be active and canHit set. After a hit, canHit returns only 0.7 +
        /// 0.5 = 1.2 s later, through ResetAnimation and then AllowHit.
        /// </summary>
        private void BatHit()
        {
            if (!IsActive)
            {
                return;
            }

            if (canHit)
            {
                // Recorded so the delayed queries can exclude the swinger's own vehicle and
                // shield.
                batOwner = EntityTarget;

                EntityTarget.IsBatHit = true;
                // The target is chosen now; the crash itself waits 0.5 s, scheduled inside
                // TargetCharacterHit.
                TargetCharacterHit();
                canHit = false;

                if (batPrealocatedObject != null)
                {
                    batPrealocatedObject.BroadcastMessage("PlayEffect", SendMessageOptions.DontRequireReceiver);
                }

                // Timeline for a hit at 0 s: TargetCrash, or ApplyBoost, at 0.5 s; ResetAnimation
                // and StuntCharacter at 0.7 s; canHit back at 1.2 s.
                EntityCache.Invoke(ResetAnimation, 0.7f);  
            }
        }

        private void ApplyBoost()
        {
            var crossBoostArgument = new CrossGroundBoostArgument();
            // Fixed force of 20, used when a swing finds nothing to hit.
            crossBoostArgument.Force = BOOST_STRENGTH;
            crossBoostArgument.ForceVector = EntityTarget.SteeringDirection;
            EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(crossBoostArgument);
        }

        private void ResetAnimation()
        {
            StuntCharacter();

            // Clears the turn target that TargetCharacterHit set, once the swing is over.
            EntityTarget.CharacterTarget = null;

            EntityCache.Invoke(AllowHit, 0.5f);
        }

        private void AllowHit()
        {
            canHit = true;
        }

        private void TargetCharacterHit()
        {
            if (!IsActive)
            {
                return;
            }

            // A new array each time: OverlapSphereNonAlloc fills from index 0, so entries after
            // this query's hits stay null and end the loop, whereas a reused array would still
            // hold colliders from an earlier query.
            hitCollider = new Collider[30];
  
            // The returned count is ignored; the loop stops at the first null entry instead.
            Physics.OverlapSphereNonAlloc(EntityTarget.MyTransform.position + EntityTarget.MyTransform.forward * 9f, CRASH_RADIUS, hitCollider, hitLayer);

            if (hitCollider != null)
            {
                EntityTarget.CharacterTarget = null;

                GameObject targetGameobject = null;
                for (int i = 0; i < hitCollider.Length; i++)
                {
                    if (hitCollider[i] == null)
                    {
                        break;
                    }

                    targetGameobject = hitCollider[i].gameObject;

                    // The first shield not owned by the swinger, or the first vulnerable vehicle
                    // other than this one, becomes the target, and the loop stops there.
                    if (targetGameobject.layer == SHIELD_LAYER)
                    {
                        ShieldTrigger shieldTrigger = targetGameobject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;
                        if (shieldTrigger != null && shieldTrigger.Owner != batOwner)
                        {
                            EntityTarget.CharacterTarget = shieldTrigger.Owner;
                            EntityTarget.SmoothRotation = true;
                            break;
                        }
                    }
                    else if (targetGameobject.layer == VEHICLE_LAYER)
                    {
                        IVehicleActionObject vehicle = (targetGameobject.GetComponent(typeof(IVehicleActionObject))) as IVehicleActionObject;
                        if (vehicle != null && !vehicle.IsInvulnerable && vehicle != EntityTarget)
                        {
                            EntityTarget.CharacterTarget = vehicle;
                            EntityTarget.SmoothRotation = true;
                            break;
                        }
                    }
                }

                // Scheduled whether or not a target was found; TargetCrash runs its own query, so
                // a vehicle that leaves the sphere within the 0.5 s is missed.
                EntityCache.Invoke(TargetCrash, 0.5f);

                // With no target, the vehicle turns toward itself and gets a forward boost 0.5 s
                // later instead.
                if (EntityTarget.CharacterTarget == null)
                {
                    EntityTarget.CharacterTarget = EntityTarget;
                    EntityTarget.SmoothRotation = true;
                    EntityCache.Invoke(ApplyBoost, 0.5f);
                }
            }
        }

        private void StuntCharacter()
        {
            if (!IsActive)
            {
                return;
            }

            // Same fresh-array reset as in TargetCharacterHit, for the same null-terminated loop.
            stuntCollider = new Collider[30];

            Physics.OverlapSphereNonAlloc(EntityTarget.MyTransform.position + EntityTarget.MyTransform.forward * 14f, STUNT_RADIUS, stuntCollider, hitLayer);

            if (stuntCollider != null)
            {
                GameObject targetGameobject = null;
                for (int i = 0; i < stuntCollider.Length; i++)
                {
                    if (stuntCollider[i] == null)
                    {
                        break;
                    }

                    targetGameobject = stuntCollider[i].gameObject;

                    // Only one shield explodes per stunt, but every qualifying vehicle in the
                    // sphere is damaged, because the vehicle branch does not break.
                    if (targetGameobject.layer == SHIELD_LAYER)
                    {
                        ShieldTrigger shieldTrigger = targetGameobject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;
                        if (shieldTrigger != null && shieldTrigger.Owner != batOwner)
                        {
                            if (batPrealocatedObject != null)
                            {
                                batPrealocatedObject.BroadcastMessage("PlayStuntEffect", shieldTrigger.Owner.MyTransform, SendMessageOptions.DontRequireReceiver);
                            }
                            shieldTrigger.ExplodeItem();
                            break;
                        }
                    }
                    else if (targetGameobject.layer == VEHICLE_LAYER)
                    {
                        IVehicleActionObject vehicle = (targetGameobject.GetComponent(typeof(IVehicleActionObject))) as IVehicleActionObject;
                        if (vehicle != null && !vehicle.IsInvulnerable && vehicle != batOwner)
                        {
                            if (batPrealocatedObject != null)
                            {
                                batPrealocatedObject.BroadcastMessage("PlayStuntEffect", vehicle.MyTransform, SendMessageOptions.DontRequireReceiver);
                            }

                            ApplyDamage(vehicle);
                        }
                    }
                }

            }
        }

        private void ApplyDamage(IVehicleActionObject vehicle)
        {
            // Each stunt adds 0.1 weakness; three stunts on one vehicle add 0.3.
            vehicle.BumpWeakness += 0.1f;
            // Publishes the oil-hit event on the victim's own aggregator; where the victim has an
            // ApplyChilliAction, this reaches its HitOil and cancels a normal chilli.
            vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
            // The player vehicle also gets the global oil and stop-oil events.
            if (vehicle == TrackController.PlayerVehicle)
            {
                Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
                Quavarel.EventAggregator.GetEvent<StopOilEvent>().Publish();
            }
        }

        private void TargetCrash()
        {
            hitCollider = new Collider[30];

            Physics.OverlapSphereNonAlloc(EntityTarget.MyTransform.position + EntityTarget.MyTransform.forward * 9f, CRASH_RADIUS, hitCollider, hitLayer);

            if (hitCollider != null)
            {
                GameObject targetGameobject = null;
                for (int i = 0; i < hitCollider.Length; i++)
                {
                    if (hitCollider[i] == null)
                    {
                        break;
                    }

                    targetGameobject = hitCollider[i].gameObject;

                    if (targetGameobject.layer == SHIELD_LAYER)
                    {
                        ShieldTrigger shieldTrigger = targetGameobject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;
                        if (shieldTrigger != null && shieldTrigger.Owner != batOwner)
                        {
                            if (batPrealocatedObject != null)
                            {
                                batPrealocatedObject.BroadcastMessage("PlayStuntEffect", shieldTrigger.Owner.MyTransform, SendMessageOptions.DontRequireReceiver);
                            }

                            shieldTrigger.ExplodeItem();
                            break;
                        }
                    }
                    else if (targetGameobject.layer == VEHICLE_LAYER)
                    {
                        IVehicleActionObject vehicle = (targetGameobject.GetComponent(typeof(IVehicleActionObject))) as IVehicleActionObject;
                        if (vehicle != null && !vehicle.IsInvulnerable && vehicle != batOwner)
                        {
                            // Every vulnerable vehicle in range is crashed, not just the chosen
                            // target, and the turn target is dropped.
                            EntityTarget.CharacterTarget = null;

                            CrashVehicle(vehicle.MyTransform.gameObject, vehicle);
                        }
                    }
                }

            }
        }

        protected virtual void CrashVehicle(GameObject targetGameobject, IVehicleActionObject vehicle)
        {
            if (vehicle != null && targetGameobject.layer == VEHICLE_LAYER)
            {
                // The swinger is named as responsible only when the player is on either side;
                // AI-on-AI crashes are sent without it.
                if (batOwner != null && (batOwner.IsPlayer || vehicle.IsPlayer) )
                {
                    CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Bat, batOwner);
                }
                else
                {
                    CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Bat);
                }
            }
        }
    }
}
