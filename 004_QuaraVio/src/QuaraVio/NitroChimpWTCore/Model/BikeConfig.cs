/*
 * Holds a bike's physical set up and the runtime collections its parts fill, behind
 * IVehicleConfig. Unity saves only the SerializeField fields: the centre of mass offset, the two
 * wheel arrays and the race object. The part and effect lists are private without that attribute,
 * so they are never stored and begin empty in each new instance. Every property returns the field
 * itself, so items added through a getter land in the bike's own list, and a setter replaces the
 * list outright.
 */
using System;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The set up of a bike: its wheels and centre of mass offset, set in the inspector, and the
    /// part instances and part effects it collects, one list per effect kind, while its parts
    /// load. Every list starts empty.
    /// </summary>
    [Serializable]
    public class BikeConfig : IVehicleConfig
    {
        [SerializeField]
        private Vector3 centerOfMassOffset;
        /// <summary>
        /// The wheel arrays start empty rather than null, so a loop over a bike with no wheels
        /// assigned in the inspector runs zero times.
        /// </summary>
        [SerializeField]
        private WheelCollider[] frontWheels = new WheelCollider[0];
        [SerializeField]
        private WheelCollider[] backWheels = new WheelCollider[0];
        /// <summary>
        /// Only filled at run time and never saved, so it must be filled again after every load.
        /// </summary>
        private List<VehiclePartCache> vehicleParts = new List<VehiclePartCache>();
        [SerializeField]
        private GameObject raceObject;
        /// <summary>
        /// Each effect list holds a single effect interface. Callers therefore get a typed list for
        /// each kind instead of sorting one mixed collection.
        /// </summary>
        private List<IVehiclePartAccelerationEffect> vehicleAccelerationEffects = new List<IVehiclePartAccelerationEffect>();
        private List<IVehiclePartEffectBoost> vehicleBoostEffects = new List<IVehiclePartEffectBoost>();
        private List<IVehicleChilliEffect> vehicleChilliEffects = new List<IVehicleChilliEffect>();
        private List<IVehicleSuperChilliEffect> vehicleSuperChilliEffects = new List<IVehicleSuperChilliEffect>();
        private List<IVehiclePickupEffect> vehiclePickupEffects = new List<IVehiclePickupEffect>();
        private List<IVehiclePartLandingEffect> vehicleLandingEffects = new List<IVehiclePartLandingEffect>();
        private List<IVehiclePartJumpEffect> vehicleJumpEffects = new List<IVehiclePartJumpEffect>();
        private List<IVehiclePartCrashEffect> vehicleCrashEffects = new List<IVehiclePartCrashEffect>();
        /// <summary>
        /// Unlike its neighbours, this list holds the concrete VehicleSoundController type, not an
        /// interface.
        /// </summary>
        private List<VehicleSoundController> vehicleSounds = new List<VehicleSoundController>();
        private List<IVehicleEngineSoundEffect> vehicleEngineSounds = new List<IVehicleEngineSoundEffect>();
        private List<IVehiclePartOvertakeEffect> vehicleOvertakeEffects = new List<IVehiclePartOvertakeEffect>();
        private List<IVehiclePartChangeLaneEffect> vehicleChangeLaneEffects = new List<IVehiclePartChangeLaneEffect>();
        private List<IVehiclePartTurningEffect> vehicleTurningEffects = new List<IVehiclePartTurningEffect>();
        private List<IVehiclePartOilEffect> vehicleOilEffects = new List<IVehiclePartOilEffect>();

        /// <summary>
        /// The offset added to the bike's centre of mass.
        /// </summary>
        public Vector3 CenterOfMassOffset
        {
            get { return centerOfMassOffset; }
            set { centerOfMassOffset = value; }
        }

        public WheelCollider[] FrontWheels
        {
            get { return frontWheels; }
            // The array is stored as given. Assigning null replaces the empty default, so later
            // loops over FrontWheels would meet null.
            set { frontWheels = value; }
        }

        public WheelCollider[] BackWheels
        {
            get { return backWheels; }
            set { backWheels = value; }
        }

        /// <summary>
        /// The part instances fitted on the bike.
        /// </summary>
        public List<VehiclePartCache> VehicleParts
        {
            get { return vehicleParts; }
            // Replacing the list drops the collected part caches. Anyone still holding the old
            // list keeps adding to a list the bike no longer reads.
            set { vehicleParts = value; }
        }

        /// <summary>
        /// The object holding the parts that are only shown while racing.
        /// </summary>
        public GameObject RaceObject
        {
            get { return raceObject; }
            set { raceObject = value; }
        }

        /// <summary>
        /// Its element type also admits speed and overtake acceleration effects, because both of
        /// those interfaces derive from IVehiclePartAccelerationEffect.
        /// </summary>
        public List<IVehiclePartAccelerationEffect> VehicleAccelerationEffects
        {
            get { return vehicleAccelerationEffects; }
            set { vehicleAccelerationEffects = value; }
        }

        public List<IVehiclePartEffectBoost> VehicleBoostEffects
        {
            get { return vehicleBoostEffects; }
            set { vehicleBoostEffects = value; }
        }

        public List<IVehicleChilliEffect> VehicleChilliEffects
        {
            get { return vehicleChilliEffects; }
            set { vehicleChilliEffects = value; }
        }

        public List<IVehicleSuperChilliEffect> VehicleSuperChilliEffects
        {
            get { return vehicleSuperChilliEffects; }
            set { vehicleSuperChilliEffects = value; }
        }

        public List<IVehiclePickupEffect> VehiclePickupEffects
        {
            get { return vehiclePickupEffects; }
            set { vehiclePickupEffects = value; }
        }

        public List<IVehiclePartLandingEffect> VehicleLandingEffects
        {
            get { return vehicleLandingEffects; }
            set { vehicleLandingEffects = value; }
        }

        public List<IVehiclePartJumpEffect> VehicleJumpEffects
        {
            get { return vehicleJumpEffects; }
            set { vehicleJumpEffects = value; }
        }

        /// <summary>
        /// Crash effects, like oil and overtake effects, derive from IVehiclePartEffect rather than
        /// from the acceleration interface.
        /// </summary>
        public List<IVehiclePartCrashEffect> VehicleCrashEffects
        {
            get { return vehicleCrashEffects; }
            set { vehicleCrashEffects = value; }
        }

        public List<VehicleSoundController> VehicleSounds
        {
            get { return vehicleSounds; }
            set { vehicleSounds = value; }
        }

        public List<IVehicleEngineSoundEffect> VehicleEngineSounds
        {
            get { return vehicleEngineSounds; }
            set { vehicleEngineSounds = value; }
        }

        /// <summary>
        /// Holds IVehiclePartOvertakeEffect only. The acceleration overtake effect derives from the
        /// acceleration interface and so fits VehicleAccelerationEffects instead.
        /// </summary>
        public List<IVehiclePartOvertakeEffect> VehicleOvertakeEffects
        {
            get { return vehicleOvertakeEffects; }
            set { vehicleOvertakeEffects = value; }
        }

        public List<IVehiclePartChangeLaneEffect> VehicleChangeLaneEffects
        {
            get { return vehicleChangeLaneEffects; }
            set { vehicleChangeLaneEffects = value; }
        }

        public List<IVehiclePartTurningEffect> VehicleTurningEffects
        {
            get { return vehicleTurningEffects; }
            set { vehicleTurningEffects = value; }
        }

        /// <summary>
        /// Last of the effect kinds. Like every list above, it holds only what the parts add at run
        /// time and stays empty until then.
        /// </summary>
        public List<IVehiclePartOilEffect> VehicleOilEffects
        {
            get { return vehicleOilEffects; }
            set { vehicleOilEffects = value; }
        }
    }
}
