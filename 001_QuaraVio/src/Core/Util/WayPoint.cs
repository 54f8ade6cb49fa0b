using UnityEngine;

namespace QuaraVio.Core.Util
{
    /// <summary>
    /// A point found on a spline: where it is, how far along, the direction onward, and the
    /// object (lane or processor) it came from. Empty means no point was found.
    /// </summary>
    public struct WayPoint
    {
        public static readonly WayPoint Empty = new WayPoint();

        public object Data { get; set; }
        public Vector3 Point { get; set; }
        public int Index { get; set; }
        public float PercenteOnSpline { get; set; }
        public float DistanceSpline { get; set; }
        public float DistanceSplineRaw { get; set; }
        public MonoBehaviour OriginalSpline { get; set; }
        public Vector3 Direction { get; set; }

        public static bool operator ==(WayPoint a, WayPoint b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(WayPoint a, WayPoint b)
        {
            return !a.Equals(b);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is WayPoint))
            {
                return false;
            }
            WayPoint other = (WayPoint)obj;
            return ReferenceEquals(Data, other.Data) && Point.Equals(other.Point) && Index == other.Index
                && PercenteOnSpline == other.PercenteOnSpline && DistanceSpline == other.DistanceSpline && Direction.Equals(other.Direction);
        }

        public override int GetHashCode()
        {
            return Point.GetHashCode() ^ Index ^ DistanceSpline.GetHashCode();
        }
    }
}
