using UnityEngine;

namespace QuaraVio.Core.Vehicles.VehicleEngine
{
    /// <summary>
    /// The sound of a vehicle engine, driven by the engine's RPM and load. This base does nothing
    /// with them; a subclass passes them on to its audio.
    /// </summary>
    public class BaseEngineAudio : MonoBehaviour
    {
        /// <summary>
        /// The RPM, as a fraction of the top RPM.
        /// </summary>
        public virtual void SetRPM(float rpm)
        {
        }

        /// <summary>
        /// The load: from 0 (no load) to 1 (full load).
        /// </summary>
        public virtual void SetLoad(float load)
        {
        }
    }
}
