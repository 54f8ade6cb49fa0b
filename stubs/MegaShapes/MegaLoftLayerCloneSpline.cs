// Stand-in for MegaShapes (Chris West): a loft layer that repeats objects along a spline. Only the
// game's editor tooling sets it up; here it holds the settings it is given and builds nothing.
using UnityEngine;

public class MegaLoftLayerCloneSpline : MegaLoftLayerBase
{
    public Color paramcol = Color.white;
    public bool Lock;
    public Material material;
    public MegaShape layerPath;
    public float start;
    public float Length;
    public Vector3 offPath;
    public Vector3 rotPath;
    public Vector3 sclPath = Vector3.one;
    public Vector3 Offset;
    public Vector3 rot;
    public float tangent;
    public MegaAxis axis;
    public bool useTwist;
    public float twist;
    public AnimationCurve twistCrv;
    public float RemoveDof;
    public float GlobalScale = 1f;

    public bool StartEnabled;
    public GameObject startObj;
    public Vector3 StartOff;
    public Vector3 StartScale = Vector3.one;
    public float StartGap;

    public bool MainEnabled;
    public GameObject mainObj;
    public Vector3 MainOff;
    public Vector3 MainScale = Vector3.one;
    public float Gap;

    public bool EndEnabled;
    public GameObject endObj;
    public Vector3 EndOff;
    public Vector3 EndScale = Vector3.one;
    public float EndGap;
}
