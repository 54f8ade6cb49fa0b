/*
 * Shows an oil effect on a vehicle part through a particle system and an optional audio manager,
 * and hides the object after its particles die out. PlayEffect cancels any pending hide check,
 * clears both stop flags and turns emission on. StopEffect turns emission off and schedules
 * UpdateGameObjectToggle every 0.2 seconds, which deactivates the object and cancels itself once
 * no particle is left.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Audio;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Oil effect.
	/// </summary>
	public class VehiclePartOilEffect : BaseBehaviour, IVehiclePartOilEffect
	{
		/// <summary>
		/// When true, PlayEffect restarts a running particle system from empty instead of letting
		/// it continue.
		/// </summary>
		[SerializeField]
		private bool alwaysNew;

		private bool effectStopped;

		/// <summary>
		/// Set by the first hide check, not by StopEffect, so repeated StopEffect calls within the
		/// first 0.2 seconds still pass its guard.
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
				// Reports whether emission is on, not whether particles remain: right after
				// StopEffect it is false while old particles are still fading.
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
			// Cancelling first stops a hide check left over from an earlier StopEffect from
			// deactivating the object this call activates.
			this.CancelInvoke("UpdateGameObjectToggle");
			this.EffectStopped = false;
			this.InvokedStopEffect = false;

			this.MyGameObject.SetActive(true);

			if (this.localParticleSystem != null)
			{
				// Example: with alwaysNew true and the system playing, it is stopped, cleared and
				// has emission disabled, and the checks below play it again with emission on; with
				// alwaysNew false a running system keeps its particles.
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
				// A missing particle system counts as finished, so the first check hides the
				// object.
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
