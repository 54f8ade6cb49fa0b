namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using System.Collections;
	using QuaraVio.ActionProcessing;
	using QuaraVio.Core;
	using QuaraVio.Core.Effects;
	using QuaraVio.Core.Interfaces;
	using QuaraVio.Core.PreAllocatedObjects;
	using QuaraVio.NitroChimpWTCore.Events;
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using QuaraVio.NitroChimpWTCore.Model;
	using UnityEngine;

	/// <summary>
	/// Logic for the bomb pickup, this will trigger a bomb after being collected that needs to stop any vehicle (or not) after a certain time or a if a vehicle hit's it.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Bomb Trigger")]
	public class BombTrigger : BasePickupTrigger, IVehiclePickupEffect, IVehiclePartEffect
	{
		private const float EXTRA_BOOST_STRENGTH = 30f;

		private const float BOMB_RADIUS_MAX = 5.5f;

		public const float EXPLOSION_RADIUS = 15f;

		[SerializeField]
		private SphereCollider bombCollider;

		private IVehicleActionObject bombOwner;

		[SerializeField]
		private MeshRenderer bombRenderer;

		[SerializeField]
		private VisualEffectBase bombVisualEffects;

		private IEffectController effectController;

		[SerializeField]
		private ParticleSystem ignitionParticles;

		[SerializeField]
		private ParticleSystem waveParticles;

		/// <summary>
		/// Bit mask of layers 9 and 13 (512 + 8192); it is not read anywhere in this class.
		/// </summary>
		private static readonly LayerMask BombsTargetsLayerCollider = (LayerMask)8704;

		[SerializeField]
		private Transform ignitionTransform;

		private float bombActivationTime = 0.3f;

		private bool isBombActive;

		private bool applyExtraBoost;

		private float bombLifePreExplodeTime = 9.6f;

		private float bombLifeTime = 10f;

		private Collider[] crashCollider = new Collider[30];

		private Transform visualEffectTransformCache;

		private GameObject gameSetupGameObject;
		/// <summary>
		/// Gets or sets the bomb pre allocated object.
		/// </summary>
		/// <value>The bomb pre allocated object.</value>
		public PreAllocatedObject BombPreAllocatedObject { get; set; }

		/// <summary>
		/// Gets the current effect controller, it will create one if needed.
		/// </summary>
		/// <value>The effect controller.</value>
		public IEffectController EffectController
		{
			get
			{
				if (effectController == null)
				{
					effectController = C2gs.Resolve<IEffectController>();
				}

				return effectController;
			}
		}

		/// <summary>
		/// Gets or sets the bomb owner.
		/// </summary>
		/// <value>The bomb owner.</value>
		public IVehicleActionObject BombOwner
		{
			get
			{
				return this.bombOwner;
			}

			set
			{
				this.bombOwner = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="BombTrigger"/> is emiting.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public override bool Emiting
		{
			get
			{
				return bombCollider != null && bombCollider.enabled;
			}
		}

		/// <summary>
		/// Gets the type of the pickup.
		/// </summary>
		/// <value>The type of the pickup.</value>
		public override PickupEffectType PickupType
		{
			get
			{
				return PickupEffectType.Bomb;
			}
		}

		/// <summary>
		/// The trigger sphere only grows once the bomb is armed; when it reaches BOMB_RADIUS_MAX it
		/// snaps back to 0.8 and grows again, so the reach pulses between 0.8 and 5.5.
		/// </summary>
		private void Update()
		{
			if (isBombActive)
			{
				if (bombCollider.radius == BOMB_RADIUS_MAX)
				{
					bombCollider.radius = 0.8f;
				}

				// Growth is 5 units per second, so one pulse from 0.8 to 5.5 takes about 0.94
				// seconds.
				bombCollider.radius = Mathf.MoveTowards(bombCollider.radius, BOMB_RADIUS_MAX, 5f * Time.deltaTime);
			}
		}

		/// <summary>
		/// Bomb explosion without applying boost to owner
		/// </summary>
		public override void ExplodeItem()
		{
			this.BombExplosion(true);
			base.ExplodeItem();
		}

		/// <summary>
		/// Base method to PlayEffect
		/// </summary>
		public override void PlayEffect()
		{
			// The order of calls matters: the bomb is placed, arms after 0.3 s, shows its
			// pre-explosion effect at 9.6 s and explodes at 10 s. A pending explosion is cancelled
			// first so a reused bomb never keeps an old timer.
			this.PlaceBomb();
			this.Invoke("ActivateBomb", bombActivationTime);
			this.CancelInvoke("BombExplosion");
			this.Invoke("BombExplosion", bombLifeTime);
			this.Invoke("BombPreExplotion", bombLifePreExplodeTime);
		}

		/// <summary>
		/// This method will be called when this action is executed to emit the effect using a vehicle as reference.
		/// </summary>
		/// <param name="vehicle">Vehicle to be used as reference.</param>
		public override void PlayEffect(IVehicleActionObject vehicle)
		{
			this.bombOwner = vehicle;
			Owner = vehicle;
			this.PlayEffect();
		}

		/// <summary>
		/// Stop the effect which means disable stuff and get ready for reuse
		/// </summary>
		public override void StopEffect(bool includeSound)
		{
			this.isBombActive = false;

			if (MyRigidbody != null)
			{
				MyRigidbody.isKinematic = true;
			}

			if (bombRenderer != null)
			{
				bombRenderer.enabled = true;
			}

			if (bombCollider != null)
			{
				bombCollider.enabled = false;
			}

			if (ignitionTransform != null)
			{
				ignitionTransform.parent = this.MyTransform;
			}

			this.MyTransform.localPosition = Vector3.zero;
			this.MyTransform.localRotation = Quaternion.identity;

			if (BombPreAllocatedObject != null)
			{
				MyTransform.parent = BombPreAllocatedObject.MyTransform;
				ClearScale();
				BombPreAllocatedObject.RecycleObject();
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			// Awake puts the bomb into its pooled idle state: the collider is off, the rigidbody
			// is kinematic and the renderer is on.
			this.StopEffect(true);
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.RecycleObjectImmediately);
			C2gs.EventAggregator.GetEvent<LeaveRaceEvent>().Subscribe(this.RecycleObjectImmediately);
		}

		/// <summary>
		/// This method will be called once a vehicle is hit.
		/// </summary>
		/// <param name="targetGameobject">The gameobject (vehicle) that hit the bomb</param>
		/// <param name="vehicle">The vehicle that hit the bomb, this can be <c>null</c></param>
		protected virtual void CrashVehicle(GameObject targetGameobject, IVehicleActionObject vehicle)
		{
			// Only objects on layer 9 can be crashed, and the caller is named only when a player
			// is involved on either side.
			if (vehicle != null && targetGameobject.layer == Layers.Vehicle)
			{
				// Credit for the crash goes to the bomb owner only when the owner or the victim is
				// a player.
				if (bombOwner != null && (bombOwner.IsPlayer || vehicle.IsPlayer))
				{
					CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Bomb, this.bombOwner);
				}
				else
				{
					CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Bomb);
				}
			}
		}

		/// <summary>
		/// Explode the hazard.
		/// </summary>
		/// <param name="hazard">Hazard.</param>
		protected virtual void ExplodeHazard(HazardCollisionTrigger hazard)
		{
			if (hazard != null)
			{
				hazard.ExplodeHazard(this.MyTransform.position);
			}
		}

		/// <summary>
		/// Ons the destroy.
		/// </summary>
		protected override void OnDestroy()
		{
			if (!IsDisposed)
			{
				this.bombRenderer = null;
				this.bombCollider = null;
				this.ignitionTransform = null;
			}

			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.RecycleObjectImmediately);
			C2gs.EventAggregator.GetEvent<LeaveRaceEvent>().Unsubscribe(this.RecycleObjectImmediately);

			base.OnDestroy();
		}

		private void ActivateBomb()
		{
			this.isBombActive = true;
		}

		private void BombExplosion()
		{
			// The owner gets a boost only if the bomb goes off within the 2 second window opened
			// in PlaceBomb.
			if (applyExtraBoost)
			{
				ApplyBoost(EXTRA_BOOST_STRENGTH);
			}

			BombExplosion(true);
		}

		/// <summary>
		/// Bombs the explosion.
		/// </summary>
		/// <param name="hasShockwave">If set to <c>true</c> it will evaluate nearby colliders to for damage.</param>
		private void BombExplosion(bool hasShockwave)
		{
			// All pending timers are cancelled so an early explosion from a hit cannot run a
			// second time when its scheduled time comes.
			this.CancelInvoke("BombExplosion");
			this.CancelInvoke("BombPreExplotion");
			this.CancelInvoke("ApplyExtraBoostCooldown");

			if (EffectController != null && bombCollider != null)
			{
				EffectController.ShowEffect("MissileExplosion", this.MyTransform.position);
			}

			if (hasShockwave)
			{
				this.EvaluateShockwave();
			}

			if (SoundFX != null)
			{
				SoundFX.PlayAllClips();
			}

			// StopEffect is always last, because it sends the object back to its pool.
			StopEffect(true);
		}

		private void BombPreExplotion()
		{
			if (bombVisualEffects != null)
			{
				bombVisualEffects.PlayEffect();
			}
		}

		/// <summary>
		/// Evaluates the collider.
		/// </summary>
		/// <param name="triggerCollider">Trigger collider.</param>
		/// <param name="triggerBombExplosion">If set to <c>true</c> trigger bomb explosion.</param>
		/// <param name="collisionPoint">Point where the bomb touched the collider.</param>
		private void EvaluateCollider(Collider triggerCollider, bool triggerBombExplosion, Vector3 collisionPoint)
		{
			if (Emiting)
			{
				var triggerGameObject = triggerCollider is WheelCollider ?
					triggerCollider.attachedRigidbody.gameObject :
					triggerCollider.gameObject;

				if (triggerGameObject.layer == Layers.Vehicle)
				{
					var obj = triggerGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
					int triggerInstanceId = obj != null ? obj.GetInstanceID() : -1;

					// A vehicle with the same instance id as IdVehicleActivatedEffect sets the
					// bomb off only once it is armed, so the bomb does not go off while it is
					// still leaving that vehicle. Any other vehicle sets it off at once.
					if (obj != null && (triggerInstanceId != IdVehicleActivatedEffect || (triggerInstanceId == IdVehicleActivatedEffect && isBombActive)))
					{
						if (triggerBombExplosion)
						{
							this.BombExplosion();
						}

						// Even when the vehicle is shielded, it still detonates the bomb; only the
						// crash is skipped.
						if (!obj.IsShielded)
						{
							this.CrashVehicle(triggerGameObject, obj);
						}
					}
				}
				else if (triggerGameObject.layer == Layers.Hazard)
				{
					var obj = triggerGameObject.GetComponent(typeof(HazardCollisionTrigger)) as HazardCollisionTrigger;

					// Mud hazards neither set off the bomb nor get exploded by it.
					if (obj != null && !(obj is MudCollisionTrigger))
					{
						if (triggerBombExplosion)
						{
							this.BombExplosion();
						}

						this.ExplodeHazard(obj);
					}
				}
				else if (triggerGameObject.layer == 15 || triggerGameObject.layer == 8)
				{
					MyRigidbody.isKinematic = true;

					if (collisionPoint != Vector3.zero)
					{
						MyTransform.position = collisionPoint + Vector3.up * (MyRigidbody.GetComponent<Collider>().bounds.size.y / 2);
					}

					if (bombVisualEffects != null)
					{
						bombVisualEffects.PlayIntro();
					}
				}
			}
		}

		/// <summary>
		/// Evaluates the shockwave.
		/// </summary>
		private void EvaluateShockwave()
		{
			// Bit mask of layers 9 and 14 (512 + 16384), the vehicle and shield layers handled
			// below.
			LayerMask shockwaveTargetsLayer = (LayerMask)16896;
			// A fresh buffer each time means any slot the query leaves unfilled is null, and the
			// loop below stops at the first null.
			crashCollider = new Collider[30];

			// At most 30 colliders are gathered; anything beyond that inside the 15 unit radius is
			// ignored.
			Physics.OverlapSphereNonAlloc(this.MyTransform.position, EXPLOSION_RADIUS, crashCollider, (int)shockwaveTargetsLayer);

			if (crashCollider != null)
			{
				GameObject targetObject = null;

				for (int i = 0; i < crashCollider.Length; i++)
				{
					if (this.crashCollider[i] == null)
					{
						break;
					}

					targetObject = this.crashCollider[i].gameObject;

					if (targetObject.layer == 14)
					{
						var shieldObj = targetObject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;

						if (shieldObj != null && shieldObj.Owner != this.bombOwner)
						{
							shieldObj.ExplodeItem();
							// The scan goes on after a rival shield explodes, so vehicles listed
							// after it in the buffer are still crashed by this blast.
							continue;
						}
					}
					else if (targetObject.layer == Layers.Vehicle)
					{
						var vehicleObj = targetObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;

						// The owner is never crashed by its own shockwave, and invulnerable
						// vehicles are skipped.
						if (vehicleObj != null && !vehicleObj.IsInvulnerable && vehicleObj != this.bombOwner)
						{
							this.CrashVehicle(vehicleObj.MyTransform.gameObject, vehicleObj);
						}
					}
				}
			}
		}

		/// <summary>
		/// Ons the collision enter.
		/// </summary>
		/// <param name="collision">Collision.</param>
		private void OnCollisionEnter(Collision collision)
		{
			if (collision != null && collision.contacts.Length > 0)
			{
				this.EvaluateCollider(collision.contacts[0].otherCollider, true, collision.contacts[0].point);
				waveParticles.Play();
			}
		}

		/// <summary>
		/// Raises the draw gizmos event to show the explosion.
		/// </summary>
		private void OnDrawGizmos()
		{
			if (this.bombCollider != null)
			{
				float radius = this.bombCollider.bounds.size.x;

				Gizmos.color = new Color(Color.white.r, Color.white.g, Color.white.b, .3f);
				Gizmos.DrawSphere(this.MyTransform.position, radius);
			}
		}

		private void OnTriggerEnter(Collider triggerCollider)
		{
			if (!triggerCollider.isTrigger)
			{
				// Trigger entries carry no contact point, so Vector3.zero is passed; that value is
				// only used by the layer 15/8 branch.
				this.EvaluateCollider(triggerCollider, true, Vector3.zero);
			}
		}

		/// <summary>
		/// Places the bomb.
		/// </summary>
		private void PlaceBomb()
		{
			if(ignitionTransform != null)
			{
				// The ignition effect is left behind at the drop point while the bomb itself is
				// moved under the GameSetup object.
				ignitionTransform.parent = MyTransform.parent;
			}

			if(ignitionParticles != null)
			{
				ignitionParticles.Play();
			}

			// The tag lookup runs only until a GameSetup object is found, and the result is then
			// kept.
			if(gameSetupGameObject == null)
			{
				gameSetupGameObject = GameObject.FindGameObjectWithTag("GameSetup");
			}

			if(gameSetupGameObject != null)
			{
				MyTransform.parent = gameSetupGameObject.transform;
			}

			MyTransform.localScale = Vector3.one;

			StartCoroutine("PlaceBombCor");

			applyExtraBoost = true;

			Invoke("ApplyExtraBoostCooldown", 2);
		}

		/// <summary>
		/// Places the bomb coroutine.
		/// </summary>
		/// <returns>Wait time</returns>
		public IEnumerator PlaceBombCor()
		{
			// The collider turns on and the rigidbody becomes dynamic 0.1 s after the drop.
			yield return new WaitForSeconds(.1f);

			if (this.MyRigidbody != null)
			{
				this.MyRigidbody.isKinematic = false;
				this.MyRigidbody.AddForce(-MyTransform.forward * 2 + -Vector3.up, ForceMode.Force);
			}

			if (bombCollider != null)
			{
				bombCollider.enabled = true;
			}
		}

		/// <summary>
		/// Clears the bomb scale.
		/// </summary>
		public void ClearScale()
		{
			if (bombVisualEffects != null)
			{
				if (visualEffectTransformCache == null)
				{
					visualEffectTransformCache = bombVisualEffects.GetComponent<Transform>();
				}

				visualEffectTransformCache.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Reset components values on editor
		/// </summary>
		private void Reset()
		{
			bombRenderer = GetComponentInChildren<MeshRenderer>();
			bombCollider = GetComponentInChildren<SphereCollider>();
			ignitionParticles = GetComponentInChildren<ParticleSystem>();

			if (ignitionParticles != null)
			{
				ignitionTransform = ignitionParticles.GetComponent<Transform>();
			}

			gameObject.layer = Layers.Projectile;
		}

		private void ApplyExtraBoostCooldown()
		{
			this.applyExtraBoost = false;
		}

		private void ApplyBoost(float boostStrength)
		{
			// This assumes BombOwner was set through PlayEffect(vehicle); ApplyBoost does not
			// check it for null.
			var crossGoundEvent = BombOwner.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();
			var crossGroundArgument = new CrossGroundBoostArgument();

			crossGroundArgument.Force = boostStrength;
			crossGroundArgument.ForceVector = BombOwner.SteeringDirection;

			crossGoundEvent.Publish(crossGroundArgument);
		}

		/// <summary>
		/// On a race restart or when leaving the race, the bomb is pooled without an explosion, and
		/// the pulse radius and wave particles are reset.
		/// </summary>
		private void RecycleObjectImmediately()
		{
			if (BombPreAllocatedObject != null)
			{
				this.CancelInvoke();
				this.StopCoroutine("PlaceBombCor");
				this.isBombActive = false;
				this.applyExtraBoost = false;
				bombCollider.enabled = false;
				MyTransform.parent = BombPreAllocatedObject.MyTransform;
				ClearScale();
				bombCollider.radius = 0.8f;
				waveParticles.Stop();
				BombPreAllocatedObject.RecycleObject();
			}
		}
	}
}
