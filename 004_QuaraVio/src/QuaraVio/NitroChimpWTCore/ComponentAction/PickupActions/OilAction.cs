/*
 * Drops oil slicks from a vehicle's pickup, following the same flow as the bomb pickup.
 * PrepareSubAction sets the count and schedules LoadOilClip, which takes Oil objects from the
 * pickup pool at the bomb reference point and loads them inactive. EnableSubAction plays them from
 * the end of the list. DisableSubAction and Dispose return the ones not yet placed. Oil uses the
 * same reference point name as the bomb, so both spawn at that spot.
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
    public class OilAction : EntityActionFrameTimeAction<IVehicleActionObject>, IEntitySubAction
    {
        /// <summary>
        /// Looked up on the vehicle in LoadElements; loading fails without it.
        /// </summary>
        public const string BOMB_REFERENCE_POINT = "BombPosition";

        private Transform bombTransform;
        private IPickupItemFactory pickupItemFactory;
        /// <summary>
        /// Pool handles aligned by index with oils; null slots were already recycled.
        /// </summary>
        private PreAllocatedObject[] oilPrealocatedObject;
        private List<OilPickupTrigger> oils;

        private int firingQuantity = 1;
        private int clipQuantity = 1;

        public OilAction()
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
        /// Remaining oil drops; also used as the index of the next one.
        /// </summary>
        public int ActivationRemainingCount { get; set; }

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
        /// Requires pickup configuration, a factory and the reference point; base.LoadElements runs
        /// only when these pass.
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
            PlaceOil();
        }

        /// <summary>
        /// Stops and recycles unplaced oils, deactivates the action, and clears the count unless
        /// told to keep it.
        /// </summary>
        public void DisableSubAction(bool clearRemainingCount)
        {
            RecycleUnplacedOils();

            IsActive = false;

            if (clearRemainingCount)
            {
                ActivationRemainingCount = 0;
            }
        }

        /// <summary>
        /// Emitting oils stay. Idle ones are recycled and their slot is nulled so Dispose skips
        /// them.
        /// </summary>
        private void RecycleUnplacedOils()
        {
            if (oils != null)
            {
                for (int oilIndex = 0; oilIndex < oils.Count; oilIndex++)
                {
                    if (oils[oilIndex] != null && !oils[oilIndex].Emiting && oilPrealocatedObject != null && oilPrealocatedObject[oilIndex] != null)
                    {
                        oils[oilIndex].StopEffect(true);
                        oilPrealocatedObject[oilIndex].RecycleObject();
                        oilPrealocatedObject[oilIndex] = null;
                    }
                }
            }
        }

        public void DisableSubAction()
        {
            DisableSubAction(true);
        }

        /// <summary>
        /// Only a negative count disables the action.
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
        /// The count must be set first, since LoadOilClip sizes its array from it; the load goes
        /// through EntityCache.Invoke with 1.25.
        /// </summary>
        public void PrepareSubAction(SubActionFiredArgument argument)
        {
            ActivationRemainingCount = clipQuantity;

            EntityCache.Invoke(LoadOilClip, 1.25f);
        }

        /// <summary>
        /// Returns the pool objects still held and drops the cached references; base.Dispose runs
        /// in every case.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed)
            {
                if (oilPrealocatedObject != null)
                {
                    for (int i = 0; i < oilPrealocatedObject.Length; i++)
                    {
                        if (oilPrealocatedObject[i] != null)
                        {
                            oilPrealocatedObject[i].RecycleObject();
                        }
                    }

                    oilPrealocatedObject = null;
                }

                if (oils != null)
                {
                    oils = null;
                }

                if (pickupItemFactory != null)
                {
                    pickupItemFactory = null;
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// Plays up to firingQuantity oils from the end of the list, passing the owner's instance
        /// id. With one oil loaded, the count goes from 1 to 0 and oils[0] plays.
        /// </summary>
        private void PlaceOil()
        {
            if (oils != null && ActivationRemainingCount > 0)
            {
                for (int firingIndex = 0; firingIndex < firingQuantity; firingIndex++)
                {
                    if (ActivationRemainingCount > 0 && oils.Count > 0)
                    {
                        ActivationRemainingCount--;
                        oils[ActivationRemainingCount].PlayEffect(EntityTarget.GetInstanceID());
                    }
                }
            }
        }

        /// <summary>
        /// Only the factory is checked before loading; the reference point comes from LoadElements.
        /// </summary>
        private void LoadOilClip()
        {
            if (oils == null)
            {
                oils = new List<OilPickupTrigger>();
            }

            if (PickupItemFactory != null)
            {
                RecycleUnplacedOils();

                oilPrealocatedObject = new PreAllocatedObject[ActivationRemainingCount];
                oils.Clear();

                // Offsets each pooled object by one unit per index along the vehicle's up vector;
                // the trigger is then reset to the pooled object's origin.
                Vector3 incrementOnBombLayers = EntityTarget.MyTransform.up * 1f;
                for (int oilIndex = 0; oilIndex < oilPrealocatedObject.Length; oilIndex++)
                {
                    oilPrealocatedObject[oilIndex] = PickupItemFactory.CreateItem(PickupEffectType.Oil, bombTransform);
                    if (oilPrealocatedObject[oilIndex] != null)
                    {
                        oilPrealocatedObject[oilIndex].MyTransform.localPosition += incrementOnBombLayers * oilIndex;
                        oils.Add(oilPrealocatedObject[oilIndex].dataPayload as OilPickupTrigger);

                        if (oils[oilIndex] != null)
                        {
                            // Each oil is loaded with its game object inactive, so loaded oil
                            // starts hidden.
                            oils[oilIndex].MyGameObject.SetActive(false);
                            oils[oilIndex].OilPreAllocatedObject = oilPrealocatedObject[oilIndex];
                            oils[oilIndex].MyTransform.localPosition = Vector3.zero;
                            oils[oilIndex].MyTransform.localRotation = Quaternion.identity;
                        }
                    }
                }
            }
        }
    }
}
