/*
 * Turning effect with local and front-wheel particle systems, rotation by angle, and separate
 * front and back play and stop.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePartTurningEffect : IVehiclePartEffect
    {
        ParticleSystem LocalParticleSystem { get; set; }

        ParticleSystem FrontWheelEffect { get; }

        void RotateEffects(float angle);

        void PlayFrontEffect();

        void PlayBackEffect();

        void StopFrontEffect();

        void StopBackEffect();
    }
}
