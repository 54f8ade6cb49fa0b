/*
 * Holds a gear table and six balance curves as an editable asset. Two editor context-menu commands
 * copy the gears to a shared static clipboard and paste them back as separate copies.
 */
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

public class MotorcycleEngineSettingsAsset : ScriptableObject
{
    public VehicleGear[] gears;

    /// <summary>
    /// Defaults: both speed curves rise from 0 to 1, the torque and rpm-time curves fall from 1 to
    /// 0, and both shift curves stay flat at 1.
    /// </summary>
    public AnimationCurve minSpeedBalanceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    public AnimationCurve maxSpeedBalanceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public AnimationCurve torqueBalanceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
    public AnimationCurve rpmTimeBalanceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

    public AnimationCurve upshiftBalanceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    public AnimationCurve downshiftBalanceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    [ContextMenu("Copy gears")]
    public void CopyGears()
    {
        // The clipboard holds its own copy of the gears, so each asset keeps its own gear array.
        MotorcyleBaseDefinition.bikeGearsClipboard = CloneGears(gears);
    }

    [ContextMenu("Paste gears")]
    public void PasteGears()
    {
        gears = CloneGears(MotorcyleBaseDefinition.bikeGearsClipboard);
    }

    private static VehicleGear[] CloneGears(VehicleGear[] source)
    {
        // Deep-copies each gear through a JsonUtility round trip, so only fields that JsonUtility
        // serialises carry over. A null source gives null, so pasting an empty clipboard clears
        // the gears.
        return source == null ? null : System.Array.ConvertAll(source, g => JsonUtility.FromJson<VehicleGear>(JsonUtility.ToJson(g)));
    }
}
