// Stand-in for MegaShapes (Chris West): a loft, the mesh built along a shape by its layers. Only
// the game's editor tooling sets it up; here it holds the settings it is given and builds nothing.
using UnityEngine;

public class MegaShapeLoft : MonoBehaviour
{
    public bool realtime;
    public bool rebuild;
    public Vector3 up = Vector3.up;
    public float tangent;
    public bool Tangents;
    public bool Optimize;
    public bool DoBounds;
    public bool DoCollider;
    public bool useColors;
    public float conformAmount;
    public bool undo;
    public float startLow;
    public float startHigh;
    public float lenLow;
    public float lenHigh;
    public float crossLow;
    public float crossHigh;
    public float crossLenLow;
    public float crossLenHigh;
    public float distlow;
    public float disthigh;
    public float cdistlow;
    public float cdisthigh;
    public float angleError;
    public float areaError;
    public float hardAngle;
    public float packMargin;
}
