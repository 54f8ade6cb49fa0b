using UnityEngine;

namespace QuaraVio.Core.Util
{
    /// <summary>
    /// Small maths helpers for rotations.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// The rotation as pitch (about x), yaw (about y) and roll (about z) in degrees, each from
        /// -180 to 180, in Unity's order: Quaternion.Euler(pitch, yaw, roll) gives the rotation
        /// back.
        /// </summary>
        public static Vector3 GetPitchYawRollDeg(Quaternion rotation)
        {
            Vector3 euler = rotation.eulerAngles;
            return new Vector3(Mathf.DeltaAngle(0f, euler.x), Mathf.DeltaAngle(0f, euler.y), Mathf.DeltaAngle(0f, euler.z));
        }
    }
}
