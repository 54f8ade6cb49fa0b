using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers.Analytics
{
    /// <summary>
    /// Receives race design events that carry a value and the place in the world where they
    /// happened (e.g. "Death:CrashBy:Wall" at the vehicle's position).
    /// </summary>
    public interface IGameAnalyticsObject
    {
        void ReportEvent(string eventName, float value, Vector3 position);
    }
}
