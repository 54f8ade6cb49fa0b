using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    /// <summary>
    /// Character crash action for ragdolling on crashing.
    /// </summary>
    public class CharacterCrashAction : EntityActionFrameTimeAction<IAnimationWithRagdollEntity>
    {
        /// <summary>
        /// The <see cref="Transform"/> for crash parent, store the crash object.
        /// </summary>
        private Transform crashParent;

        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterCrashAction"/> class.
        /// </summary>
        public CharacterCrashAction()
        {
        }

        /// <summary>
        /// Gets a value indicating whether is disposable.
        /// </summary>
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Gets or sets the value of the crash dispatcher event aggregator.
        /// </summary>
        public IEventAggregator CrashDispatcherEventAggregator { get; set; }

        /// <summary>
        /// Load elements.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/> flag true if loaded.
        /// </returns>
        public override bool LoadElements()
        {
            // Loading depends only on the aggregator being set, and the level root lookup below
            // does not affect the result.
            var entityLoaded = CrashDispatcherEventAggregator != null;
            if (entityLoaded)
            {
                CrashDispatcherEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(VehicleCrashed);
                CrashDispatcherEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);

                //force deactivate ragdoll
                ActivateRagdoll(false);

                // The pose is cached after the ragdoll is turned off, so a restore returns to the
                // animated starting position.
                EntityTarget.Ragdoll.CachePosition();

                //Get the root of the level for moving the crashed object there. Not all levels will have a root, so the crashed object is moved to the scene root by default.
                GameObject root = GameObject.FindGameObjectWithTag("LevelRoot");

                // When no tagged root is found, crashParent stays null and crashed riders are
                // unparented to the scene root.
                if (root)
                {
                    crashParent = root.GetComponent<Transform>();
                }
                else
                {
                    C2gs.LogError("Level root not in scene");
                }
            }

            return entityLoaded && base.LoadElements();
        }

        /// <summary>
        /// Dispose Action.
        /// </summary>
        public override void Dispose()
        {
            if (!this.Disposed && CrashDispatcherEventAggregator != null)
            {
                CrashDispatcherEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(VehicleCrashed);
                CrashDispatcherEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);
            }

            base.Dispose();
        }

        /// <summary>
        /// The <see cref="ExecuteFrameUpdate"/>.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
        }

        /// <summary>
        /// Apply ragdoll effect if the player character is visible.
        /// </summary>
        /// <param name="crashDetail">Crash information.</param>
        private void VehicleCrashed(CrashDetail crashDetail)
        {
            // The rider is detached from the vehicle on every crash, even when it is not visible
            // and the ragdoll stays off.
            if (crashParent != null)
            {
                EntityTarget.Ragdoll.MyTransform.parent = crashParent;
            }
            else
            {
                EntityTarget.Ragdoll.MyTransform.parent = null;
            }

            // Only the first renderer's visibility decides whether the ragdoll is activated and
            // the crash message is broadcast.
            if (EntityTarget.Ragdoll.RagdollRenderes != null && EntityTarget.Ragdoll.RagdollRenderes.Length > 0 && EntityTarget.Ragdoll.RagdollRenderes[0].isVisible)
            {
                ActivateRagdoll(true);
                EntityTarget.MyTransform.BroadcastMessage("VehicleCrashed", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Activate ragdoll physics on player character.
        /// </summary>
        /// <param name="ragdollActive">Param set true or false if ragdoll is active.</param>
        private void ActivateRagdoll(bool ragdollActive)
        {
            EntityTarget.Ragdoll.ActivateRagdoll(ragdollActive);
            // The animator is turned off while the ragdoll is active, otherwise it would override
            // the physics-driven bones.
            EntityTarget.AnimationController.enabled = !ragdollActive;

            if (ragdollActive)
            {
                //Apply forces for every rigidbody on ragdoll created.
                for (int j = 0; j < EntityTarget.Ragdoll.RagdollRigidbodies.Length; j++)
                {
                    // Each rigidbody gets an upward push of 1000 plus a random vector up to 3000
                    // long, so a body can end up with a downward net force.
                    ApplyForceToRagdollRandom(EntityTarget.Ragdoll.RagdollRigidbodies[j], Vector3.up * 1000, 3000);
                }
            }
        }

        /// <summary>
        /// Apply random force on ragdoll generated on player character.
        /// </summary>
        /// <param name="rigidbodyRagdoll">Rigidbody to apply force.</param>
        private void ApplyForceToRagdollRandom(Rigidbody rigidbodyRagdoll)
        {
            ApplyForceToRagdollRandom(rigidbodyRagdoll, Vector3.up + Vector3.right, 4000);
        }

        /// <summary>
        /// Apply random force on ragdoll generated on player character.
        /// </summary>
        /// <param name="rigidbodyRagdoll">Rigidbody to apply force.</param>
        /// <param name="force">Base force applied.</param>
        /// <param name="randomMagnitude">Magnitude of the random force added.</param>
        private void ApplyForceToRagdollRandom(Rigidbody rigidbodyRagdoll, Vector3 force, float randomMagnitude)
        {
            if (rigidbodyRagdoll != null && !rigidbodyRagdoll.isKinematic)
            {
                // Velocity is cleared first, so the launch does not depend on how fast the vehicle
                // was moving.
                rigidbodyRagdoll.velocity = Vector3.zero;
                rigidbodyRagdoll.AddForce(force + (Random.insideUnitSphere * randomMagnitude));
            }
        }

        /// <summary>
        /// Return to non ragdoll state on player character.
        /// </summary>
        /// <param name="isInvincible">Determine if is invincible after restored.</param>
        private void RestoreVehicle(bool isInvincible)
        {
            ActivateRagdoll(false);
            // The animator is turned back on before the cached pose is restored and the restore
            // message is sent.
            EntityTarget.Ragdoll.RestoreChachedPosition();
            EntityTarget.MyTransform.BroadcastMessage("VehicleRestored", SendMessageOptions.DontRequireReceiver);
        }
    }
}
