// Stand-in for MegaShapes (Chris West): a shape made of splines (MegaSpline) in the object's local
// space. The race track lanes follow its first spline: points at a fraction of the length,
// lengths, and the nearest point to a world position are computed on the real curve.
using System.Collections.Generic;
using UnityEngine;

public class MegaShape : MonoBehaviour
{
    public List<MegaSpline> splines = new List<MegaSpline>();
    public bool normalizedInterp = true;

    /// <summary>Rebuilds the shape from its knots: every spline is measured again.</summary>
    public void MakeShape()
    {
        foreach (MegaSpline spline in splines)
        {
            spline.CalcLength();
        }
    }

    public float GetCurveLength(int curve)
    {
        MegaSpline spline = splines[curve];
        if (!spline.Measured)
        {
            spline.CalcLength();
        }
        return spline.length;
    }

    /// <summary>The local-space point at alpha (0..1) along the curve; see MegaSpline.</summary>
    public Vector3 InterpCurve3D(int curve, float alpha, bool type)
    {
        return splines[curve].Interpolate(alpha, type);
    }

    /// <summary>
    /// The world point of the first curve nearest to p. The curve is sampled along its length,
    /// then the best sample is refined by halving the search interval, iterations times more.
    /// kn is the segment (starting knot) of that point, tangent its world direction of travel and
    /// alpha its fraction of the arc length.
    /// </summary>
    public Vector3 FindNearestPointWorld(Vector3 p, int iterations, out int kn, out Vector3 tangent, out float alpha)
    {
        kn = 0;
        tangent = Vector3.zero;
        alpha = 0f;
        if (splines.Count == 0 || splines[0].knots.Count == 0)
        {
            return transform.position;
        }
        MegaSpline spline = splines[0];
        if (spline.knots.Count == 1)
        {
            return transform.TransformPoint(spline.knots[0].p);
        }

        Vector3 local = transform.InverseTransformPoint(p);
        const int samplesPerSegment = 20;
        int bestSegment = 0;
        float bestT = 0f;
        float bestDistance = float.MaxValue;
        for (int k = 0; k < spline.SegmentCount; k++)
        {
            for (int j = 0; j <= samplesPerSegment; j++)
            {
                float t = (float)j / samplesPerSegment;
                float d = (spline.Segment(k, t) - local).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    bestSegment = k;
                    bestT = t;
                }
            }
        }

        float step = 1f / samplesPerSegment;
        for (int i = 0; i < Mathf.Max(iterations, 1) * 8; i++)
        {
            step *= 0.5f;
            foreach (float t in new[] { bestT - step, bestT + step })
            {
                if (t < 0f || t > 1f)
                {
                    continue;
                }
                float d = (spline.Segment(bestSegment, t) - local).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    bestT = t;
                }
            }
        }

        kn = bestSegment;
        alpha = spline.AlphaAt(bestSegment, bestT);
        tangent = transform.TransformDirection(spline.SegmentTangent(bestSegment, bestT)).normalized;
        return transform.TransformPoint(spline.Segment(bestSegment, bestT));
    }

    /// <summary>Moves every knot and handle of every spline by delta (local space).</summary>
    public void MoveSpline(Vector3 delta)
    {
        foreach (MegaSpline spline in splines)
        {
            foreach (MegaKnot knot in spline.knots)
            {
                knot.p += delta;
                knot.invec += delta;
                knot.outvec += delta;
            }
        }
    }
}
