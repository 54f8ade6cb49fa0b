/*
 * Angle helpers between two directions that use the sign of the cross product along an up axis to
 * tell which side the target is on.
 */
using UnityEngine;

namespace QuaraVio.Core
{
  public static class Angle
  {
    public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
      var prep = Vector3.Cross(fwd, targetDir);
      var d = Vector3.Dot(prep, up);
      // A zero dot product, as for parallel directions, counts as the positive side.
      if (d >= 0f) return 1f;

      return -1f;
    }

    public static float Angle360(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
      var ang = Vector3.Angle(fwd, targetDir);
      // Example: 90 degrees on the negative side gives 270.
      if (AngleDir(fwd, targetDir, up) == 1f) return ang;
      else return 360f - ang;
    }

    public static float AngleSign(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
      var ang = Vector3.Angle(fwd, targetDir);
      return ang * AngleDir(fwd, targetDir, up);
    }

    public static float AngleSign(float angle360)
    {
      var returnAngle = angle360;
      // Maps 0 to 360 onto -180 to 180: 270 becomes -90, and values up to 180 pass through
      // unchanged.
      if (returnAngle > 180f)
      {
        returnAngle -= 360f;
      }

      return returnAngle;
    }
  }
}
