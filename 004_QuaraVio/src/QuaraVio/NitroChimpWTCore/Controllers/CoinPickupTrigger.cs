/*
 * A coin pickup that follows the same take, hide and respawn cycle as the boost pickup. When a
 * vehicle takes it, it sends "CoinItemPickedUp" with itself, so the receiver can read CoinsToAward
 * and ExtraBoostToAward. Hiding also plays its optional audio clips and schedules RespawnObject
 * after respawnTime. Respawning turns the collider back on and resets the scale to one.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    using QuaraVio.Core;
    using QuaraVio.Core.Audio;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using UnityEngine;

    public class CoinPickupTrigger : TrackObjectBaseTrigger
    {
        private const int POINTS_TO_AWARD = 1;

        /// <summary>
        /// These public fields are set in the Inspector, and the read-only properties below expose
        /// them.
        /// </summary>
        public int coinsToAward = 1;

        public float extraBoostToAward = 0f;

        public AudioManager audioManager;

        private Collider myCollider;

        private IVehicleActionObject vehicle;

        public int CoinsToAward
        {
            get
            {
                return this.coinsToAward;
            }
        }

        public float ExtraBoostToAward
        {
            get
            {
                return this.extraBoostToAward;
            }
        }

        protected override void Start()
        {
            base.Start();
            this.myCollider = base.GetComponent<Collider>();
        }

        protected override void OnDestroy()
        {
            if (!this.IsDisposed)
            {
                this.myCollider = null;
                this.vehicle = null;
                // Stops a pending respawn from running on an object that is being torn down.
                base.CancelInvoke("RespawnObject");
            }
            base.OnDestroy();
        }

        protected override void RespawnObject()
        {
            if (this.myCollider != null)
            {
                this.myCollider.enabled = true;
                this.myCollider.isTrigger = true;
                // The scale reset sits inside the collider check, so it runs only when a collider
                // was cached in Start.
                base.MyTransform.localScale = Vector3.one;
            }
            base.RespawnObject();
        }

        protected override void DestroyObject()
        {
            if (this.myCollider != null)
            {
                this.myCollider.enabled = false;
                // A disabled, non-trigger collider means the coin cannot be taken again until
                // RespawnObject restores both flags.
                this.myCollider.isTrigger = false;
            }
            base.DestroyObject();
            if (this.audioManager != null)
            {
                // Audio is optional. It is played after the base hide runs.
                this.audioManager.PlayAllClips();
            }
            base.Invoke("RespawnObject", this.respawnTime);
        }

        private void Reset()
        {
            // Layer 16 matches the layer given to the boost pickup and boost trigger.
            this.MyGameObject.layer = 16;
            Collider collider = base.GetComponent<Collider>();
            if (collider == null)
            {
                collider = this.MyGameObject.AddComponent<BoxCollider>();
            }
            if (collider != null)
            {
                collider.isTrigger = true;
            }
            Rigidbody rigidbody = base.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = this.MyGameObject.AddComponent<Rigidbody>();
            }
            // A kinematic rigidbody without gravity keeps the coin in place while still letting
            // Unity deliver trigger events.
            if (rigidbody != null)
            {
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            // A null collider, before Start, passes this check.
            if (!collider.isTrigger && (this.myCollider == null || this.myCollider.enabled))
            {
                // Wheel colliders are resolved to their rigidbody's object, so the message reaches
                // the vehicle root.
                GameObject gameObject = collider is WheelCollider ? collider.attachedRigidbody.gameObject : collider.gameObject;
                if (gameObject.layer == Layers.Vehicle || gameObject.layer == 14 || gameObject.layer == Layers.RemoteVehicle)
                {
                    // Unity logs an error if nothing on the target has a CoinItemPickedUp method.
                    gameObject.SendMessage("CoinItemPickedUp", this);
                    this.DestroyObject();
                }
            }
        }
    }
}
