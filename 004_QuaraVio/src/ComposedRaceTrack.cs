using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a race track put together in the editor from RaceTrackSubSection pieces. A section
/// dropped into the scene at the top level is taken in as a child of the track, and the track
/// keeps the TrackLaneSwitchers of its sections (a deleted switcher removes itself).
/// </summary>
[ExecuteInEditMode]
public class ComposedRaceTrack : MonoBehaviour
{
    #region Members
    static ComposedRaceTrack instance;

    public TrackLaneSwitcher[] laneSwitchers = new TrackLaneSwitcher[0];
    #endregion

    #region Accesors
    public static ComposedRaceTrack Instance
    {
        get { return instance; }
    }
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    /// <summary>
    /// Makes the section a child of the track and adds its lane switchers that are not listed yet.
    /// </summary>
    public void AddTrackSection(GameObject trackSection)
    {
        if (trackSection == null)
        {
            return;
        }

        if (trackSection.transform.parent != transform)
        {
            trackSection.transform.parent = transform;
        }

        List<TrackLaneSwitcher> switchers = new List<TrackLaneSwitcher>();
        if (laneSwitchers != null)
        {
            switchers.AddRange(laneSwitchers);
        }

        TrackLaneSwitcher[] sectionSwitchers = trackSection.GetComponentsInChildren<TrackLaneSwitcher>();
        for (int i = 0; i < sectionSwitchers.Length; i++)
        {
            if (!switchers.Contains(sectionSwitchers[i]))
            {
                switchers.Add(sectionSwitchers[i]);
            }
        }

        laneSwitchers = switchers.ToArray();
    }
}
