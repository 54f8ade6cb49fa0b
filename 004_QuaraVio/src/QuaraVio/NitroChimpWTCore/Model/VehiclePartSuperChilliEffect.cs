/*
 * Runs a super chilli particle effect with an optional audio manager on a vehicle part and
 * deactivates the object once the particles are gone. PlayEffect reactivates the object, resets
 * the stopped and invoked flags and enables emission. StopEffect disables emission and starts
 * UpdateGameObjectToggle, which polls every 0.2 seconds until the particle count reaches zero,
 * then hides the object and cancels itself.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Audio;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	public class VehiclePartSuperChilliEffect : BaseBehaviour, IVehicleSuperChilliEffect
	{
		/// <summary>
		/// If set, calling PlayEffect while the system is playing discards its particles and starts
		/// it fresh.
		/// </summary>
		[SerializeField]
		private bool alwaysNew;

		/// <summary>
		/// True after the repeating check has hidden the object; reset by PlayEffect.
		/// </summary>
		private bool effectStopped;

		/// <summary>
		/// Becomes true on the repeating check's first tick; from then until PlayEffect, StopEffect
		/// returns without doing anything.
		/// </summary>
		private bool invokedStopEffect;

		[SerializeField]
		private ParticleSystem localParticleSystem;

		[SerializeField]
		private AudioManager soundFX;

		public bool AlwaysNew
		{
			get
			{
				return this.alwaysNew;
			}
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
			get
			{
				return this.effectStopped;
			}
			set
			{
				this.effectStopped = value;
			}
		}

		protected bool InvokedStopEffect
		{
			get
			{
				return this.invokedStopEffect;
			}
			set
			{
				this.invokedStopEffect = value;
			}
		}

		/// <summary>
		/// Plays the effect.
		/// </summary>
		/// <param name="vehicle">Vehicle.</param>
		public virtual void PlayEffect(IVehicleActionObject vehicle)
		{
			if (vehicle != null)
			{
				this.VehicleActivatedEffect = vehicle;
				this.PlayEffect();
			}
		}

		public virtual void PlayEffect()
		{
			// Removes any check still pending from an earlier stop, which would otherwise hide the
			// object right after it is shown.
			this.CancelInvoke("UpdateGameObjectToggle");
			this.EffectStopped = false;
			this.InvokedStopEffect = false;

			this.MyGameObject.SetActive(true);

			if (this.localParticleSystem != null)
			{
				// With alwaysNew false a playing system is left as it is and only has emission
				// re-enabled below.
				if (this.localParticleSystem.isPlaying && this.alwaysNew)
				{
					this.localParticleSystem.Stop();
					this.localParticleSystem.Clear();
				}

				if (this.localParticleSystem.enableEmission && this.alwaysNew)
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
			if (!this.EffectStopped && !this.InvokedStopEffect)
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

				if (!this.InvokedStopEffect)
				{
					// Example: a stop at time t runs the check at t+0.2, t+0.4 and so on until
					// particleCount is 0.
					this.InvokeRepeating("UpdateGameObjectToggle", 0.2f, 0.2f);
				}

				if (this.SoundFX != null)
				{
					if (includeSound)
					{
						this.SoundFX.StopAllClips();
					}
				}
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
				// Without a particle system there is nothing to wait for, and the object hides on
				// the first tick.
				if (this.localParticleSystem == null || (this.localParticleSystem != null && this.localParticleSystem.particleCount <= 0))
				{
					this.MyGameObject.SetActive(false);
					this.EffectStopped = true;

					this.CancelInvoke("UpdateGameObjectToggle");
				}
			}
		}
	}
}
