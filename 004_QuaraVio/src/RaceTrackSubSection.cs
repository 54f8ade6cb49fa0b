/*
 * Edits one section of a race track in the editor, deriving the loft's twist, cross-scale and
 * height curves from modifier components in its children. RebuildGeometry is the full pass: it
 * writes the twist and scale curves onto the MultiLoftLayerSimple on trackLoft, rebuilds every
 * child MultiLoftController's lofts, and then sets up every child TrackBoundary. Each curve is
 * built by walking the modifiers in hierarchy order and taking each modifier's start key, inner
 * keys and end key, with the key's track alpha as the time. The ContextMenu entries let either
 * curve be rebuilt on its own.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class RaceTrackSubSection : MonoBehaviour
{

    public MultiLoftController trackLoft;
    public MegaShape trackShape;

    [HideInInspector]
    public bool realTimeUpdate;

    public bool syncLaneScaleCurve = true;

    void Awake()
    {
        // Runs only in edit mode, which ExecuteInEditMode allows, and only for an object at the
        // scene root. Such a section is handed to the composed track; a section that already has a
        // parent is skipped.
        if (!Application.isPlaying && transform.parent == null && ComposedRaceTrack.Instance != null)
        {
            ComposedRaceTrack.Instance.AddTrackSection(this.gameObject);
        }
    }

    public void ToggleRealtimeUpdate(bool value)
    {
        // GetComponentsInChildren includes this object itself and skips inactive children.
        MultiLoftController[] loftCtrls = this.gameObject.GetComponentsInChildren<MultiLoftController>();
        foreach (MultiLoftController loftCtrl in loftCtrls)
        {
            loftCtrl.realtime = value;
        }
    }

    public void RebuildGeometry()
    {
        // The curves are assigned before CreateLofts runs, and the boundaries are set up only
        // after the lofts are rebuilt.
        BuildTwistCurve();

        BuildScaleCurve();

        MultiLoftController[] loftCtrls = this.gameObject.GetComponentsInChildren<MultiLoftController>();
        foreach (MultiLoftController loftCtrl in loftCtrls)
        {
            loftCtrl.CreateLofts();
        }

        TrackBoundary[] boundaries = this.gameObject.GetComponentsInChildren<TrackBoundary>();
        foreach (TrackBoundary boundary in boundaries)
        {
            boundary.SetupBoundary();
        }

    }

    [ContextMenu("Build twist curve")]
    void BuildTwistCurve()
    {
        TrackTwistModifier[] modifiers = this.gameObject.GetComponentsInChildren<TrackTwistModifier>();
        // With no twist modifiers the method returns early, and the layer keeps its current twist
        // curve.
        if (modifiers == null || modifiers.Length == 0)
        {
            return;
        }

        int count = modifiers.Length;
        List<Keyframe> keyframes = new List<Keyframe>();
        // Each modifier adds two keyframes plus one per inner key; two modifiers with one inner
        // key each give six keyframes.
        for (int i = 0; i < count; i++)
        {
            Keyframe firstKey = new Keyframe();
            firstKey.time = modifiers[i].StartKey.TrackSnap.alpha;
            firstKey.value = modifiers[i].StartKey.twistAngle;
            keyframes.Add(firstKey);

            for (int j = 0; j < modifiers[i].Keys.Count; j++)
            {
                Keyframe key = new Keyframe();
                key.time = modifiers[i].Keys[j].TrackSnap.alpha;
                key.value = modifiers[i].Keys[j].twistAngle;
                keyframes.Add(key);
            }

            Keyframe lastKey = new Keyframe();
            lastKey.time = modifiers[i].EndKey.TrackSnap.alpha;
            lastKey.value = modifiers[i].EndKey.twistAngle;
            keyframes.Add(lastKey);
        }

        Keyframe[] keyFramesArray = keyframes.ToArray();
        AnimationCurve twistCurve = new AnimationCurve(keyFramesArray);

        // Nothing is written when trackLoft's object has no MultiLoftLayerSimple. Otherwise the
        // new curve replaces the old one and twistAmt is set to 1.
        MultiLoftLayerSimple layerSimple = trackLoft.GetComponent<MultiLoftLayerSimple>();
        if (layerSimple != null)
        {
            layerSimple.twistCrv = twistCurve;
            layerSimple.twistAmt = 1.0f;
        }
    }

    [ContextMenu("Build scale curve")]
    void BuildScaleCurve()
    {
        TrackScaleModifier[] modifiers = this.gameObject.GetComponentsInChildren<TrackScaleModifier>();
        if (modifiers == null || modifiers.Length == 0)
        {
            return;
        }

        int count = modifiers.Length;
        List<Keyframe> keyframesScale = new List<Keyframe>();
        List<Keyframe> keyframesHeight = new List<Keyframe>();

        // Scale keys and height keys are built in step, so both curves have the same number of
        // keys at the same times, taken from each key's scale and height respectively.
        for (int i = 0; i < count; i++)
        {
            Keyframe firstKeyScale = new Keyframe();
            firstKeyScale.time = modifiers[i].StartKey.TrackSnap.alpha;
            firstKeyScale.value = modifiers[i].StartKey.scale;
            keyframesScale.Add(firstKeyScale);

            Keyframe firstKeyHeight = new Keyframe();
            firstKeyHeight.time = modifiers[i].StartKey.TrackSnap.alpha;
            firstKeyHeight.value = modifiers[i].StartKey.height;
            keyframesHeight.Add(firstKeyHeight);

            for (int j = 0; j < modifiers[i].Keys.Count; j++)
            {
                Keyframe keyScale = new Keyframe();
                keyScale.time = modifiers[i].Keys[j].TrackSnap.alpha;
                keyScale.value = modifiers[i].Keys[j].scale;
                keyframesScale.Add(keyScale);

                Keyframe keyHeight = new Keyframe();
                keyHeight.time = modifiers[i].Keys[j].TrackSnap.alpha;
                keyHeight.value = modifiers[i].Keys[j].height;
                keyframesHeight.Add(keyHeight);
            }

            Keyframe lastKeyScale = new Keyframe();
            lastKeyScale.time = modifiers[i].EndKey.TrackSnap.alpha;
            lastKeyScale.value = modifiers[i].EndKey.scale;
            keyframesScale.Add(lastKeyScale);

            Keyframe lastKeyHeight = new Keyframe();
            lastKeyHeight.time = modifiers[i].EndKey.TrackSnap.alpha;
            lastKeyHeight.value = modifiers[i].EndKey.height;
            keyframesHeight.Add(lastKeyHeight);
        }

        Keyframe[] keyFramesArrayScale = keyframesScale.ToArray();
        AnimationCurve scaleCurve = new AnimationCurve(keyFramesArrayScale);
        Keyframe[] keyFramesArrayHeight = keyframesHeight.ToArray();
        AnimationCurve heightCurve = new AnimationCurve(keyFramesArrayHeight);

        // Scale goes to crossScaleCrv and height goes to crossScaleCrvY on the same layer.
        MultiLoftLayerSimple layerSimple = trackLoft.GetComponent<MultiLoftLayerSimple>();
        if (layerSimple != null)
        {
            layerSimple.crossScaleCrv = scaleCurve;
            layerSimple.crossScaleCrvY = heightCurve;
        }
    }

    void OnDestroy()
    {
    }

}
