namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Audio;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Boost trail effect: a trail renderer plus sound, shown and hidden with the object.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle trial effect cache")]
	public class VehiclePartTrailEffectCache : BaseBehaviour, IVehiclePartEffectBoost
	{
		/// <summary>
		/// Determines whether an existing running effect should be discontinued before a new one is started.
		/// </summary>
		[SerializeField]
		private bool alwaysNew; 

		/// <summary>
		/// Player vehicles are exclusive. If player is in the boost, opposite to normal, other vehicles in the vicinity can activate their boost.
		/// When player is out of the boost both player and others will have the ability to support the boost.
		/// </summary>
		[SerializeField]
		private bool playerExclusive;

		/// <summary>
		/// The effect stopped.
		/// </summary>
		private bool effectStopped;

		/// <summary>
		/// The local trail renderer.
		/// </summary>
		[SerializeField]
		private TrailRenderer localTrailRenderer;

		/// <summary>
		/// The sound effect.
		/// </summary>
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
		/// Read by callers only; this class does not act on the value itself.
		/// </summary>
		public bool PlayerExclusive
		{
			get
			{
				return this.playerExclusive;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="QuaraVio.NitroChimpWTCore.Model.VehiclePartTrailEffectCache"/> emiting.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public bool Emiting
		{
			get
			{
				return this.localTrailRenderer != null && this.localTrailRenderer.enabled;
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
		/// Starts effect visibility.
		/// </summary>
		public void PlayEffect()
		{
			// Activate before enabling the trail so it renders this frame.
			this.MyGameObject.SetActive(true);

			this.effectStopped = false;

			// Assumes a trail renderer is assigned; a null reference throws here and in stop.
			if (!this.localTrailRenderer.enabled)
			{
				this.localTrailRenderer.enabled = true;
			}

			if (this.SoundFX != null)
			{
				this.SoundFX.PlayAllClips();
			}
		}

		/// <summary>
		/// Stops visability of the effect.
		/// </summary>
		/// <param name="includeSound">If set to <c>true</c> sound effect is also stopped.</param>
		public void StopEffect(bool includeSound)
		{
			// Repeated stops do nothing until a play clears the flag.
			if (!this.effectStopped)
			{
				if (this.localTrailRenderer.enabled)
				{
					this.localTrailRenderer.enabled  = false;
				}

				if (this.SoundFX != null)
				{
					if (includeSound)
					{
						this.SoundFX.StopAllClips();
					}
				}

				// Hiding the object drops the trail at once rather than letting it fade.
				this.MyGameObject.SetActive(false);

				this.effectStopped = true;
			}
		}

		/// <summary>
		/// Resets the component to its default values. Finds trail reference.
		/// </summary>
		private void Reset()
		{
			// Editor reset picks the trail renderer on the same object.
			this.localTrailRenderer = this.GetComponent<TrailRenderer>();
		}
	}
}
