/*
 * Puts a crashed vehicle back on the track when its action processor publishes crash and restore
 * events. On crash it only records where the vehicle was. On restore, while racing, it moves the
 * vehicle over its last waypoint or checkpoint and turns it along that point's direction. It then
 * may switch to a nearby hazard's respawn point, sets the height from a downward ray onto track
 * layers, clears velocity and applies a respawn force. Handlers are subscribed only after a
 * successful LoadElements and are removed in Dispose; nothing runs per fixed frame.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections.Generic;
using UnityEngine;
using Util = QuaraVio.Core.Util;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class VehicleRespawnAction : EntityActionFixedTimeAction<IVehicleActionObject>
    {
        private static readonly Vector3 GroundRaycastDirection = Vector3.down;
        //hard code values
        public const float RESPAWN_RADIUS = 4f;
        /// <summary>
        /// Layer mask for the downward ground raycasts in both GetRespawnPositionAvoidingHazards
        /// and CalculateHeightRespawnPosition; it shares bit 15 with the hazard-and-ramp mask
        /// below.
        /// </summary>
        private static readonly LayerMask TrackLayerCollider = (1 << 8) | (1 << 15);
        /// <summary>
        /// The hazard-and-ramp mask is used only for the 4-unit sphere around the track hit; the
        /// hazard-only mask drives the 10-unit nearby search and the separate downward hazard
        /// raycast.
        /// </summary>
        private static readonly LayerMask HazardsRampsLayerCollider = (1 << Layers.Hazard) | (1 << 15), 
            HazardsLayerCollider = 1 << Layers.Hazard;
        /// <summary>
        /// Height added above the ground hit, e.g. ground at y = 2 gives a respawn y of 3.75.
        /// </summary>
        private static float respawnDistanceToFloorFactor = 1.75f;

        /// <summary>
        /// Static, so every instance shares it and it holds the first back wheel of whichever
        /// vehicle loaded last.
        /// </summary>
        private static UnityEngine.WheelCollider backWheelCollider;

        /// <summary>
        /// Written by DestroyVehicle; RestoreVehicle keeps its y when moving the vehicle over a
        /// waypoint or checkpoint.
        /// </summary>
        private Vector3 destroyGlobalPosition;
        private ITrackController trackController;
        public ITrackController TrackController
        {
            get
            {
                // Re-resolves lazily whenever the cached controller is missing or disposed, and
                // yields null if none can be resolved or the resolved one is already disposed.
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<ITrackController>())
                    {
                        trackController = Quavarel.Resolve<ITrackController>(); 
                        if(trackController!=null&& trackController.IsDisposed)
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

        public override bool IsDisposable
        {
            get { return true; }
        }

        public override bool LoadElements()
        {
            // Events are subscribed only when the base load succeeds; BackWheels must hold at
            // least one entry or indexing it throws.
            bool loaded = base.LoadElements();
            if (loaded)
            {
                backWheelCollider = EntityTarget.VehicleConfig.BackWheels[0];
				
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);
            }
            else
            {
                Quavarel.LogWarning("Respawn action not loaded.");
            }

            return loaded;
        }

        public override void Dispose()
        {
            // The Disposed guard stops a second Dispose from unsubscribing again, while
            // base.Dispose still runs every time.
            if (!Disposed)
            {
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(DestroyVehicle);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);
            }

            base.Dispose();
        }

        /// <summary>
        /// Intentionally empty: all work happens in the crash and restore event handlers.
        /// </summary>
        public override void ExecuteFixedTimeUpdate()
        {
        }

        /// <summary>
        /// Starts from the transform's position and works in three stages. First, any hazard within
        /// 10 units whose HazardCollisionTrigger or HittablePartsController has a respawn transform
        /// returns that RespawnPosition at once. Otherwise, colliders are gathered around where
        /// downward rays hit track and hazard layers. Each gathered HazardCollisionTrigger then
        /// proposes a point, and SelectMaxForward picks among them.
        /// </summary>
        private static Vector3 GetRespawnPositionAvoidingHazards(Transform respawnTransform)
        {
            Vector3 respawnPosition = respawnTransform.position;

            RaycastHit downwardHit;
            // Both rays start 30 units above the transform and reach down up to 1000 units.
            var respawnvector = respawnTransform.position + (Vector3.up * 30);
            List<Collider> hazardList = new List<Collider>();

            var closerHazards = Physics.OverlapSphere(respawnTransform.position, 10f, HazardsLayerCollider);

            if (closerHazards != null && closerHazards.Length > 0)
            {
                for (int j = 0; j < closerHazards.Length; j++)
                {
                    HazardCollisionTrigger hangar = closerHazards[j].gameObject.GetComponent<HazardCollisionTrigger>();
                    if (hangar != null && hangar.respawnPositionTrans != null)
                    {
                        respawnPosition = hangar.RespawnPosition;
                        return respawnPosition;
                    }

                    HittablePartsController partController = closerHazards[j].gameObject.GetComponent<HittablePartsController>();
                    if (partController != null && partController.respawnPositionTrans)
                    {
                        respawnPosition = partController.RespawnPosition;
                        return respawnPosition;
                    }
                }
            }

            if (Physics.Raycast(respawnvector, GroundRaycastDirection, out downwardHit, 1000, TrackLayerCollider))
            {
                if (Application.isEditor)
                {
                    Debug.DrawLine(downwardHit.point, downwardHit.point + Vector3.forward * 4f, Color.cyan, 5);
                    Debug.DrawLine(downwardHit.point, downwardHit.point + Vector3.down * 4f, Color.cyan, 5);
                }

                // Hazards and ramps within RESPAWN_RADIUS of the ground hit become candidates.
                var hazards = Physics.OverlapSphere(downwardHit.point, RESPAWN_RADIUS, HazardsRampsLayerCollider);
                if (hazards != null)
                {
                    hazardList.AddRange(hazards);
                }
            }

            // A second ray on the hazard layer alone adds the collider it hits directly below.
            if (Physics.Raycast(respawnvector, GroundRaycastDirection, out downwardHit, 1000, HazardsLayerCollider))
            {
                if (Application.isEditor)
                {
                    Debug.DrawLine(downwardHit.point, downwardHit.point + Vector3.forward * 4f, Color.blue, 5);
                    Debug.DrawLine(downwardHit.point, downwardHit.point + Vector3.down * 4f, Color.blue, 5);
                }
                if (downwardHit.collider != null)
                    hazardList.Add(downwardHit.collider);
            }

            if (hazardList != null && hazardList.Count > 0)
            {
                HazardCollisionTrigger trigger = null;
                Vector3 hazardRespawnPosition = Vector3.zero;
                for (int j = 0; j < hazardList.Count; j++)
                {
                    trigger = hazardList[j].gameObject.GetComponent<HazardCollisionTrigger>();
                    if (trigger != null)
                    {
                        // Here RespawnPosition is added to the trigger's own position as an
                        // offset, e.g. trigger at (10,0,50) with offset (0,2,5) gives (10,2,55).
                        hazardRespawnPosition = trigger.MyTransform.position + trigger.RespawnPosition;
                        // The check is on the list index, not on the first trigger found: if entry
                        // 0 has no trigger, the first trigger found is compared against the
                        // transform's own position instead of replacing it.
                        if (j == 0)
                        {
                            respawnPosition = hazardRespawnPosition;
                        }
                        else
                        {
                            respawnPosition = SelectMaxForward(respawnTransform.position, hazardRespawnPosition, respawnPosition, respawnTransform);
                        }

                        if (Application.isEditor)
                        {
                            Debug.DrawLine(respawnTransform.position, hazardRespawnPosition, Color.yellow, 5);
                        }
                    }
                }
            }

            return respawnPosition;
        }

        /// <summary>
        /// Compares two candidates in the reference transform's local space. A candidate counts
        /// only if its local z is ahead of the origin's and positive; the farther counting
        /// candidate wins, with ties going to the hazard point. If neither counts, the first
        /// argument is returned. Example: hazard at local z 6, 6.5 units away, and the other at z
        /// 3, 3 units away, gives the hazard.
        /// </summary>
        private static Vector3 SelectMaxForward(Vector3 respawnPosition, Vector3 hazardRespawnPosition, Vector3 hazardFreePosition, Transform referenceTransform)
        {
            Vector3 winner = respawnPosition;
            var distance1 = -1f;
            var distance2 = -1f;
            Vector3 hazardPositionLocal = referenceTransform.InverseTransformPoint(hazardRespawnPosition);
            // The caller passes the transform's own position, so this local point is zero and the
            // checks reduce to local z > 0.
            Vector3 respawnPositionLocal = referenceTransform.InverseTransformPoint(respawnPosition);
            Vector3 hazardFreePositionLocal = referenceTransform.InverseTransformPoint(hazardFreePosition);

            Quavarel.Log(string.Format("Global vectors {0}; {1}; {2}. Local vectors {3}; {4}; {5}", hazardRespawnPosition, respawnPosition, hazardFreePosition,
                hazardPositionLocal, respawnPositionLocal, hazardFreePositionLocal));

            if (hazardPositionLocal.z >= respawnPositionLocal.z && hazardPositionLocal.z > 0)
            {
                distance1 = Vector3.Distance(respawnPosition, hazardRespawnPosition);
            }

            if (hazardFreePositionLocal.z >= respawnPositionLocal.z && hazardFreePositionLocal.z > 0)
            {
                distance2 = Vector3.Distance(respawnPosition, hazardFreePosition);
            }

            if (distance1 > 0 || distance2 > 0)
            {
                if (distance1 >= distance2 && distance1 > 0)
                {
                    winner = hazardRespawnPosition;
                }
                else if (distance2 > distance1 && distance2 > 0)
                {
                    winner = hazardFreePosition;
                }
            }
            return winner;
        }

        /// <summary>
        /// Casts from 60 units above the given point onto track layers and lifts the hit by
        /// respawnDistanceToFloorFactor. If nothing is hit, it falls back to the current lane's
        /// waypoint closest to the vehicle's present position, which ignores the given x and z.
        /// </summary>
        private Vector3 CalculateHeightRespawnPosition(Vector3 respawnPosition)
        {
            var response = Vector3.zero;
            var respawnvector = respawnPosition + (Vector3.up * 60);

            if (Application.isEditor)
                Debug.DrawRay(respawnvector, GroundRaycastDirection.normalized * 60, Color.magenta, 10);

            RaycastHit groundHit;
            if (Physics.Raycast(respawnvector, GroundRaycastDirection, out groundHit, 1000, TrackLayerCollider))
            {
                response = groundHit.point + (Vector3.up * respawnDistanceToFloorFactor);

                if (Application.isEditor)
                {
                    Debug.DrawLine(respawnvector, response, Color.blue, 5);
                    Debug.DrawRay(groundHit.point, Vector3.up, Color.red, 5);
                }
            }
            else
            {
                response = EntityTarget.CurrentLane.GetClosestWayPoint(EntityTarget.MyTransform.position, EntityTarget.CurrentLaneOffset).Point;
                Quavarel.LogWarning("No track found.");
            }

            return response;
        }

        private void DestroyVehicle(CrashDetail crashDetail)
        {
            // Only the position is kept; the crash details are not read.
            destroyGlobalPosition = EntityTarget.MyTransform.position;   
        }

        private void RestoreVehicle(bool isInvincible)
        {
            // Outside a race the restore does nothing, leaving the vehicle where it is.
            if(EntityTarget.IsRacing)
            {
                Vector3 globalRespawnPosition = destroyGlobalPosition;

                // A waypoint is preferred over a checkpoint, and the crash height is kept, e.g.
                // crash at (5,12,40) with last waypoint (8,0,45) gives (8,12,45).
                if (EntityTarget.LastWayPoint != Util.WayPoint.Empty)
                {
                    globalRespawnPosition = new Vector3(EntityTarget.LastWayPoint.Point.x, destroyGlobalPosition.y, EntityTarget.LastWayPoint.Point.z);
                }
                else if (EntityTarget.LastCheckPoint != Util.WayPoint.Empty)
                {
                    globalRespawnPosition = new Vector3(EntityTarget.LastCheckPoint.Point.x, destroyGlobalPosition.y, EntityTarget.LastCheckPoint.Point.z);
                }

                if (Application.isEditor)
                {
                    Debug.DrawLine(EntityTarget.MyTransform.position, globalRespawnPosition, Color.grey, 10);
                    Debug.DrawLine(EntityTarget.MyTransform.position, EntityTarget.MyTransform.position + Vector3.up * 10, Color.grey, 10);
                }

                //Vehicle exactly on specified position
                EntityTarget.MyTransform.position = globalRespawnPosition;

                // Only the yaw of the chosen point's direction is applied, so pitch and roll are
                // reset to zero; with no waypoint or checkpoint the vehicle faces world forward.
                if (EntityTarget.LastWayPoint == Util.WayPoint.Empty)
                {
                    if (EntityTarget.LastCheckPoint == Util.WayPoint.Empty)
                    {
                        EntityTarget.MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    }
                    else
                    {
                        var vector = Quaternion.LookRotation(EntityTarget.LastCheckPoint.Direction).eulerAngles;
                        EntityTarget.MyTransform.rotation = Quaternion.Euler(new Vector3(0, vector.y, 0));
                    }
                }
                else
                {
                    var vector = Quaternion.LookRotation(EntityTarget.LastWayPoint.Direction).eulerAngles;
                    EntityTarget.MyTransform.rotation = Quaternion.Euler(new Vector3(0, vector.y, 0));
                }

                // Must follow the position and rotation writes above, since the hazard search
                // reads this transform's position and uses its forward axis to rank candidates.
                globalRespawnPosition = GetRespawnPositionAvoidingHazards(EntityTarget.MyTransform);

                globalRespawnPosition = CalculateHeightRespawnPosition(globalRespawnPosition);

                EntityTarget.MyTransform.position = globalRespawnPosition;

                // Velocity is cleared before the respawn force so the force is not added to motion
                // left over from the crash.
                EntityTarget.MyRigidbody.velocity = Vector3.zero;
                EntityTarget.AddRespawnForce(0.08f);
            }
        }
    }
}
