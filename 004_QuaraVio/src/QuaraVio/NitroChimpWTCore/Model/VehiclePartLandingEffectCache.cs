namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Vehicle landing effect.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle landing effect cache")]
	public class VehiclePartLandingEffectCache : BaseBehaviour, IVehiclePartLandingEffect
	{
		/// <summary>
		/// The hard landing emitter.
		/// </summary>
		[SerializeField]
		private ParticleSystem hardLandingParticles;

		/// <summary>
		/// The soft landing emitter.
		/// </summary>
		[SerializeField]
		private ParticleEmitter softLandingEmitter;

		/// <summary>
		/// Optional particle system alternative to the legacy soft landing emitter; both fire when
		/// both are set.
		/// </summary>
		[SerializeField]
		private ParticleSystem softLandingParticles;

		/// <summary>
		/// Gets a value indicating whether emiting or not.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public bool Emiting
		{
			get
			{
				// Emitting if any of the three sources is active; the legacy emitter counts while
				// merely enabled.
				return (this.softLandingEmitter != null && this.softLandingEmitter.enabled) || (this.softLandingParticles != null && this.softLandingParticles.isPlaying) || (this.hardLandingParticles != null && this.hardLandingParticles.isPlaying);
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

		/// <param name="vehicle">Vehicle.</param>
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
		public void PlayEffect()
		{
			// The object must be active before particles play, since inactive particle systems do
			// not run.
			this.MyGameObject.SetActive(true);

			this.PlaySoftLanding();
		}

		/// <summary>
		/// Plaies the hard landing.
		/// </summary>
		public void PlayHardLanding()
		{
			// A hard landing is the soft landing plus the extra hard particles, so both layers
			// show.
			this.PlaySoftLanding();
			if (this.hardLandingParticles != null)
			{
				this.hardLandingParticles.Play();
			}
		}

		public void PlaySoftLanding()
		{
			this.MyGameObject.SetActive(true);

			if (this.softLandingEmitter != null)
			{
				this.softLandingEmitter.Emit();
			}

			if (this.softLandingParticles != null)
			{
				this.softLandingParticles.Play();
			}
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		/// <param name="includeSound">If set to <c>true</c> include sound.</param>
		public void StopEffect(bool includeSound)
		{
			// Deactivating the object cuts every landing particle at once, without fade; the sound
			// flag is unused.
			this.MyGameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			this.softLandingEmitter = null;
			this.hardLandingParticles = null;
			this.softLandingParticles = null;

			base.OnDestroy();
		}
	}
}
