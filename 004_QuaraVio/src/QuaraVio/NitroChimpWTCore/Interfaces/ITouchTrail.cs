using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// The trail drawn under a finger on the screen. BeginTrail gives the id of a new trail, 0
    /// when none is free; the other calls take that id.
    /// </summary>
    public interface ITouchTrail
    {
        bool IsDisposed { get; }

        int BeginTrail();

        void StopTrail(int idTrail);

        void UpdateTrailPosition(int idTrail, Vector2 newPosition);
    }
}
