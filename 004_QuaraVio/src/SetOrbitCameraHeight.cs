using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;

/// <summary>
/// Set orbit camera height based on vehicle's position
/// </summary>
public class SetOrbitCameraHeight : MonoBehaviour
{
	#region public variables
    public C2OrbitCamera orbitCamera;
    public float groundMinHeight = 15f;
    public float airMinHeight = -30f;
    public float heightChangeValue = 20f;
	#endregion

    TrackController trackController;

    /// <summary>
    /// Quick access/cache for important race Track Controller class.
    /// </summary>
    /// <value>The track controller.</value>
    public TrackController TrackController
    {
        get 
        {
            // Retries resolving and drops a disposed controller, so callers get null rather than a
            // stale one.
            if(trackController == null || (trackController != null && trackController.IsDisposed) )
            {
                if(Quavarel.CanResolve<TrackController>())
                {
                    trackController = Quavarel.Resolve<TrackController>();

                    if(trackController != null && trackController.IsDisposed)
                    {
                        trackController = null;
                    }
                }
                else
                {
                    trackController = null;
                }
            }
            
            return trackController;
        }
    }

    /// <summary>
    /// Check for player vehicle state (on air or on ground) and sets the orbit height based on that.
    /// </summary>
    void Update()
    {
        if(orbitCamera.target != null && TrackController != null && TrackController.PlayerVehicle != null)
        {
            // Eight or more units above ground counts as airborne, which lowers the pitch limit so
            // the camera can look up from below.
            if(TrackController.PlayerVehicle.DistanceToGround >= 8)
            {
                orbitCamera.yMinLimit = airMinHeight;
            }
            else
            {
                orbitCamera.yMinLimit = groundMinHeight;
            }
        }
    }
}
