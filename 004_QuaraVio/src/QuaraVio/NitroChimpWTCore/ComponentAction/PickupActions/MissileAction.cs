/*
 * Fires missiles from a vehicle's pickup. PrepareSubAction sets a clip of three (one for drones)
 * and schedules LoadMissileClip, which stacks pooled missiles at the missile reference point. Each
 * EnableSubAction call runs FireMissiles. It searches a sphere on the vehicle layer for colliders
 * ahead of the shooter and launches at the nearest accepted ones. For each targeted vehicle it
 * publishes a MissileWarningEvent carrying the shooter's lane, and it fires any shots left in the
 * volley without a target. DisableSubAction and Dispose return unused pool objects.
 */
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using System.Linq;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    public class MissileAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        public const string MISSILE_REFERENCE_POINT = "MissilePosition";

        private const int RacerPickableLayer = Layers.Vehicle;

        /// <summary>
        /// Physics mask with only the vehicle layer bit set, used by the overlap search.
        /// </summary>
        private static readonly LayerMask MissileTargetsLayerCollider = 1 << RacerPickableLayer;
        private IPickupItemFactory pickupItemFactory;
        private Transform missileTransform;

        private IVehicleActionObject targetVehicle;
        private IVehicleActionObject ownerVehicle;

        /// <summary>
        /// Set from outside before PrepareSubAction; it selects the drone missile pool type and
        /// cuts the clip to one.
        /// </summary>
        private bool isDrone;
        /// <summary>
        /// Pool handles aligned by index with missiles; slots are nulled once recycled.
        /// </summary>
        private PreAllocatedObject[] missilesPrealocatedObject;

        private List<MissileTrigger> missiles;

        private int firingQuantity = 1;
        /// <summary>
        /// Missiles loaded per clip, then the search radius in world units around the shooter.
        /// </summary>
        private int clipQuantity = 3;
        private float missileRange = 300;

        public MissileAction()
        {

        }

        public bool IsDrone
        {
            get
            {
                return isDrone;
            }
            set
            {
                isDrone = value;
            }
        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Missiles left; also the index of the next missile, which is missiles[count - 1].
        /// </summary>
        public int ActivationRemainingCount { get; set; }

        /// <summary>
        /// Cached factory, resolved again when it is missing or reports IsDisposed.
        /// </summary>
        protected IPickupItemFactory PickupItemFactory
        {
            get
            {
                if(pickupItemFactory == null || pickupItemFactory.IsDisposed)
                {
                    pickupItemFactory = Quavarel.Resolve<IPickupItemFactory>();
                }

                return pickupItemFactory;
            }
        }

        /// <summary>
        /// Requires vehicle pickup configuration, a factory and the missile reference point;
        /// base.LoadElements runs only when all of these pass.
        /// </summary>
        public override bool LoadElements()
        {
            bool isPrepared = EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehiclePickupEffects != null && PickupItemFactory != null;

            if (isPrepared)
            {
                missileTransform = EntityTarget.ReferencePoints.GetTransform(MISSILE_REFERENCE_POINT);

                if (missileTransform == null)
                {
                    isPrepared = false;

                    Quavarel.LogWarning("No reference point for the missile.");
                }
            }
            else
            {
                Quavarel.LogWarning("No pickup pool configured.");
            }

            return isPrepared && base.LoadElements();
        }

        public void EnableSubAction(SubActionFiredArgument argument)
        {
            FireMissiles();
        }

        /// <summary>
        /// When clearRemainingCount is false the count is kept, so only the unfired missiles are
        /// returned.
        /// </summary>
        public void DisableSubAction(bool clearRemainingCount)
        {
            RecycleUnfiredMissiles();

            IsActive = false;

            if (clearRemainingCount)
            {
                ActivationRemainingCount = 0;
            }
        }

        /// <summary>
        /// Only missiles not yet emitting are stopped and recycled, and their slot is cleared so
        /// Dispose does not recycle them a second time.
        /// </summary>
        private void RecycleUnfiredMissiles()
        {
            if (missiles != null)
            {
                for (int missileIndex = 0; missileIndex < missiles.Count; missileIndex++)
                {
                    if (missiles[missileIndex] != null && !missiles[missileIndex].Emiting && missilesPrealocatedObject != null && missilesPrealocatedObject[missileIndex] != null)
                    {
                        missiles[missileIndex].StopEffect(true);


                        missilesPrealocatedObject[missileIndex].RecycleObject();
                        missilesPrealocatedObject[missileIndex] = null;
                    }
                }
            }
        }

        public void DisableSubAction()
        {
            DisableSubAction(true);
        }

        public override void Execute()
        {
            base.Execute();
        }

        /// <summary>
        /// Only a count below zero disables the action here.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (IsActive)
            {
                if (ActivationRemainingCount < 0)
                {
                    DisableSubAction();
                }
            }
        }

        /// <summary>
        /// The drone check changes clipQuantity to 1 for this instance, and nothing sets it back.
        /// The count must be set before the delayed load, because LoadMissileClip sizes its array
        /// from it.
        /// </summary>
        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            if (isDrone)
            {
                clipQuantity = 1;
            }
            ActivationRemainingCount = clipQuantity;

            EntityCache.Invoke(LoadMissileClip, 1.25f);
        }

        public override void Dispose()
        {
            if (!Disposed)
            {
                if (missilesPrealocatedObject != null)
                {
                    for (int i = 0; i < missilesPrealocatedObject.Length; i++)
                    {
                        if (missilesPrealocatedObject[i] != null)
                        {
                            missilesPrealocatedObject[i].RecycleObject();
                        }
                    }

                    missilesPrealocatedObject = null;
                }

                if (missiles != null)
                {
                    missiles = null;
                }

                if (pickupItemFactory != null)
                {
                    pickupItemFactory = null;
                }

                if (missileTransform != null)
                {
                    missileTransform = null;
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// The Count &gt;= ActivationRemainingCount guard keeps missiles[count - 1] in range when
        /// fewer missiles were loaded than the count says.
        /// </summary>
        private void FireMissiles()
        {
            if (missiles != null && ActivationRemainingCount > 0 && missiles.Count > 0 && missiles.Count >= ActivationRemainingCount)
            {
                // Raises the next missile to 1.2, the height of the top slot in the loaded stack.
                missiles[ActivationRemainingCount - 1].MissilePreAllocatedObject.MyTransform.localPosition = new Vector3(0f, 1.2f, 0f);
                Vector3 currentPosition = EntityTarget.MyTransform.position;
                Collider[] hitColliders = Physics.OverlapSphere(currentPosition, missileRange, MissileTargetsLayerCollider);
                ownerVehicle = EntityTarget;

                int missilesFired = 0;
                if (hitColliders != null && hitColliders.Length > 0)
                {
                    // The shooter's own position and each collider are both expressed in the
                    // shooter's local space, so z measures distance forward along its facing.
                    Vector3 currentLocalPosition = EntityTarget.MyTransform.InverseTransformPoint(currentPosition);
                    // Keeps colliders that are more than one unit ahead of the shooter and are not
                    // wheel colliders, ordered nearest first; the query runs lazily during the
                    // foreach below.
                    var query =
                        from collider in hitColliders
                        where EntityTarget.MyTransform.InverseTransformPoint(collider.GetComponent<Transform>().position).z > currentLocalPosition.z + 1 && !(collider is WheelCollider)
                        orderby Vector3.Distance(currentLocalPosition, EntityTarget.MyTransform.InverseTransformPoint(collider.GetComponent<Transform>().position))
                        select collider;

                    GameObject closestGameObject = null;
                    bool isNPCShield = false;
                    foreach (Collider closerCollider in query)
                    {
                        closestGameObject = closerCollider.gameObject;
                        targetVehicle = closestGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                        // isNPCShield is updated only for a collider on the vehicle layer whose
                        // vehicle is not the shooter. It becomes true when no IVehicleActionObject
                        // component is found; otherwise it keeps its value from the previous
                        // collider.
                        if (closestGameObject.layer == RacerPickableLayer && targetVehicle != ownerVehicle)
                        {
                            isNPCShield = !(closestGameObject.GetComponent(typeof(IVehicleActionObject)) is IVehicleActionObject);
                        }

                        // A missile is used up for each accepted collider, even one without a
                        // vehicle component. Only a found vehicle gets a targeted launch and a
                        // warning carrying the shooter's lane.
                        if (!isNPCShield)
                        {
                            ActivationRemainingCount--;
                            if (targetVehicle != null)
                            {
                                missiles[ActivationRemainingCount].PlayEffect(targetVehicle, ownerVehicle);
                                targetVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<MissileWarningEvent>().Publish(EntityTarget.CurrentLane);
                            }

                            missilesFired++;
                        }

                        // Stops after firingQuantity shots or an empty clip; with firingQuantity 1
                        // only the nearest accepted collider is used.
                        if (missilesFired >= firingQuantity || ActivationRemainingCount < 1)
                        {
                            break;
                        }
                    }
                }

                // Shots not spent on targets are played with only the owner. With no target found,
                // a count of 3 and firingQuantity 1, this plays missiles[2] and leaves a count of
                // 2.
                for (;  missilesFired < firingQuantity && ActivationRemainingCount > 0; missilesFired++)
                {
                    ActivationRemainingCount--;
                    missiles[ActivationRemainingCount].PlayEffect(ownerVehicle);
                }
            }
        }

        /// <summary>
        /// Rebuilds the clip after returning unfired missiles. The array is sized from
        /// ActivationRemainingCount, and each pool object is taken as the drone or the normal
        /// missile type.
        /// </summary>
        private void LoadMissileClip()
        {
            if (missileTransform != null && PickupItemFactory != null)
            {
                RecycleUnfiredMissiles();

                missilesPrealocatedObject = new PreAllocatedObject[ActivationRemainingCount];
                if (missiles == null)
                {
                    missiles = new List<MissileTrigger>();
                }

                missiles.Clear();
                for (int i = 0; i < missilesPrealocatedObject.Length; i++)
                {
                    if (IsDrone)
                    {
                        missilesPrealocatedObject[i] = PickupItemFactory.CreateItem(PickupEffectType.DroneMissile, missileTransform);
                    }
                    else
                    {
                        missilesPrealocatedObject[i] = PickupItemFactory.CreateItem(PickupEffectType.Missiles, missileTransform);
                    }

                    if (missilesPrealocatedObject[i] != null)
                    {
                        // Stacks pooled missiles downward 0.4 apart: with three missiles the
                        // heights are 1.2, 0.8 and 0.4. The last one is fired first, so it starts
                        // lowest and FireMissiles raises it to 1.2.
                        missilesPrealocatedObject[i].MyTransform.localPosition = new Vector3(0f, 1.2f - 0.4f * i, 0f);
                        missiles.Add(missilesPrealocatedObject[i].dataPayload as MissileTrigger);

                        if (missiles[i] != null)
                        {
                            missiles[i].MissilePreAllocatedObject = missilesPrealocatedObject[i];
                            missiles[i].MyTransform.localPosition = Vector3.zero;
                            missiles[i].MyTransform.localRotation = Quaternion.identity;
                            missiles[i].enabled = true;
                        }
                    }
                }
            }
        }
    }
}
