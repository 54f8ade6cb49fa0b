/*
 * Unity component that switches one pickup effect on and off. PlayEffect activates the game
 * object, starts the local particle system, enables its emission and plays the intro of an
 * optional visual effect. StopEffect stops and mutes the particles and then deactivates the
 * object. The overloads that take a vehicle id or a vehicle object record which vehicle triggered
 * the effect before playing. Both the particle system and the visual effect may be unassigned.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// Cached data regarding a particle system from a motorbike.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Pickup effect cache")]
    public class PickupEffectCache : BaseBehaviour, IVehiclePickupEffect, IVehiclePartEffect
    {
        #region Fields
        [SerializeField]
        private PickupEffectType pickupType;

        [SerializeField]
        private ParticleSystem localParticleSystem;

        [SerializeField]
        private VisualEffectBase pickupEvent;

        private IVehicleActionObject owner;

        #endregion

        #region Properties
        public IVehicleActionObject Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// True only while a particle system is assigned and its emission is enabled. PlayEffect
        /// and StopEffect toggle that flag.
        /// </summary>
        public bool Emiting
        {
            get
            {
                return localParticleSystem != null && localParticleSystem.enableEmission;
            }
        }

        public PickupEffectType PickupType
        {
            get
            {
                return pickupType;
            }
        }

        #endregion

        #region IVehiclePickupEffect implementation

        public int IdVehicleActivatedEffect { get; set; }

        #endregion

        #region IVehiclePickupEffect implementation

        public IVehicleActionObject VehicleActivatedEffect { get; protected set; }

        public void PlayEffect()
        {
            // The object is activated first, so the particle system and visual effect start on an
            // active object.
            MyGameObject.SetActive(true);
            
            if (localParticleSystem != null)
            {
                localParticleSystem.Play();
            }
            
            // Emission is switched back on here because StopEffect turns it off.
            if (localParticleSystem != null && localParticleSystem.enableEmission == false)
            {
                localParticleSystem.enableEmission = true;
            }
            
            if (pickupEvent != null)
            {
                pickupEvent.PlayIntro();
            }
        }

        public void PlayEffect(int vehicleId)
        {
            IdVehicleActivatedEffect = vehicleId;
            PlayEffect();
        }

        /// <summary>
        /// A null vehicle is ignored: nothing is recorded and no effect plays. Otherwise the
        /// vehicle is stored and its instance id becomes IdVehicleActivatedEffect.
        /// </summary>
        public virtual void PlayEffect(IVehicleActionObject vehicle)
        {
            if (vehicle != null)
            {
                VehicleActivatedEffect = vehicle;
                PlayEffect(vehicle.GetInstanceID());
            }
        }

        public void StopEffect(bool includeSound)
        {
            if (localParticleSystem)
            {
                localParticleSystem.Stop();
            }

            if (localParticleSystem != null && localParticleSystem.enableEmission)
            {
                localParticleSystem.enableEmission = false;
            }

            // When includeSound is true, the visual effect's intro plays here as well. Otherwise
            // the visual effect is left untouched.
            if (pickupEvent != null)
            {
                if (includeSound)
                    pickupEvent.PlayIntro();
            }

            // The object is deactivated only after the particle calls, so those calls still reach
            // an active object.
            MyGameObject.SetActive(false);
        }

        #endregion
    }
}
