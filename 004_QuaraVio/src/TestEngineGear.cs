/*
 * Holds one gear's tuning for TestEngine: damping time and shift thresholds on a 0-to-1 RPM scale.
 */
using System;
using UnityEngine;

[Serializable]
public class TestEngineGear
{
    public float rpmDamp;

    [Range(0, 1)]
    public float rpmUpShift;

    [Range(0, 1)]
    public float rpmDownShift;

    [Range(0, 1)]
    public float shiftRPMTarget;
}
