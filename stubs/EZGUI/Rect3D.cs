// Stand-in for EZ GUI: a rectangle in 3D space given by its four corners (used as a clipping
// area). FromPoints takes three corners and completes the fourth; MultFast transforms all four.
using UnityEngine;

public struct Rect3D
{
    Vector3 tl;
    Vector3 tr;
    Vector3 bl;
    Vector3 br;

    public Vector3 topLeft
    {
        get { return tl; }
    }

    public Vector3 topRight
    {
        get { return tr; }
    }

    public Vector3 bottomLeft
    {
        get { return bl; }
    }

    public Vector3 bottomRight
    {
        get { return br; }
    }

    public void FromPoints(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft)
    {
        tl = topLeft;
        tr = topRight;
        bl = bottomLeft;
        br = topRight + (bottomLeft - topLeft);
    }

    public void MultFast(Matrix4x4 matrix)
    {
        tl = matrix.MultiplyPoint3x4(tl);
        tr = matrix.MultiplyPoint3x4(tr);
        bl = matrix.MultiplyPoint3x4(bl);
        br = matrix.MultiplyPoint3x4(br);
    }
}
