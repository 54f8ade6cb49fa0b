/*
 * A track pickup that reacts when a solid collider from one of three layers enters it: it sends
 * "BoostItemPickedUp" with itself as the argument to that object, hides itself through
 * DestroyObject, and comes back after respawnTime through a scheduled RespawnObject. The two
 * collider flags are the pickup's state. Enabled plus trigger means it can be taken. Disabled and
 * non-trigger means it is waiting to respawn.
 */
namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using UnityEngine;

	[AddComponentMenu("NitroChimpWT/Logic/Boost Pickup Trigger")]
	public class BoostPickupTrigger : TrackObjectBaseTrigger
	{
		private const int POINTS_TO_AWARD = 1;

		[SerializeField]
		private float turboTimeAdd = 0.5f;

		private Collider myCollider;

		private IVehicleActionObject vehicle;

		public float TurboTimeAdd
		{
			get { return this.turboTimeAdd; }
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// Until Start runs, myCollider is null, and OnTriggerEnter treats a null collider as
			// available.
			this.myCollider = this.GetComponent<Collider>();
		}

		/// <summary>
		/// Ons the destroy.
		/// </summary>
		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
				this.myCollider = null;
				this.vehicle = null;

				// Cancels the respawn that DestroyObject scheduled, so it cannot fire after
				// teardown.
				this.CancelInvoke("RespawnObject");
			}

			base.OnDestroy();
		}

		/// <summary>
		/// Responsible for reappearing the new state of the running object
		/// </summary>
		protected override void RespawnObject()
		{
			if (this.myCollider != null)
			{
				this.myCollider.enabled = true;
				// Both flags are restored together. Enabled without the trigger flag would make
				// the pickup a solid obstacle.
				this.myCollider.isTrigger = true;
			}

			base.RespawnObject();
		}

		/// <summary>
		/// Responsible for setting the new state of the running object
		/// </summary>
		protected override void DestroyObject()
		{
			if (this.myCollider != null)
			{
				this.myCollider.enabled = false;
				this.myCollider.isTrigger = false;
			}

			base.DestroyObject();

			// The string must match the method name, because Invoke finds RespawnObject by name.
			this.Invoke("RespawnObject", respawnTime);
		}

		/// <summary>
		/// Reset components values on editor
		/// </summary>
		private void Reset()
		{
			this.MyGameObject.layer = 16;

			Collider myCollider = GetComponent<Collider>();

			if (myCollider == null)
			{
				myCollider = MyGameObject.AddComponent<BoxCollider>();
			}

			if (myCollider != null)
			{
				myCollider.isTrigger = true;
			}

			Rigidbody currentRigidbody = GetComponent<Rigidbody>();

			if (currentRigidbody == null)
			{
				currentRigidbody = MyGameObject.AddComponent<Rigidbody>();
			}

			if (currentRigidbody != null)
			{
				currentRigidbody.useGravity = false;
				currentRigidbody.isKinematic = true;
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			// The enabled check ignores contacts while the pickup is hidden.
			if (!collider.isTrigger && (this.myCollider == null || this.myCollider.enabled))
			{
				// A wheel collider belongs to the vehicle's rigidbody object, so the root is
				// reached through attachedRigidbody.
				GameObject triggerObject = collider is WheelCollider ?
					collider.attachedRigidbody.gameObject :
					collider.gameObject;

				if(triggerObject.layer == Layers.Vehicle || triggerObject.layer == 14 || triggerObject.layer == Layers.RemoteVehicle)
				{
					// With the default options, Unity logs an error if no component on the object
					// has a BoostItemPickedUp method.
					triggerObject.SendMessage("BoostItemPickedUp", this);
					DestroyObject();
				}
			}
		}
	}
}
