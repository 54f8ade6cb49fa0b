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
        /// back. Of the two such triples the one with the roll within 90 is given, so a vehicle
        /// turning over in a flip keeps its heading and pitches past 90.
        /// </summary>
        public static Vector3 GetPitchYawRollDeg(Quaternion rotation)
        {
            Vector3 euler = rotation.eulerAngles;
            if (Mathf.Abs(Mathf.DeltaAngle(0f, euler.z)) > 90f)
            {
                euler = new Vector3(180f - euler.x, euler.y + 180f, euler.z + 180f);
            }
            return new Vector3(Mathf.DeltaAngle(0f, euler.x), Mathf.DeltaAngle(0f, euler.y), Mathf.DeltaAngle(0f, euler.z));
        }
    }
}
