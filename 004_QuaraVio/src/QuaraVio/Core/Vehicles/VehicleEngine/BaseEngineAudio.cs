using UnityEngine;

namespace QuaraVio.Core.Vehicles.VehicleEngine
{
    /// <summary>
    /// The sound of a vehicle engine, driven by the engine's RPM and load. This base keeps the
    /// last values given; a subclass passes them on to its audio.
    /// </summary>
    public class BaseEngineAudio : MonoBehaviour
    {
        /// <summary>
        /// The last RPM given, as a fraction of the top RPM.
        /// </summary>
        protected float RPM { get; private set; }

        /// <summary>
        /// The last load given: from 0 (no load) to 1 (full load).
        /// </summary>
        protected float Load { get; private set; }

        public virtual void SetRPM(float rpm)
        {
            RPM = rpm;
        }

        public virtual void SetLoad(float load)
        {
            Load = load;
        }
    }
}
