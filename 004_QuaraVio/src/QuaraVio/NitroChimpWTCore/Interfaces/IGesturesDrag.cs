using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// The object the map's drag gesture moves.
    /// </summary>
    public interface IGesturesDrag
    {
        void OnGestureDrag(Vector3 newPosition);
    }
}
