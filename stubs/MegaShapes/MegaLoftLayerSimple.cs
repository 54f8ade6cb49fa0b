// Stand-in for MegaShapes (Chris West): a loft layer that sweeps a cross section along a path.
// Only the game's editor tooling sets it up; here it holds the settings it is given and builds
// nothing.
using UnityEngine;

public class MegaLoftLayerSimple : MegaLoftLayerBase
{
    public Color paramcol = Color.white;
    public bool Lock;
    public Material material;
    public MegaShape layerPath;
    public MegaShape layerSection;
    public float pathStart;
    public float pathLength = 1f;
    public float crossStart;
    public float crossEnd = 1f;
    public Vector3 offset;
    public float twistAmt;
    public AnimationCurve twistCrv;
    public AnimationCurve crossScaleCrv;
    public AnimationCurve crossScaleCrvY;
}
