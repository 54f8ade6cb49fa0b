namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Audio;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Overtake effect: particles plus sound, hidden immediately on stop.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle overtake effect cache")]
	public class VehiclePartOvertakeEffectCache : BaseBehaviour, IVehiclePartOvertakeEffect
	{
		/// <summary>
		/// The local particle system.
		/// </summary>
		[SerializeField]
		private ParticleSystem localParticleSystem;

		/// <summary>
		/// The sound effect.
		/// </summary>
		[SerializeField]
		private AudioManager soundFX;

		/// <summary>
		/// Only written by the deferred toggle, which nothing in this class schedules.
		/// </summary>
		public bool InvokedStopEffect
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a value indicating whether emiting or not.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public virtual bool Emiting
		{
			get
			{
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

		protected bool EffectStopped
		{
			get;
			set;
		}

		public virtual void PlayEffect(IVehicleActionObject vehicle)
		{
			if (vehicle != null)
			{
				this.VehicleActivatedEffect = vehicle;
				this.PlayEffect();
			}
		}

		/// <summary>
		/// Plays the effect.
		/// </summary>
		public virtual void PlayEffect()
		{
			this.EffectStopped = false;

			this.MyGameObject.SetActive(true);

			if (this.localParticleSystem != null)
			{
				// A running system is always restarted here, unlike the oil effect where this
				// depends on alwaysNew.
				if (this.localParticleSystem.isPlaying)
				{
					this.localParticleSystem.Stop();
					this.localParticleSystem.Clear();
				}

				// Emission is switched off then back on below, so every play starts from a fresh
				// emission state.
				if (this.localParticleSystem.enableEmission)
				{
					this.localParticleSystem.enableEmission = false;
				}

				if (!this.localParticleSystem.isPlaying)
				{
					this.localParticleSystem.Play();
				}

				if (!this.localParticleSystem.enableEmission)
				{
					this.localParticleSystem.enableEmission = true;
				}
			}

			if (this.SoundFX != null)
			{
				this.SoundFX.PlayAllClips();
			}
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		/// <param name="includeSound">If set to <c>true</c> include sound.</param>
		public virtual void StopEffect(bool includeSound)
		{
			// Guard makes repeated stops cheap; a play clears it.
			if (!this.EffectStopped)
			{				
				if (this.localParticleSystem != null)
				{
					if (!this.localParticleSystem.isPlaying)
					{
						this.localParticleSystem.Play();
					}

					// Disable particle emission so that the last emmitted ones quickly fade out
					if (this.localParticleSystem.enableEmission)
					{
						this.localParticleSystem.enableEmission = false;
					}
				}
				
				if (this.SoundFX != null)
				{
					if (includeSound)
					{
						this.SoundFX.StopAllClips();
					}
				}

				// Deactivates right away, so particles vanish without the fade the emission step
				// would allow.
				this.MyGameObject.SetActive(false);

				this.EffectStopped = true;
			}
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
				if (this.localParticleSystem == null || (this.localParticleSystem != null && this.localParticleSystem.particleCount <= 0))
				{
					this.MyGameObject.SetActive(false);
					this.EffectStopped = true;
				}
			}
		}
	}
}
