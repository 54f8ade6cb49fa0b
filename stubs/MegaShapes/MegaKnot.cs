// Stand-in for MegaShapes (Chris West): one knot of a Bezier spline: its point p, and the handles
// invec (before the knot) and outvec (after it), all in the shape's local space.
using System;
using UnityEngine;

[Serializable]
public class MegaKnot
{
    public Vector3 p;
    public Vector3 invec;
    public Vector3 outvec;
}
