/*
 * Drives turning particle effects for a vehicle part: a back system and a front-wheel system, each
 * started and stopped separately, while the whole object eases toward a requested angle about its
 * local forward axis. Awake switches emission off on both systems, so nothing emits before a
 * PlayFrontEffect or PlayBackEffect call. Those calls activate the object, start their system if
 * it is idle and enable emission; the matching Stop calls only disable emission. RotateEffects
 * stores a target angle that Update approaches each frame.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Audio;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Vehicle turning effect.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle turning effect cache")]
	public class VehiclePartTurningEffectCache : BaseBehaviour, IVehiclePartTurningEffect
	{
		/// <summary>
		/// Wheel effect turn to side speed.
		/// </summary>
		private const float DIRT_EFFECT_CHANGE_SIDE_SPEED = 25.0f;
		
		/// <summary>
		/// The desired rotation angle.
		/// </summary>
		private float desiredRotationAngle;

		/// <summary>
		/// The local particle system.
		/// </summary>
		[SerializeField]
		private ParticleSystem localParticleSystem;

		/// <summary>
		/// The dirt effect front.
		/// </summary>
		[SerializeField]
		private ParticleSystem frontWheelEffect;

		/// <summary>
		/// The sound effect.
		/// </summary>
		[SerializeField]
		private AudioManager soundFX;

		/// <summary>
		/// The public setter lets callers replace the back system after Awake, so a replacement
		/// keeps whatever emission state it arrives with.
		/// </summary>
		public ParticleSystem LocalParticleSystem
		{
			get
			{
				return this.localParticleSystem;
			}

			set
			{
				this.localParticleSystem = value;
			}
		}

		public ParticleSystem FrontWheelEffect
		{
			get
			{
				return this.frontWheelEffect;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance emiting.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public virtual bool Emiting
		{
			get
			{
				// Only the back system counts; front-wheel emission does not affect this value.
				return this.localParticleSystem != null && this.localParticleSystem.enableEmission;
			}
		}

		public AudioManager SoundFX
		{
			get
			{
				return this.soundFX;
			}
			set
			{
				this.soundFX = value;
			}
		}

		/// <summary>
		/// Vehicle which triggered the effect.
		/// </summary>
		/// <value>The vehicle activated effect.</value>
		public IVehicleActionObject VehicleActivatedEffect
		{
			get;
			protected set;
		}

		public bool InvokedStopEffect
		{
			get;
			set;
		}

		protected bool EffectStopped
		{
			get;
			set;
		}

		protected override void Awake()
		{
			base.Awake();

			if (this.localParticleSystem != null)
			{
				this.localParticleSystem.enableEmission = false;
			}

			if (this.frontWheelEffect != null)
			{
				this.frontWheelEffect.enableEmission = false;
			}
		}

		public virtual void PlayEffect(IVehicleActionObject vehicle)
		{

		}

		public virtual void PlayEffect()
		{

		}

		public void PlayFrontEffect()
		{
			// With no front system assigned the call does nothing: the object is not activated and
			// EffectStopped is unchanged.
			if (this.frontWheelEffect != null)
			{
				this.EffectStopped = false;
				this.MyGameObject.SetActive(true);
				if (!this.frontWheelEffect.isPlaying)
				{
					this.frontWheelEffect.Play();
				}

				// Emission is set after Play on every call, so a system left playing with emission
				// off by StopFrontEffect emits again.
				this.frontWheelEffect.enableEmission = true;
			}
		}

		public void PlayBackEffect()
		{
			if (this.localParticleSystem != null)
			{
				this.EffectStopped = false;
				this.MyGameObject.SetActive(true);
				if (!this.localParticleSystem.isPlaying)
				{
					this.localParticleSystem.Play();
				}

				this.localParticleSystem.enableEmission = true;
			}
		}

		public void StopFrontEffect()
		{
			if (this.frontWheelEffect != null)
			{
				// Leaves the system playing and the object active, so particles already emitted
				// finish their lifetime.
				if (this.frontWheelEffect.enableEmission)
				{
					this.frontWheelEffect.enableEmission = false;
				}
			}
		}

		public void StopBackEffect()
		{
			if (this.localParticleSystem != null)
			{
				// Disable particle emission so that the last emmitted ones quickly fade out
				if (this.localParticleSystem.enableEmission)
				{
					this.localParticleSystem.enableEmission = false;
				}
			}	
		}

		public virtual void StopEffect(bool includeSound)
		{
			
		}

		protected virtual void Reset()
		{
			this.localParticleSystem = this.GetComponent<ParticleSystem>();
		}

		private void UpdateGameObjectToggle()
		{
			this.InvokedStopEffect = true;

			if (!this.EffectStopped)
			{
			}
		}

		/// <summary>
		/// Stores only the target; the transform turns toward it over later frames in Update.
		/// </summary>
		public void RotateEffects(float angle)
		{
			this.desiredRotationAngle = angle;
		}

		private void Update()
		{
			Quaternion rotTo = Quaternion.AngleAxis(this.desiredRotationAngle, Vector3.forward);
			// The Slerp fraction is 25 × deltaTime: at 60 fps that is about 0.42 per frame, so the
			// gap shrinks fast; at 40 fps or lower the fraction reaches 1 and the rotation snaps
			// to the target.
			this.MyTransform.localRotation = Quaternion.Slerp(this.MyTransform.localRotation, rotTo, VehiclePartTurningEffectCache.DIRT_EFFECT_CHANGE_SIDE_SPEED * Time.deltaTime);
		}
	}
}
