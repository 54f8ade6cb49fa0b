/*
 * Turns a track object into a hazard that reacts to vehicles. A trigger or collision hands the
 * touching collider to SendCrashMessage, which reports a wall crash for indestructible hazards;
 * otherwise it explodes the hazard and can report a spikes crash for the local player.
 * ExplodeHazard marks the hazard destroyed, lets its rigidbody fall, and schedules ExplodeEffect
 * after 0.1 s and RestoreHazard after respawnTime. ExplodeEffect hides the hazard and flings its
 * DestructablePartCache pieces, and RestoreHazard puts body, layer, renderer and parts back before
 * calling RespawnObject. Start caches the poses RestoreHazard relies on and deactivates the object
 * when the current track's configuration does not call for it.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Hazard Trigger")]
    public class HazardCollisionTrigger : TrackObjectBaseTrigger
    {
        /// <summary>
        /// Filled lazily by the HazardCollider getter, or by Reset in the editor.
        /// </summary>
        [SerializeField] private Collider hazardCollider;
        [SerializeField] private Renderer hazardRenderer;
        [SerializeField] private bool destroyVehicle = true;

        /// <summary>
        /// Used only while respawnPositionTrans is null; the transform takes priority in
        /// RespawnPosition.
        /// </summary>
        [SerializeField] private Vector3 respawnPosition;
        public Transform respawnPositionTrans;
        [SerializeField]
        bool isRespawnOnly;
        [SerializeField]
        bool isIndestructible;
        [SerializeField]
        bool ignoreHazardDetection;
        [SerializeField] private bool ignoreDestructionByItem;
        [SerializeField] protected bool changeRigidbody = true;
        [SerializeField] private DestructablePartCache[] hazardParts;
        /// <summary>
        /// Set in Start from HazardCollider; its layer switches to the destroyed layer on explosion
        /// and back to the hazard layer on restore.
        /// </summary>
        protected GameObject hazardColliderGameObjectCache;
        /// <summary>
        /// Unit vector from the explosion point to the hazard, written by ExplodeHazard and read by
        /// DestroyPart when pushing parts.
        /// </summary>
        protected Vector3 blastDirection;
        /// <summary>
        /// Resolved on demand through LevelCache and released in OnDestroy.
        /// </summary>
        ILevelLoaderCache levelCache;

        public HazardType ThisHazardType { get; protected set; }
        public bool HazardDestroyed { get; protected set; }

        /// <summary>
        /// Falls back to a Collider on this object, then to a newly added BoxCollider, so reading
        /// it yields a collider even when none was assigned.
        /// </summary>
        public Collider HazardCollider
        {
            get
            {
                if (hazardCollider == null)
                {
                    hazardCollider = GetComponent<Collider>();
                    if (hazardCollider == null)
                    {
                        hazardCollider = MyGameObject.AddComponent<BoxCollider>();
                    }

                }
                return hazardCollider;
            }
            private set
            {
                hazardCollider = value;
            }
        }

        /// <summary>
        /// The setter writes only the stored vector, so it has no visible effect while
        /// respawnPositionTrans is assigned.
        /// </summary>
        [QuaraVio.Core.HideExposePropertyAttribute]
        public Vector3 RespawnPosition
        {
            get
            {
                if (respawnPositionTrans != null)
                {
                    return respawnPositionTrans.position;
                }
                return respawnPosition;
            }
            set
            {
                respawnPosition = value;
            }
        }

        public virtual bool IsRespawnOnly
        {
            get
            {
                return isRespawnOnly;
            }
            protected set
            {
                isRespawnOnly = value;
            }
        }

        public bool IsIndestructible
        {
            get
            {
                return isIndestructible;
            }
            protected set
            {
                isIndestructible = value;
            }
        }

        public bool IgnoreHazardDetection
        {
            get
            {
                return ignoreHazardDetection;
            }
            protected set
            {
                ignoreHazardDetection = value;
            }
        }

        public Vector3 LocalPosition { get; set; }
        public Quaternion CacheRotation { get; set; }

        protected Renderer HazardRenderer
        {
            get
            {
                return hazardRenderer;
            }
            private set
            {
                hazardRenderer = value;
            }
        }

        public bool IgnoreDestructionByItem
        {
            get { return ignoreDestructionByItem; }
            set { ignoreDestructionByItem = value; }
        }

        /// <summary>
        /// Resolves through Quavarel only once it can resolve the type; until then it returns null
        /// and tries again on the next access.
        /// </summary>
        protected ILevelLoaderCache LevelCache
        {
            get
            {
                if (levelCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    levelCache = Quavarel.Resolve<ILevelLoaderCache>();
                }
                return levelCache;
            }
        }

        /// <summary>
        /// The HazardDestroyed guard makes further hits no-ops until RestoreHazard clears it.
        /// Indestructible hazards never explode.
        /// </summary>
        public virtual void ExplodeHazard(Vector3 explodeInitialPoint)
        {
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
                // Example: hazard at (0,0,10) and point (0,0,0) give a blastDirection of (0,0,1).
                blastDirection = (MyTransform.position - explodeInitialPoint).normalized;

                // Both calls go through Invoke by name, so renaming ExplodeEffect or RestoreHazard
                // stops them from running without any compile error.
                Invoke("ExplodeEffect", 0.1f);
                Invoke("RestoreHazard", respawnTime);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The type is chosen by the virtual CalculateHazardType, so subclasses set it before
            // Start runs.
            ThisHazardType = CalculateHazardType();
        }

        protected override void Start()
        {
            base.Start();
            if (HazardCollider != null)
            {
                hazardColliderGameObjectCache = HazardCollider.gameObject;
            }
            // Part positions must be cached before DestroyHazardParts(false), because ResetPart
            // moves each part back to its cached position.
            CachePartsPosition();
            DestroyHazardParts(false);
            // RestoreHazard returns the hazard to this local pose after it has fallen.
            LocalPosition = MyTransform.localPosition;
            CacheRotation = MyTransform.localRotation;
            // On tracks where CheckTrackConfiguration is false, the hazard is disabled for the
            // rest of play.
            MyGameObject.SetActive(CheckTrackConfiguration());
        }

        protected void CachePartsPosition()
        {
            if (hazardParts != null)
            {
                for (int i = 0; i < hazardParts.Length; i++)
                {
                    hazardParts[i].CachePosition();
                }
            }
        }

        protected override void OnDestroy()
        {
            // References are released only if the object has not already been disposed. The base
            // cleanup always runs.
            if (!IsDisposed)
            {
                levelCache = null;
                hazardColliderGameObjectCache = null;
            }
            base.OnDestroy();
        }

        protected override void DestroyObject()
        {
            base.DestroyObject();
        }

        protected override void RespawnObject()
        {
            base.RespawnObject();
        }

        /// <summary>
        /// Unity calls this when the component is added or reset in the editor. It prepares a
        /// kinematic, gravity-free body and a trigger collider, and collects child parts.
        /// </summary>
        protected virtual void Reset()
        {
            gameObject.layer = Layers.Hazard;
            var rig = GetComponent<Rigidbody>();
            if (rig == null)
            {
                rig = MyGameObject.AddComponent<Rigidbody>();
            }
            if (rig != null && changeRigidbody)
            {
                rig.useGravity = false;
                rig.isKinematic = true;
            }

            HazardCollider = GetComponent<Collider>();
            if (HazardCollider == null)
            {
                HazardCollider = MyGameObject.AddComponent<BoxCollider>();
            }

            if (HazardCollider != null)
            {
                HazardCollider.isTrigger = true;
                // The stored vector is forward scaled by half the collider's world depth plus 2.
                // For example, depth 4 with forward (0,0,1) gives (0,0,4).
                RespawnPosition = MyTransform.forward * (HazardCollider.bounds.size.z / 2f + 2f);
            }

            hazardRenderer = GetComponent<Renderer>();
            hazardParts = GetComponentsInChildren<DestructablePartCache>();
        }

        //When the vehicle collides with the zone, send a crash message so scene and vehicle can destroy stuff
        protected virtual void OnTriggerEnter(Collider triggerCollider)
        {
            // Other trigger colliders are ignored, so only solid colliders count. Respawn-only or
            // already destroyed hazards send nothing.
            if (!triggerCollider.isTrigger && !IsRespawnOnly && !HazardDestroyed)
            {
                SendCrashMessage(triggerCollider);
            }
        }

        //When the vehicle collides with the zone, send a crash message so scene and vehicle can destroy stuff
        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (!IsRespawnOnly && !HazardDestroyed && collision != null && collision.contacts.Length > 0)
            {
                // Only the first contact's other collider is used to find the responder.
                SendCrashMessage(collision.contacts[0].otherCollider);
            }
        }

        protected virtual void SendCrashMessage(Collider triggerCollider)
        {
            GameObject responder = null;
            // A wheel hit resolves to the object of the wheel's attached rigidbody, so it counts
            // as a hit by the vehicle.
            if (triggerCollider is WheelCollider)
            {
                responder = triggerCollider.attachedRigidbody.gameObject;
            }
            else
            {
                responder = triggerCollider.gameObject;
            }
            // Objects without an IVehicleActionObject component are ignored.
            var crasher = responder.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
            if (crasher != null)
            {
                if (IsIndestructible)
                {
                    CrashTrigger.SendCrashMessage(crasher, CrashResponsible.Wall);
                }
                else
                {
                    // Remote vehicles do not explode the hazard here, but any other vehicle does,
                    // even when no crash is sent.
                    if (responder.layer != Layers.RemoteVehicle)
                    {
                        ExplodeHazard(crasher.MyRigidbody.velocity);
                    }

                    // Only the Player layer is crashed, and only when destroyVehicle is set. Other
                    // vehicles pass through the exploded hazard.
                    if (destroyVehicle && responder.layer == Layers.Player)
                    {
                        CrashTrigger.SendCrashMessage(crasher, CrashResponsible.Spikes);
                    }
                }
            }
        }

        /// <summary>
        /// Runs respawnTime after ExplodeHazard. Gravity is always switched off, but kinematic is
        /// restored only when changeRigidbody allows it, and the pose is restored only when a
        /// rigidbody exists.
        /// </summary>
        protected virtual void RestoreHazard()
        {
            HazardDestroyed = false;

            if (MyRigidbody != null)
            {
                if (changeRigidbody)
                {
                    MyRigidbody.isKinematic = true;
                }
                MyRigidbody.useGravity = false;
                MyTransform.localPosition = LocalPosition;
                MyTransform.localRotation = CacheRotation;
            }

            if (HazardCollider != null)
            {
                HazardCollider.enabled = true;
                if (hazardColliderGameObjectCache != null)
                {
                    hazardColliderGameObjectCache.layer = Layers.Hazard;
                }
            }

            //make the block visible
            if (hazardRenderer != null)
            {
                hazardRenderer.enabled = true;
            }

            // Parts are hidden, frozen and moved back to their cached positions before respawning.
            DestroyHazardParts(false);
            RespawnObject();
        }

        /// <summary>
        /// Editor context-menu command. It hides and freezes all parts, and makes the collider a
        /// trigger only for indestructible or respawn-only hazards.
        /// </summary>
        [ContextMenu("Restore Hazard")]
        protected virtual void DesignerRestore()
        {
            gameObject.layer = Layers.Hazard;
            if (hazardParts != null)
            {
                for (int i = 0; i < hazardParts.Length; i++)
                {
                    hazardParts[i].MyGameObject.layer = (int)LayerUsage.DestroyedNoPassThrough;
                    if (hazardParts[i].HasCollider)
                    {
                        hazardParts[i].MyCollider.enabled = false;
                        hazardParts[i].MyRigidbody.interpolation = RigidbodyInterpolation.None;
                        hazardParts[i].MyRigidbody.isKinematic = true;
                    }
                    if (hazardParts[i].HasRenderer)
                    {
                        hazardParts[i].MyRenderer.enabled = false;
                    }
                }
            }

            if (MyRigidbody != null && changeRigidbody)
            {
                MyRigidbody.isKinematic = true;
            }
            if (HazardCollider != null)
            {
                HazardCollider.isTrigger = (IsIndestructible || IsRespawnOnly);
            }
            RespawnObject();
        }


        //Explode Effects
        protected void ExplodeEffect()
        {
            if (HazardCollider != null)
            {
                HazardCollider.enabled = false;
            }
            DestroyHazardParts(true);
            if (hazardRenderer != null)
            {
                hazardRenderer.enabled = false;
            }
            DestroyObject();
        }

        protected void ResetPart(DestructablePartCache part)
        {
            if (part != null)
            {
                if (part.HasCollider)
                {
                    part.MyCollider.enabled = false;
                    part.MyRigidbody.interpolation = RigidbodyInterpolation.None;
                    part.MyRigidbody.isKinematic = true;
                }
                if (part.HasRenderer)
                {
                    part.MyRenderer.enabled = false;
                }
                part.RestoreChachedPosition();
            }
        }

        /// <summary>
        /// Only parts with both a collider and a renderer are shown and flung. Unparenting lets
        /// them move independently of the hazard.
        /// </summary>
        protected void DestroyPart(DestructablePartCache part)
        {
            if (part != null)
            {
                if (part.HasCollider && part.HasRenderer)
                {
                    part.MyRenderer.enabled = true;
                    part.MyRigidbody.interpolation = RigidbodyInterpolation.None;
                    part.MyRigidbody.isKinematic = false;
                    part.MyRigidbody.useGravity = true;
                    part.MyCollider.enabled = true;
                    part.MyTransform.parent = null;

                    var force = blastDirection;
                    if (force.y < 0)
                    {
                        force.y *= -1;
                    }
                    // The x force points outward on the side where the part sits; Mathf.Sign
                    // treats 0 as positive. Example: blastDirection (0.6,-0.8,0), part x -1,
                    // random values 3, 10, 25 give y 0.8→8, x -0.6-3=-3.6, z 0; times 50 gives
                    // (-180,400,0).
                    force.x = Mathf.Abs(force.x) * Mathf.Sign(part.MyTransform.localPosition.x);
                    force.x += Random.Range(1f, 5f) * Mathf.Sign(part.MyTransform.localPosition.x);
                    force.y *= Random.Range(5f, 15f);
                    force.z *= Random.Range(20f, 30f);
                    force *= 50;
                    part.MyRigidbody.AddForce(force);
                }
            }
        }

        /// <summary>
        /// With true, every part is flung; with false, every part is reset. A null array does
        /// nothing.
        /// </summary>
        protected void DestroyHazardParts(bool destroy)
        {
            if (hazardParts != null)
            {
                for (int i = 0; i < hazardParts.Length; i++)
                {
                    if (destroy)
                    {
                        DestroyPart(hazardParts[i]);
                    }
                    else
                    {
                        ResetPart(hazardParts[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no level cache can be resolved.
        /// </summary>
        protected virtual bool CheckTrackConfiguration()
        {
            var ret = true;
            if (LevelCache != null)
            {
                if (IsRespawnOnly)
                {
                    // Reduces to: no parts, or the track has hazards.
                    ret = hazardParts.Length == 0 || LevelCache.CurrentTrack.HasHazards && hazardParts.Length > 0;
                }
                else
                {
                    if (IsIndestructible && IgnoreHazardDetection)
                    {
                        // Indestructible hazards that ignore hazard detection follow the track's
                        // ramp setting instead of its hazard setting.
                        ret = LevelCache.CurrentTrack.HasRamps;
                    }
                    else
                    {
                        ret = LevelCache.CurrentTrack.HasHazards;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Subclasses override this to report another type; the default is Deadly.
        /// </summary>
        protected virtual HazardType CalculateHazardType()
        {
            return HazardType.Deadly;
        }
    }
}
