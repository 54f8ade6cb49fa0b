/*
 * In edit mode, points the carve's surfaceLoft at the section loft's ControlLoft every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackTerrainCarver : MegaLoftTerrainCarve
{

    public RaceTrackSubSection trackSection;

    void Update()
    {
        if (!Application.isPlaying)
        {
            surfaceLoft = trackSection.trackLoft.ControlLoft;
        }
    }
}
