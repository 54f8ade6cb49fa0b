namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using UnityEngine;

	/// <summary>
	/// Responsible for giving a boost to a vehicle once it collides with it
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Boost trigger")]
	public class BoostTrigger : BaseBehaviour
	{
		/// <summary>
		/// The boost force applied to the vehicle that crosses this trigger.
		/// </summary>
		[SerializeField]
		private float boostForce = 50.0f;

		/// <summary>
		/// The turbo time is the max duration time of the boost.
		/// </summary>
		[SerializeField]
		private float turboTime = 2.0f;

		/// <summary>
		/// The ingonore ai balance : if set to <c>true</c> won't be affected by the player and AI balance test.
		/// </summary>
		[SerializeField]
		private bool ingonoreAIBalance = false;

		private ILevelLoaderCache levelCache;

		/// <summary>
		/// Gets the level cache.
		/// </summary>
		/// <value>The level cache.</value>
		protected ILevelLoaderCache LevelCache
		{
			get
			{
				// Resolution is attempted only while it fails, and the check avoids resolving a
				// service that is not registered.
				if (levelCache == null && C2gs.CanResolve<ILevelLoaderCache>())
				{
					levelCache = C2gs.Resolve<ILevelLoaderCache>();
				}

				return levelCache;
			}
		}

		/// <summary>
		/// Ons the trigger enter.
		/// </summary>
		/// <param name="triggerCollider">Trigger collider.</param>
		private void OnTriggerEnter(Collider triggerCollider)
		{
			if (triggerCollider.isTrigger == false)
			{
				BoostTriggerParams parameters = new BoostTriggerParams();

				parameters.strength = this.boostForce;
				parameters.ignoreRubberbanding = this.ingonoreAIBalance;
				parameters.boostDirection = MyTransform.forward;

				// SetBoost is sent to whatever collider entered, whether or not it handles it. The
				// SetBoost in this class takes a vehicle, not these parameters.
				triggerCollider.SendMessage("SetBoost", parameters, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// The pad stays active only when the current track has boosts turned on. With no level
			// cache it is always turned off.
			MyGameObject.SetActive(CheckTrackConfiguration());
		}

		/// <summary>
		/// Reset components values on editor
		/// </summary>
		protected virtual void Reset()
		{
			gameObject.layer = 16;

			Collider currentCollider = GetComponent<Collider>();

			if (currentCollider == null)
			{
				currentCollider = MyGameObject.AddComponent<BoxCollider>();
			}

			if (currentCollider != null)
			{
				currentCollider.isTrigger = true;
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

		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
				levelCache = null;
			}

			base.OnDestroy();
		}

		/// <summary>
		/// This method will be called when this trigger colides with a vehicle
		/// </summary>
		/// <param name="vehicle">Vehicle that crossed the trigger.</param>
		private void SetBoost(IVehicleActionObject vehicle)
		{
			if (vehicle != null)
			{
				// The absorption factor is fixed at 1, so the published force is always equal to
				// boostForce.
				float boostAbsorbation = 1.0f;

				float forceToApply = boostForce * boostAbsorbation;
				
				var crossGroundEvent = vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();
				var crossGroundArgument = new CrossGroundBoostArgument();

				crossGroundArgument.Force = forceToApply;
				crossGroundArgument.ForceVector = MyTransform.forward;

				crossGroundEvent.Publish(crossGroundArgument);
			}
		}

		/// <summary>
		/// Checks the track configuration file to see if we have any boost enabled
		/// </summary>
		/// <returns><c>true</c>, if track configuration was checked, <c>false</c> otherwise.</returns>
		private bool CheckTrackConfiguration()
		{
			return LevelCache != null && LevelCache.CurrentTrack != null && LevelCache.CurrentTrack.HasBoost;
		}

		public class BoostTriggerParams
		{
			public float strength;
			public bool ignoreRubberbanding;
			public Vector3 boostDirection;
		}
	}
}
