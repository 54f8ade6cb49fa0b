/*
 * Part effect that exposes its engine audio object and takes RPM and load values through two
 * setters.
 */
using QuaraVio.Core.Vehicles.VehicleEngine;
using BaseEngineAudio = QuaraVio.Core.Vehicles.VehicleEngine.BaseEngineAudio;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehicleEngineSoundEffect : IVehiclePartEffect
    {
        BaseEngineAudio EngineAudio { get; }

        void SetEngineAudioRPM(float rpm);
        void SetEngineAudioLoad(float load);
    }
}
