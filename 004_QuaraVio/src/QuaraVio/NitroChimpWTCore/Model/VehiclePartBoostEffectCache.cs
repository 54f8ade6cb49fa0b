/*
 * A particle-and-sound effect switched on and off on a vehicle. PlayEffect activates the
 * GameObject, makes sure the particle system is playing with emission on, and plays every sound
 * clip. StopEffect turns emission off and polls UpdateGameObjectToggle every 0.2 s, which hides
 * the object once the last particle has died. EffectStopped and InvokedStopEffect record this
 * progress, and PlayEffect resets both.
 */
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle boost effect cache")]
	public class VehiclePartBoostEffectCache : QuaraVio.Core.BaseBehaviour, IVehiclePartEffectBoost, IVehiclePartEffect
	{
		/**
         * Public tunables
         * */
		[SerializeField]
		private bool alwaysNew;
		[SerializeField]
		private bool playerExclusive;
		private bool effectStopped;
		private bool invokedStopEffect;

		/**
         * Private variables
         * */
		[SerializeField]
		private ParticleSystem localParticleSystem;
		[SerializeField]
		private AudioManager soundFX;

        /// <summary>
        /// Gets a value indicating whether this <see cref="VehiclePartBoostEffectCache"/> always new.
        /// Meaning that the sfx and vfx systems when emiting will always just call play
        /// </summary>
        /// <value><c>true</c> if always new; otherwise, <c>false</c>.</value>
        public bool AlwaysNew
        {
            get
            {
                return alwaysNew;
            }
        }

        public bool PlayerExclusive
        {
            get
            {
                return playerExclusive;
            }
        }

		/**
         * Public getters
         * */
		public virtual bool Emiting { get
			{
				return localParticleSystem != null && localParticleSystem.enableEmission;
			}
		}

		public AudioManager SoundFX
		{
			get
            {
                return soundFX;
            }
            set
            {
                soundFX = value;
            }
		}

		public IVehicleActionObject VehicleActivatedEffect
		{
			get; protected set;
		}

		protected bool EffectStopped
		{
			get
			{
				return effectStopped;
			}
			set
			{
				effectStopped = value;
			}
		}

		protected bool InvokedStopEffect
		{
			get
			{
				return invokedStopEffect;
			}
			set
			{
				invokedStopEffect = value;
			}
		}

		/// <summary>
        /// Plays the effect.
        /// </summary>
        public virtual void PlayEffect(IVehicleActionObject vehicle)
        {
            if(vehicle != null)
            {
                // A null vehicle is ignored entirely: nothing plays and the previous vehicle is
                // kept.
                VehicleActivatedEffect = vehicle;
				PlayEffect();
            }
        }

		public virtual void PlayEffect()
		{
			// Cancels a pending hide from an earlier StopEffect so that it cannot deactivate the
			// object right after it is shown again.
			CancelInvoke("UpdateGameObjectToggle");

			EffectStopped = false;
			InvokedStopEffect = false;

			MyGameObject.SetActive(true);
			if (localParticleSystem != null)
			{
				// With AlwaysNew, existing particles are cleared and emission is turned off, so
				// the checks below restart the system from empty. Otherwise a running system
				// simply keeps going.
				if (localParticleSystem.isPlaying && alwaysNew)
				{
					localParticleSystem.Stop();
					localParticleSystem.Clear();
				}

				if (localParticleSystem.enableEmission && alwaysNew)
				{
					localParticleSystem.enableEmission = false;
				}


				if (!localParticleSystem.isPlaying)
				{
					localParticleSystem.Play();
				}

				if (!localParticleSystem.enableEmission)
				{
					localParticleSystem.enableEmission = true;
				}
			}


			if (SoundFX != null) {
				SoundFX.PlayAllClips();
			}
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
        public virtual void StopEffect(bool includeSound)
		{
			// Skipped once stopping has progressed: InvokedStopEffect is set on the first poll and
			// EffectStopped is set when the object is hidden.
			if (!EffectStopped && !InvokedStopEffect)
			{
				if (localParticleSystem != null)
				{
					// Keeps the system playing so existing particles go on simulating and die out;
					// only emission stops, which lets particleCount reach 0.
					if (!localParticleSystem.isPlaying) {
						localParticleSystem.Play();
					}

					if (localParticleSystem.enableEmission)
					{
						localParticleSystem.enableEmission = false;
					}
                }

                if (!InvokedStopEffect)
                {
                    // The first poll runs after 0.2 s and then every 0.2 s until
                    // UpdateGameObjectToggle cancels it.
                    InvokeRepeating("UpdateGameObjectToggle", 0.2f, 0.2f);
                }

				if (SoundFX != null) {
					if (includeSound) {
						SoundFX.StopAllClips();
					}
				}
			}
		}

		protected virtual void Reset()
		{
			localParticleSystem = GetComponent<ParticleSystem>();
		}

        private void UpdateGameObjectToggle()
        {
            InvokedStopEffect = true;

			if (!EffectStopped)
			{
				// Hides the object as soon as no particles remain, or on the first poll when there
				// is no particle system.
				if (localParticleSystem == null || (localParticleSystem != null && localParticleSystem.particleCount <= 0))
				{
					MyGameObject.SetActive(false);

					EffectStopped = true;

                    CancelInvoke("UpdateGameObjectToggle");
				}
			}
        }

	}
}
