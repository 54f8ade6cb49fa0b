/*
 * A chilli effect that plays a particle system and sound on a vehicle and hides itself after
 * stopping. PlayEffect cancels any pending hide, clears both stop flags, activates the GameObject
 * and starts emission and sound. StopEffect turns emission off, stops the sound if asked, and
 * polls every 0.2 s until no particles remain, then deactivates the object. With AlwaysNew set,
 * each play first clears existing particles.
 */
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
	public class VehiclePartChilliEffect : BaseBehaviour, IVehicleChilliEffect, IVehiclePartEffect
	{
        /**
         * Private variables
         * */
        [SerializeField]
        private bool alwaysNew;
        private bool effectStopped;
        private bool invokedStopEffect;

        /**
         * Public tunables
         * */
        [SerializeField]
        private ParticleSystem localParticleSystem;
        [SerializeField]
        private AudioManager soundFX;

        /// <summary>
        /// Gets a value indicating whether this <see cref="VehiclePartChilliEffect"/> always new.
        /// Meaning that the sfx and vfx systems when emiting will always just call play
        /// </summary>
        /// <value><c>true</c> if always new; otherwise, <c>false</c>.</value>
        public bool AlwaysNew {
            get
            {
                return alwaysNew;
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
            // Stores the vehicle and plays only when it is not null.
            if(vehicle != null)
            {
                VehicleActivatedEffect = vehicle;
				PlayEffect();
            }
        }

        public virtual void PlayEffect()
        {
            // Without this cancel, a poll left over from the last stop could hide the object just
            // after it is shown again.
            CancelInvoke("UpdateGameObjectToggle");

			EffectStopped = false;
            InvokedStopEffect = false;

			MyGameObject.SetActive(true);
			if (localParticleSystem != null)
			{
				// Stop plus Clear removes live particles; with emission also off, the checks that
				// follow start over from an empty system.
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
			// Ignored once the first poll has run or the object is hidden; PlayEffect clears both
			// flags.
			if (!EffectStopped && !InvokedStopEffect)
			{
				if (localParticleSystem != null)
				{
					// The system must be playing for existing particles to keep updating, so that
					// particleCount can fall to 0 for the poll.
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
                    // Starts after 0.2 s and repeats every 0.2 s.
                    InvokeRepeating("UpdateGameObjectToggle", 0.2f, 0.2f);
                }

				if (SoundFX != null) {
					if (includeSound) {
						// Sound stops only when asked; otherwise the clips run on.
						SoundFX.StopAllClips();
					}
				}
			}
        }

		protected virtual void Reset()
		{
			// Editor Reset callback that picks up a ParticleSystem on the same object.
			localParticleSystem = GetComponent<ParticleSystem>();
		}

        private void UpdateGameObjectToggle()
        {
            // Marks that polling has begun, which makes later StopEffect calls return early.
            InvokedStopEffect = true;

			if (!EffectStopped)
			{
				// With no particle system the object is hidden on the first poll; the repeat is
				// cancelled once the object is hidden.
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
