/*
 * Handles a one-shot bomb pickup for a vehicle. PrepareSubAction sets the remaining count and
 * schedules LoadBombClip, which takes bomb objects from the pickup pool, parents them at the
 * vehicle's bomb reference point and keeps them in two index-aligned collections. Each
 * EnableSubAction call drops bombs from the end of the list by counting ActivationRemainingCount
 * down. DisableSubAction and Dispose return pooled objects. LoadElements has to succeed first,
 * because it finds the reference point that loading needs.
 */
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    public class BombAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        /// <summary>
        /// Name looked up in the vehicle's reference points in LoadElements; without a matching
        /// transform the action refuses to load.
        /// </summary>
        public const string BOMB_REFERENCE_POINT = "BombPosition";

        private IPickupItemFactory pickupItemFactory;
        private Transform bombTransform;
        /// <summary>
        /// Pool handles for the loaded clip, aligned by index with bombs; a slot set to null has
        /// already been returned to the pool.
        /// </summary>
        private PreAllocatedObject[] bombsPrealocatedObject;

        private IVehicleActionObject bombOwner;

        /// <summary>
        /// Bomb triggers taken from the pooled objects' payloads; the last entry is the next one to
        /// be placed.
        /// </summary>
        private List<BombTrigger> bombs;

        /// <summary>
        /// Bombs placed per EnableSubAction call, followed by bombs loaded per PrepareSubAction
        /// call.
        /// </summary>
        private  int firingQuantity = 1;
        private  int clipQuantity = 1;

        public BombAction()
        {

        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Bombs still to place. PlaceBomb counts it down and also uses it as the index of the next
        /// bomb, so with one bomb loaded the first placement drops it to 0 and plays bombs[0].
        /// </summary>
        public int ActivationRemainingCount { get; set; }

        /// <summary>
        /// Resolves the factory lazily, and again whenever the cached one reports IsDisposed, so a
        /// destroyed factory is replaced by whichever one is registered now.
        /// </summary>
        protected IPickupItemFactory PickupItemFactory
        {
            get
            {
                if (pickupItemFactory == null || pickupItemFactory.IsDisposed)
                {
                    pickupItemFactory = Quavarel.Resolve<IPickupItemFactory>();
                }

                return pickupItemFactory;
            }
        }

        /// <summary>
        /// Succeeds only when the vehicle has pickup configuration, a factory is available and the
        /// bomb reference point exists; because of the short-circuit &amp;&amp;, base.LoadElements
        /// runs only in that case.
        /// </summary>
        public override bool LoadElements()
        {
            bool isPrepared = EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehiclePickupEffects != null && PickupItemFactory != null;

            if (isPrepared)
            {
                bombTransform = EntityTarget.ReferencePoints.GetTransform(BOMB_REFERENCE_POINT);

                if (bombTransform == null)
                {
                    isPrepared = false;

                    Quavarel.LogWarning("No reference point for the bomb.");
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
            PlaceBomb();
        }

        /// <summary>
        /// Returns loaded bombs that have not started emitting and turns the action off. The count
        /// is zeroed only when asked, so a caller can stop the action and still keep the remaining
        /// bombs.
        /// </summary>
        public void DisableSubAction(bool clearRemainingCount)
        {
            RecycleUnplacedBombs();

            IsActive = false;

            if (clearRemainingCount)
            {
                ActivationRemainingCount = 0;
            }
        }

        /// <summary>
        /// Bombs already emitting are left alone. The others are stopped and recycled, and their
        /// pool slot is nulled so Dispose will not recycle them again.
        /// </summary>
        private void RecycleUnplacedBombs()
        {
            if (bombs != null)
            {
                for (int bombIndex = 0; bombIndex < bombs.Count; bombIndex++)
                {
                    if (bombs[bombIndex] != null && !bombs[bombIndex].Emiting && bombsPrealocatedObject != null && bombsPrealocatedObject[bombIndex] != null)
                    {
                        bombs[bombIndex].StopEffect(true);
						bombsPrealocatedObject[bombIndex].RecycleObject();
						bombsPrealocatedObject[bombIndex] = null;
                    }
                }
            }
        }

        public void DisableSubAction()
        {
            DisableSubAction(true);
        }

        /// <summary>
        /// Disables the action only when the count has gone below zero.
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
        /// Refills the count before the clip is built, since LoadBombClip sizes its array from
        /// ActivationRemainingCount; the load is handed to EntityCache.Invoke with 1.25 instead of
        /// being called directly.
        /// </summary>
        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            ActivationRemainingCount = clipQuantity;

            EntityCache.Invoke(LoadBombClip, 1.25f);
        }

        /// <summary>
        /// Returns every pool object still held and drops the cached references; base.Dispose runs
        /// even when the action is already disposed.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed)
            {
                if (bombsPrealocatedObject != null)
                {
                    for (int i = 0; i < bombsPrealocatedObject.Length; i++)
                    {
                        if (bombsPrealocatedObject[i] != null)
                        {
                            bombsPrealocatedObject[i].RecycleObject();
                        }
                    }

                    bombsPrealocatedObject = null;
                }

                if (bombs != null)
                {
                    bombs = null;
                }

                if (pickupItemFactory != null)
                {
                    pickupItemFactory = null;
                }

                if (bombTransform != null)
                {
                    bombTransform = null;
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// Places up to firingQuantity bombs from the end of the list; nothing happens before a
        /// clip is loaded or once the count reaches zero.
        /// </summary>
        private void PlaceBomb()
        {
            bombOwner = EntityTarget;
            var myInstanceId = EntityTarget.GetInstanceID();

            if (bombs != null && ActivationRemainingCount > 0)
            {
                for (int firingIndex = 0; firingIndex < firingQuantity; firingIndex++)
                {
                    if (ActivationRemainingCount > 0 && bombs.Count > 0)
                    {
                        ActivationRemainingCount--;
                        bombs[ActivationRemainingCount].BombOwner = EntityTarget;
                        bombs[ActivationRemainingCount].PlayEffect(myInstanceId);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the clip: earlier unplaced bombs go back to the pool, then
        /// ActivationRemainingCount new ones are taken and parented at the bomb reference point.
        /// </summary>
        private void LoadBombClip()
        {
            if(bombs == null)
            {
                bombs = new List<BombTrigger>();
            }

            if (bombTransform != null && PickupItemFactory != null)
            {
                RecycleUnplacedBombs();

                bombsPrealocatedObject = new PreAllocatedObject[ActivationRemainingCount];
                bombs.Clear();

                // Each pooled object moves one unit along the vehicle's up vector per index, so
                // with a count of 2 the second sits one unit above the first. The trigger itself
                // is then reset to the pooled object's origin, identity rotation and unit scale.
                Vector3 incrementOnBombLayers = EntityTarget.MyTransform.up * 1f;
                for (int bombIndex = 0; bombIndex < bombsPrealocatedObject.Length; bombIndex++)
                {
                    bombsPrealocatedObject[bombIndex] = PickupItemFactory.CreateItem(PickupEffectType.Bomb, bombTransform);
                    if (bombsPrealocatedObject[bombIndex] != null)
                    {
                        bombsPrealocatedObject[bombIndex].MyTransform.localPosition += incrementOnBombLayers * bombIndex;
                        bombs.Add(bombsPrealocatedObject[bombIndex].dataPayload as BombTrigger);

                        if (bombs[bombIndex] != null)
                        {
                            bombs[bombIndex].BombPreAllocatedObject = bombsPrealocatedObject[bombIndex];
                            bombs[bombIndex].MyTransform.localPosition = Vector3.zero;
                            bombs[bombIndex].MyTransform.localRotation = Quaternion.identity;
                            bombs[bombIndex].MyTransform.localScale = Vector3.one;
                            bombs[bombIndex].ClearScale();
                        }
                    }
                }
            }
        }
    }
}
