/*
 * Per-vehicle setup contract: a center-of-mass offset, wheel collider arrays, part caches and the
 * race object. It holds one settable list per effect category, covering acceleration, boost,
 * chilli, super chilli, pickup, landing, jump, crash, overtake, lane change, turning and oil.
 */
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehicleConfig
    {
        Vector3 CenterOfMassOffset { get; set; }

        /// <summary>
        /// Wheels are split into front and back arrays, so either side may hold several colliders.
        /// </summary>
        WheelCollider[] FrontWheels { get; set; }
        WheelCollider[] BackWheels { get; set; }

        List<VehiclePartCache> VehicleParts { get; set; }

        GameObject RaceObject { get; set; }

        List<IVehiclePartAccelerationEffect> VehicleAccelerationEffects { get; set; }
        List<IVehiclePartEffectBoost> VehicleBoostEffects { get; set; }
        List<IVehicleChilliEffect> VehicleChilliEffects { get; set; }
        List<IVehicleSuperChilliEffect> VehicleSuperChilliEffects { get; set; }
        List<IVehiclePickupEffect> VehiclePickupEffects { get; set; }
        List<IVehiclePartLandingEffect> VehicleLandingEffects { get; set; }
        List<IVehiclePartJumpEffect> VehicleJumpEffects { get; set; }
        List<IVehiclePartCrashEffect> VehicleCrashEffects { get; set; }

        /// <summary>
        /// Sound controllers and engine sound effects are kept in separate lists.
        /// </summary>
        List<VehicleSoundController> VehicleSounds { get; set; }
        
        List<IVehicleEngineSoundEffect> VehicleEngineSounds { get; set; }

        List<IVehiclePartOvertakeEffect> VehicleOvertakeEffects { get; set; }
        List<IVehiclePartChangeLaneEffect> VehicleChangeLaneEffects { get; set; }

        List<IVehiclePartTurningEffect> VehicleTurningEffects { get; set; }
        List<IVehiclePartOilEffect> VehicleOilEffects { get; set; }
    }
}
