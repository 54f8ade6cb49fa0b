using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loft layer that sweeps the cross section (layerSection) along the path (layerPath), split
/// into segments of segmentDistance along the path, each its own loft so that long tracks are
/// built and culled in pieces. The twist and cross scale curves are given over the whole path
/// (time 0..1 along it); every segment gets them rebased onto its own stretch (time 0..1 along the
/// segment).
/// </summary>
public class MultiLoftLayerSimple : MultiLoftLayerBase
{
    /// <summary>
    /// The stretch of the path the layer covers, as fractions of the path length.
    /// </summary>
    public float start = 0.0f;
    public float Length = 1.0f;

    /// <summary>
    /// The part of the cross section that is swept, as fractions of its length.
    /// </summary>
    public float crossStart = 0.0f;
    public float crossEnd = 1.0f;

    public Vector3 offset = Vector3.zero;

    /// <summary>
    /// The twist of the cross section along the path, in degrees, scaled by twistAmt.
    /// </summary>
    public float twistAmt = 0.0f;
    public AnimationCurve twistCrv = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));

    /// <summary>
    /// The width (crossScaleCrv) and height (crossScaleCrvY) scale of the cross section along the
    /// path.
    /// </summary>
    public AnimationCurve crossScaleCrv = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public AnimationCurve crossScaleCrvY = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    [SerializeField]
    private MultiLoftController multiLoftController;
    [SerializeField]
    private MegaLoftLayerSimple controlLayer;
    [SerializeField]
    private List<MegaLoftLayerSimple> subLayers = new List<MegaLoftLayerSimple>();

    private MultiLoftController MultiLoftControllerInstance
    {
        get
        {
            if (multiLoftController == null)
            {
                multiLoftController = GetComponent<MultiLoftController>();
            }
            return multiLoftController;
        }
    }

    /// <summary>
    /// The layer of the controller's control loft, which covers the whole path; added when
    /// missing. Null when no control loft was created.
    /// </summary>
    private MegaLoftLayerSimple ControlLayer
    {
        get
        {
            if (controlLayer == null && MultiLoftControllerInstance.ControlLoft != null)
            {
                controlLayer = MultiLoftControllerInstance.ControlLoft.gameObject.GetComponent<MegaLoftLayerSimple>();

                if (controlLayer == null)
                {
                    controlLayer = MultiLoftControllerInstance.ControlLoft.gameObject.AddComponent<MegaLoftLayerSimple>();
                }
            }
            return controlLayer;
        }
    }

    /// <summary>
    /// Makes one loft per segmentDistance of the layer's stretch of the path, the last one taking
    /// what is left, and gives them the layer's settings.
    /// </summary>
    public void CreateSubLayers()
    {
        float pathLength = layerPath.GetCurveLength(0);
        float curveLength = pathLength * Length;
        int segmentCount = Mathf.CeilToInt(curveLength / segmentDistance);
        float percentageIncrement = segmentDistance / pathLength;

        subLayers = new List<MegaLoftLayerSimple>(segmentCount);

        for (int i = 0; i < segmentCount; i++)
        {
            MegaShapeLoft newSegment = MultiLoftControllerInstance.CreateLoft(LayerName + i, transform);
            MegaLoftLayerSimple newSegmentLayer = newSegment.gameObject.AddComponent<MegaLoftLayerSimple>();

            newSegmentLayer.pathStart = start + i * percentageIncrement;

            if (i == segmentCount - 1)
            {
                newSegmentLayer.pathLength = start + Length - newSegmentLayer.pathStart;
            }
            else
            {
                newSegmentLayer.pathLength = percentageIncrement;
            }

            subLayers.Add(newSegmentLayer);
        }

        UpdateSubLayers();
    }

    /// <summary>
    /// Copies the layer's settings to the control layer (over the whole stretch) and to every
    /// segment (over its own stretch).
    /// </summary>
    public override void UpdateSubLayers()
    {
        base.UpdateSubLayers();

        if (ControlLayer != null)
        {
            CopySettings(ControlLayer, start, Length);
        }

        for (int i = 0; i < subLayers.Count; i++)
        {
            if (subLayers[i] != null)
            {
                CopySettings(subLayers[i], subLayers[i].pathStart, subLayers[i].pathLength);
            }
        }
    }

    private void CopySettings(MegaLoftLayerSimple layer, float segmentStart, float segmentLength)
    {
        layer.enabled = enabled;
        layer.paramcol = paramcol;
        layer.Lock = Lock;

        Renderer r = layer.gameObject.GetComponent<MeshRenderer>();
        if (r != null)
        {
            r.sharedMaterial = material;
        }

        layer.material = material;
        layer.layerPath = layerPath;
        layer.layerSection = layerSection;
        layer.pathStart = segmentStart;
        layer.pathLength = segmentLength;
        layer.crossStart = crossStart;
        layer.crossEnd = crossEnd;
        layer.offset = offset;
        layer.twistAmt = twistAmt;
        layer.twistCrv = GetCurveSegment(twistCrv, segmentStart, segmentLength);
        layer.crossScaleCrv = GetCurveSegment(crossScaleCrv, segmentStart, segmentLength);
        layer.crossScaleCrvY = GetCurveSegment(crossScaleCrvY, segmentStart, segmentLength);
    }

    /// <summary>
    /// Rebases a curve given over the whole path onto a segment: a key at path fraction t moves
    /// to (t - segmentStart) / segmentLength, and the tangents are scaled to keep the slope. Past
    /// its keys the curve holds its last value.
    /// </summary>
    private static AnimationCurve GetCurveSegment(AnimationCurve masterCurve, float segmentStart, float segmentLength)
    {
        if (masterCurve == null)
        {
            return null;
        }

        float scale = segmentLength > 0f ? segmentLength : 1f;
        Keyframe[] keyframes = new Keyframe[masterCurve.keys.Length];

        for (int i = 0; i < keyframes.Length; i++)
        {
            Keyframe key = masterCurve.keys[i];
            keyframes[i] = new Keyframe((key.time - segmentStart) / scale, key.value, key.inTangent * scale, key.outTangent * scale);
        }

        AnimationCurve newCurve = new AnimationCurve(keyframes);
        newCurve.postWrapMode = WrapMode.Clamp;
        return newCurve;
    }
}
