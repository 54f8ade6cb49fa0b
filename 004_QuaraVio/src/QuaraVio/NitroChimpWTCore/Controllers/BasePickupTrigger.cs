using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Base of the pickup weapons a vehicle fires or drops (missile, bomb, shield, punch). It keeps
    /// the vehicle that fired it (Owner), the activating vehicle and its instance id, and the
    /// sound effects; subclasses play and stop the effect. Exploding an item that is still active
    /// stops it.
    /// </summary>
    public abstract class BasePickupTrigger : BaseBehaviour, IVehiclePickupEffect, IVehiclePartEffect
    {
        [SerializeField]
        private PickupEffectType pickupType;

        [SerializeField]
        private AudioManager soundFX;

        #region Properties

        /// <summary>
        /// Whether the item is active; subclasses usually derive it from their collider or
        /// animation.
        /// </summary>
        public virtual bool Emiting { get; protected set; }

        /// <summary>
        /// The pickup this item belongs to, as set on the prefab unless a subclass fixes it.
        /// </summary>
        public virtual PickupEffectType PickupType
        {
            get { return pickupType; }
        }

        /// <summary>
        /// The vehicle that fired the item; its own items and shield do not harm it.
        /// </summary>
        public IVehicleActionObject Owner { get; set; }

        /// <summary>
        /// Instance id of the vehicle that activated the item.
        /// </summary>
        public int IdVehicleActivatedEffect { get; protected set; }

        /// <summary>
        /// The vehicle that activated the item, when it was activated through a vehicle.
        /// </summary>
        public IVehicleActionObject VehicleActivatedEffect { get; protected set; }

        public AudioManager SoundFX
        {
            get { return soundFX; }
            set { soundFX = value; }
        }

        #endregion

        #region Methods

        public abstract void PlayEffect();

        /// <summary>
        /// Records the activating vehicle's instance id, then plays the effect.
        /// </summary>
        public virtual void PlayEffect(int vehicleId)
        {
            IdVehicleActivatedEffect = vehicleId;
            PlayEffect();
        }

        /// <summary>
        /// Records the activating vehicle and its id, then plays the effect. A null vehicle is
        /// ignored.
        /// </summary>
        public virtual void PlayEffect(IVehicleActionObject vehicle)
        {
            if (vehicle != null)
            {
                VehicleActivatedEffect = vehicle;
                PlayEffect(vehicle.GetInstanceID());
            }
        }

        public abstract void StopEffect(bool includeSound);

        /// <summary>
        /// Called when something destroys the item (a hit, a shield, a punch). An item that is
        /// still active is stopped with its sound; an inactive one is left as it is.
        /// </summary>
        public virtual void ExplodeItem()
        {
            if (Emiting)
            {
                StopEffect(true);
            }
        }

        #endregion
    }
}
