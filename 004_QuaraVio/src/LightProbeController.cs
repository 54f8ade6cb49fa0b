/*
 * Lays out light probe positions along track lanes in the editor and can scale baked probe
 * results. SetLightProbes walks every lane of the scene's TrackConfig at stepAmount intervals,
 * placing a centre sample and, where a next sample exists, two side samples. Each sample goes
 * through AddProbe, which may snap it to a collider below using settings from any enclosing
 * override area, and then adds a second probe above it. All positions are then written to the
 * LightProbeGroup. CacheProbeResults and MultiplyProbes act on LightmapSettings baked probes,
 * scaling from a serialized copy.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class LightProbeController : MonoBehaviour
{

    public bool snapToTrackCollider;
    public LayerMask trackColliderLayers;

    [SerializeField]
    private LightProbeGroup lightProbes;
    [SerializeField]
    private SphericalHarmonicsL2[] bakedProbesCache;
    /// <summary>
    /// Filled on first access by the TrackConfig property with the first TrackConfig found in the
    /// scene.
    /// </summary>
    private QuaraVio.NitroChimpWTCore.Model.TrackConfig trackConfig;

    /// <summary>
    /// Lane distance between samples; it must be positive or the sampling loop never advances.
    /// </summary>
    public float stepAmount = 10;
    public float lightHeightStartOffset = 0.15f;
    /// <summary>
    /// Every placed probe gets a twin this far above it.
    /// </summary>
    public float heightProbeOffset = 10f;
    public float laneWidthMultiplier = 1.8f;
    /// <summary>
    /// Snapping raycasts start this far above the sample point.
    /// </summary>
    public float rayHeightOffset = 10f;
    public float probesResultMultiplier = 1.0f;

    public QuaraVio.NitroChimpWTCore.Model.TrackConfig TrackConfig
    {
        get
        {
            if (trackConfig == null)
            {
                trackConfig = FindObjectOfType<QuaraVio.NitroChimpWTCore.Model.TrackConfig>();
            }
            return trackConfig;
        }
    }

    public LightProbeGroup LightProbesTrack
    {
        get
        {
            if (lightProbes == null)
            {
                lightProbes = GetComponent<LightProbeGroup>();
            }
            return lightProbes;
        }
    }




    /// <summary>
    /// In play mode the component switches itself off, so its edit-mode behaviour does not carry
    /// into play.
    /// </summary>
    void Start()
    {
        if (Application.isPlaying)
        {
            enabled = false;
        }
    }



    /// <summary>
    /// Runs when the component is added or reset in the editor, so probes are laid out at once;
    /// with no TrackConfig in the scene, reading Lanes throws.
    /// </summary>
    void Reset()
    {

        lightProbes = GetComponent<LightProbeGroup>();
        SetLightProbes();

    }

    [ContextMenu("Set Light Probes")]
    public void SetLightProbes()
    {

        var lanes = TrackConfig.Lanes;

        SetLightProbes(lanes);

    }

    public void SetLightProbes(System.Collections.Generic.List<QuaraVio.NitroChimpWTCore.Model.TrackLane> lanes)
    {


        var list = new System.Collections.Generic.List<Vector3>();
        var overrideAreas = FindObjectsOfType<ProbeWizardOverrideArea>();

        for (int laneId = 0; laneId < lanes.Count; laneId++)
        {

            var spline = lanes[laneId];

            // A lane without a spline ends the whole method, so the group keeps its old positions
            // even if earlier lanes were already sampled.
            if (spline.Spline == null) // must have been destroyed
            {
                return;
            }

            // Make first probe
            float test = 0;
            float step = stepAmount;
            // Samples run from 0 up to Length inclusive. For example, Length 25 with step 10
            // samples at 0, 10 and 20; side probes come only at 0 and 10, giving 3×2 + 2×4 = 14
            // probes.
            while (test <= spline.Length)
            {
                float radius = spline.GetScaledRadius(test);
                float radiusNext = spline.Radius;

                Vector3 pos = spline.DistanceToMapPoint(test);

                AddProbe(pos, overrideAreas, ref list);

                // Append side probes
                test += step;
                // Side probes need the next point to get a direction, so the last sample on a lane
                // gets only its centre pair.
                if (test <= spline.Length)
                {
                    Vector3 pos2 = spline.DistanceToMapPoint(test);

                    radiusNext = spline.GetScaledRadius(test);

                    Vector3 forward = (pos2 - pos).normalized;
                    // A horizontal vector perpendicular to travel. The side points sit at equal
                    // distances on either side: radius 2 with multiplier 1.8 puts each 3.6 units
                    // out.
                    Vector3 right = Vector3.Cross(forward, Vector3.up);

                    Vector3 left1Pos = pos + right * -radius * laneWidthMultiplier;

                    Vector3 right1Pos = pos + right * radius * laneWidthMultiplier;

                    AddProbe(left1Pos, overrideAreas, ref list);
                    AddProbe(right1Pos, overrideAreas, ref list);

                }


            }

        }

        // Replaces every position on the group in a single assignment.
        LightProbesTrack.probePositions = list.ToArray();

    }


    /// <summary>
    /// Each call adds two positions: the sample, possibly snapped onto a collider, and a copy
    /// heightProbeOffset above it.
    /// </summary>
    private void AddProbe(Vector3 position, ProbeWizardOverrideArea[] overrideAreas, ref System.Collections.Generic.List<Vector3> proveList)
    {

        Vector3 pos = position;

        float testRayHeightOffset = rayHeightOffset;
        float testHeightProbeOffset = heightProbeOffset;
        bool testSnapToTrackCollider = snapToTrackCollider;
        LayerMask testTrackColliderLayers = trackColliderLayers;

        if (overrideAreas != null)
        {
            // All areas are checked in order, so the last one containing the point supplies all
            // four settings.
            for (int i = 0; i < overrideAreas.Length; i++)
            {

                Bounds b = new Bounds(overrideAreas[i].Center, overrideAreas[i].Size);
                if (b.Contains(pos))
                {
                    testRayHeightOffset = overrideAreas[i].rayHeightOffset;
                    testHeightProbeOffset = overrideAreas[i].heightProbeOffset;
                    testSnapToTrackCollider = overrideAreas[i].snapToTrackCollider;
                    testTrackColliderLayers = overrideAreas[i].trackColliderLayers;
                }
            }
        }


        if (testSnapToTrackCollider)
        {
            Vector3 start = pos + Vector3.up * testRayHeightOffset;
            Vector3 destination = Vector3.down;

            var ray = new Ray(start , destination);
            RaycastHit hit;
            // Casts straight down with unlimited distance against the chosen layers; on a miss the
            // unsnapped point is kept.
            if (Physics.Raycast(ray ,out hit, float.PositiveInfinity, testTrackColliderLayers))
            {
                // Lifts the probe off the surface along the hit normal, for example 0.15 units
                // above flat ground.
                pos = hit.point + hit.normal * lightHeightStartOffset;
            }
        }
        proveList.Add(pos);
        proveList.Add(pos + Vector3.up * testHeightProbeOffset);

    }

    [ContextMenu("Cache probe results")]
    public void CacheProbeResults()
    {
        // The cache is serialized, so these coefficients persist with the component.
        bakedProbesCache = LightmapSettings.lightProbes.bakedProbes;

    }

    [ContextMenu("Multiply probes")]
    public void MultiplyProbes()
    {

        // Only a missing or empty cache is refreshed, so later calls scale the same stored values:
        // multiplier 2 run twice gives 2x, not 4x. Call CacheProbeResults after a rebake to pick
        // up new results.
        if (bakedProbesCache == null || bakedProbesCache.Length == 0)
        {

            CacheProbeResults();

        }

        SphericalHarmonicsL2[] multipliedProbes = new SphericalHarmonicsL2[bakedProbesCache.Length];
        for (int i = 0; i < bakedProbesCache.Length; i++)
        {
            multipliedProbes[i] = (bakedProbesCache[i] * probesResultMultiplier);

        }


        LightmapSettings.lightProbes.bakedProbes = multipliedProbes;

        Debug.Log("Light probe results multiplied by " + probesResultMultiplier);

    }
}
