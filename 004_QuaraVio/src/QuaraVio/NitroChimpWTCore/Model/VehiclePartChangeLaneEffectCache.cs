/*
 * A lane-change particle-and-sound effect. Every PlayEffect restarts the particle system from
 * empty and plays the sound clips. The float overload first turns the particle system to the side
 * given by the sign of the direction. StopEffect only turns emission off and marks the effect
 * stopped, so the GameObject stays active and the remaining particles finish on their own.
 */
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle change lanes effect cache")]
    public class VehiclePartChangeLaneEffectCache : QuaraVio.Core.BaseBehaviour, IVehiclePartChangeLaneEffect, IVehiclePartEffect
	{
        /**
         * Private variables
         * */
        [SerializeField]
        private ParticleSystem localParticleSystem;
        private Transform particleSystemTransform;
        [SerializeField]
        private AudioManager soundFX;

        public VehiclePartChangeLaneEffectCache()
        {
        }

        public Transform ParticleSystemTransform
        {
            get
            {
                // Looked up once and then cached; localParticleSystem must be assigned.
                if(particleSystemTransform == null)
                {
                    particleSystemTransform = localParticleSystem.GetComponent<Transform>();
                }

                return particleSystemTransform;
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

        public bool InvokedStopEffect
        {
            get; set;
        }

        protected bool EffectStopped
        {
            get; set;
        }

        /// <summary>
        /// Plays the effect.
        /// </summary>
        public virtual void PlayEffect(IVehicleActionObject vehicle)
        {
            // A null vehicle is ignored and nothing plays.
            if(vehicle != null)
            {
                VehicleActivatedEffect = vehicle;
                PlayEffect();
            }
        }

		public void PlayEffect(float direction)
		{
            Quaternion particleSystemRotation = Quaternion.identity;

            // A negative direction uses one mirrored rotation, and zero or positive uses the
            // other; for example, -1 gives Euler(0, 90, -90).
            if(direction < 0f)
            {
                particleSystemRotation = Quaternion.Euler(0f, 90f, -90f);
            }
            else
            {
                particleSystemRotation = Quaternion.Euler(0f, -90f, 90f);
            }

            ParticleSystemTransform.localRotation = particleSystemRotation;
            PlayEffect();
		}

        public virtual void PlayEffect()
        {
			EffectStopped = false;

			MyGameObject.SetActive(true);
			if (localParticleSystem != null)
			{
                // There is no AlwaysNew option here: a playing system is always stopped and
                // cleared, so each lane change starts from no particles.
                if (localParticleSystem.isPlaying)
                {
                    localParticleSystem.Stop();
                    localParticleSystem.Clear();
                }

				if (localParticleSystem.enableEmission)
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
			// Only the first stop after a play does anything; EffectStopped is set at the end and
			// cleared by PlayEffect.
			if (!EffectStopped)
			{
				if (localParticleSystem != null)
				{
					// Keeps the system playing while emission is off, so particles already emitted
					// keep simulating.
					if (!localParticleSystem.isPlaying) {
						localParticleSystem.Play();
					}

					if (localParticleSystem.enableEmission)
					{
						localParticleSystem.enableEmission = false;
					}

				}

				if (SoundFX != null) {
					// The clips keep playing when includeSound is false.
					if (includeSound) {
						SoundFX.StopAllClips();
					}
				}

				EffectStopped = true;
			}
        }

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset; it picks up a
		/// ParticleSystem on the same object.
		/// </summary>
		protected virtual void Reset()
		{
			localParticleSystem = GetComponent<ParticleSystem>();
		}

        private void UpdateGameObjectToggle()
        {
            InvokedStopEffect = true;

			if (!EffectStopped)
			{
				if (localParticleSystem == null || (localParticleSystem != null && localParticleSystem.particleCount <= 0))
				{
					MyGameObject.SetActive(false);

					EffectStopped = true;
				}
			}
        }

	}
}
