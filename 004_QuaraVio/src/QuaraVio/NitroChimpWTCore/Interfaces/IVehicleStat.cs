/*
 * Vehicle stat totals: boost speed increase in three forms, plus grip, handling and max speed. It
 * also holds the full parameter array and one VehicleParameter each for speed, acceleration,
 * handling and turbo.
 */
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehicleStat
    {
        float TotalBoostSpeedIncreaseAdd { get; set; }
        float TotalBoostSpeedIncreaseAddPercent { get; }
        float TotalBoostSpeedIncreaseAddPercentFloat { get; }

        float TotalGripAdd { get; }
        float TotalHandlingAdd { get; }

        float TotalMaxSpeed { get; }

        VehicleParameter[] VehicleParameters { get; }
        VehicleParameter SpeedParameter { get; }
        VehicleParameter AccelerationParameter { get; }
        VehicleParameter HandlingParameter { get; }
        VehicleParameter TurboParameter { get; }
    }
}
