// Stand-in for MegaShapes (Chris West): an open cubic Bezier spline through its knots. Segment k
// runs from knots[k].p to knots[k + 1].p with the handles knots[k].outvec and knots[k + 1].invec.
// CalcLength measures the arc length by sampling each segment in steps; the measurements also map
// a distance along the spline back to a point (see Interpolate).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MegaSpline
{
    public List<MegaKnot> knots = new List<MegaKnot>();
    public float length;

    // Arc length from the start of the spline at each sample: samples[k][j] is at t = j / steps in
    // segment k. Null until the spline is measured.
    float[][] samples;

    internal int SegmentCount
    {
        get { return Mathf.Max(knots.Count - 1, 0); }
    }

    public float CalcLength(int steps = 10)
    {
        steps = Mathf.Max(steps, 1);
        int segments = SegmentCount;
        samples = new float[segments][];
        float total = 0f;
        for (int k = 0; k < segments; k++)
        {
            samples[k] = new float[steps + 1];
            samples[k][0] = total;
            Vector3 previous = Segment(k, 0f);
            for (int j = 1; j <= steps; j++)
            {
                Vector3 point = Segment(k, (float)j / steps);
                total += Vector3.Distance(previous, point);
                samples[k][j] = total;
                previous = point;
            }
        }
        length = total;
        return length;
    }

    internal bool Measured
    {
        get { return samples != null && samples.Length == SegmentCount; }
    }

    /// <summary>The point at t (0..1) of segment k.</summary>
    internal Vector3 Segment(int k, float t)
    {
        Vector3 p0 = knots[k].p;
        Vector3 p1 = knots[k].outvec;
        Vector3 p2 = knots[k + 1].invec;
        Vector3 p3 = knots[k + 1].p;
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }

    /// <summary>The derivative at t (0..1) of segment k.</summary>
    internal Vector3 SegmentTangent(int k, float t)
    {
        Vector3 p0 = knots[k].p;
        Vector3 p1 = knots[k].outvec;
        Vector3 p2 = knots[k + 1].invec;
        Vector3 p3 = knots[k + 1].p;
        float u = 1f - t;
        return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }

    /// <summary>
    /// The point at alpha (0..1, clamped) along the spline. Normalized: alpha is a fraction of the
    /// arc length. Otherwise each segment takes an equal share of alpha whatever its length.
    /// </summary>
    internal Vector3 Interpolate(float alpha, bool normalized)
    {
        if (knots.Count == 0)
        {
            return Vector3.zero;
        }
        if (knots.Count == 1)
        {
            return knots[0].p;
        }
        alpha = Mathf.Clamp01(alpha);
        if (!normalized)
        {
            float u = alpha * SegmentCount;
            int k = Mathf.Min(Mathf.FloorToInt(u), SegmentCount - 1);
            return Segment(k, u - k);
        }
        if (!Measured)
        {
            CalcLength();
        }
        float distance = alpha * length;
        int segment;
        for (segment = 0; segment < SegmentCount - 1; segment++)
        {
            if (distance <= samples[segment][samples[segment].Length - 1])
            {
                break;
            }
        }
        float[] table = samples[segment];
        int steps = table.Length - 1;
        int j = 1;
        while (j < steps && table[j] < distance)
        {
            j++;
        }
        float span = table[j] - table[j - 1];
        float within = span > 0f ? Mathf.Clamp01((distance - table[j - 1]) / span) : 0f;
        return Segment(segment, (j - 1 + within) / steps);
    }

    /// <summary>The fraction of the arc length at t of segment k.</summary>
    internal float AlphaAt(int k, float t)
    {
        if (!Measured)
        {
            CalcLength();
        }
        if (length <= 0f)
        {
            return 0f;
        }
        float[] table = samples[k];
        int steps = table.Length - 1;
        float position = Mathf.Clamp01(t) * steps;
        int j = Mathf.Min(Mathf.FloorToInt(position), steps - 1);
        float distance = Mathf.Lerp(table[j], table[j + 1], position - j);
        return distance / length;
    }
}
