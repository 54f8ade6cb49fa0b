/*
 * Acceleration effect tied to a surface type, with a front-wheel counterpart and a player-only
 * flag.
 */
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePartAccelerationEffect : IVehiclePartEffect
    {
        SurfaceType SurfaceType { get; }

        IVehiclePartAccelerationEffect FrontWheelEffect { get; }

        bool OnlyPlayer { get; }
    }
}
