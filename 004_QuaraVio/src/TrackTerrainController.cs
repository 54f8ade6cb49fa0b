using UnityEngine;

/// <summary>
/// The root of a track's terrain. TerrainPropType places the terrain props under it, in a Props
/// folder sorted by prop type, while the track is edited.
/// </summary>
[ExecuteInEditMode]
public class TrackTerrainController : MonoBehaviour
{
    #region Members
    static TrackTerrainController instance;
    #endregion

    #region Accesors
    public static TrackTerrainController Instance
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
}
