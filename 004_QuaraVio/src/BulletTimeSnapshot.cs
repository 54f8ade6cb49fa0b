using UnityEngine;
using System.Collections;

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Core.Audio;

/// <summary>
/// This script takes a snapshot of current screen
/// 
/// This script attaches to a seperate camera which has identical settings to main camera. 
/// The main camera's image effect can be passed on to seperate camera so that we can the same effect. 
/// Then thi camera's render is stored as texture and we can use that texture to render a bulltime sectiion of race which is a replay of last few seconds
/// 
/// </summary>

public class BulletTimeSnapshot : MonoBehaviour
{
    private static BulletTimeSnapshot instance;
    #region public variables
    public Camera snapshotCamera;
    public C2TouchOrbitCamera orbitCamera;
    public SetOrbitCameraHeight orbitCameraParams;
    public TakeSnapshot snapshot;
    #endregion

    #region private vriabels
    Camera mainCamera;
    Transform orbitCameraTransform;
    #endregion

	public delegate void BulletTimeCameraHandler ();

    /// <summary>
    /// Custom event for bullet time system. This is fired when a snapshot camera is enabled
    /// </summary>
	public static event BulletTimeCameraHandler onBulletTimeCameraStart;

    /// <summary>
    /// Custom event for bullet time system. This is fired when a snapshot camera is disabled
    /// </summary>
	public static event BulletTimeCameraHandler onBulletTimeCameraStop;
	
    #region Get Instance
    public static BulletTimeSnapshot Instance
    {
        get
        {
            if (instance == null)
                instance = (BulletTimeSnapshot)FindObjectOfType(typeof(BulletTimeSnapshot));
            return instance;
        }
    }
    #endregion  

    #region get orbitCameraTransform
    public Transform OrbitCameraTransform
    {
        get { return orbitCameraTransform; }
    }
    #endregion

    TrackController trackController;

    /// <summary>
    /// Quick accesor for trackcontroller class.
    /// </summary>
    /// <value>The track controller.</value>
    private TrackController TrackController
    {
        get
        {
            // Re-resolves when the cached controller has been disposed, for example after a track
            // reload.
            if (trackController == null || (trackController != null && trackController.IsDisposed))
            {
                if (Quavarel.CanResolve<TrackController>())
                {
                    trackController = Quavarel.Resolve<TrackController>();
                }
            }

            return trackController;
        }
    }

    #region Start
    IEnumerator Start()
    {
        // Update stays off and setup waits one frame, so the referenced components have run their
        // own startup first.
        enabled = false;
        yield return null;

        // Init needs this transform, so starting bullet time before this frame has passed throws.
        orbitCameraTransform = orbitCamera.GetComponent<Transform>();
        snapshotCamera.enabled = false;
        orbitCamera.enabled = false;

        snapshot.enabled = false;
        orbitCameraParams.enabled = false;
    }
    #endregion

    #region OnDestroy
    void OnDestroy()
    {
        instance = null;

        CleanUp();
    }
    #endregion

    #region Clean up
    void CleanUp()
    {
        snapshotCamera = null;
        orbitCamera = null;
        orbitCameraParams = null;
        snapshot = null;
        orbitCameraTransform = null;
    }
    #endregion

    #region Init
    void Init()
    {
        mainCamera = Camera.main;
        // The orbit camera starts exactly where the main camera is so the cut is not visible.
        orbitCameraTransform.position = mainCamera.transform.position;
        orbitCameraTransform.rotation = mainCamera.transform.rotation;

        Vector3 cameraEuler = orbitCamera.ObjectTransform.eulerAngles;
        // Orbit angles come from the current rotation: yaw (euler y) maps to orbit x, pitch (euler
        // x) to orbit y.
        orbitCamera.orbitXY.x = cameraEuler.y;
        orbitCamera.orbitXY.y = cameraEuler.x;

        if(TrackController != null)
        {
            // Throws if the track has no player vehicle yet.
            orbitCamera.target = TrackController.PlayerVehicle.MyTransform;
        }
        
        if(orbitCamera.target)
        {
            orbitCamera.distance = Vector3.Distance(orbitCamera.target.position, orbitCamera.ObjectTransform.position);
        }

        // Widens the zoom limit so a start distance beyond it is kept rather than snapped in.
        if(orbitCamera.distance > orbitCamera.maxDistance)
        {
            orbitCamera.maxDistance = orbitCamera.distance;
        }
    }
    #endregion

    #region StartSnapshot
    /// <summary>
    /// Sets up the bullet time system and enable the snapshot camera.
    /// </summary>
    public void StartBulletTimeSnapshot()
    {
        // Init must run before the main camera is deactivated, because it reads Camera.main.
        Init();

        snapshotCamera.enabled = true;
        snapshotCamera.backgroundColor = mainCamera.backgroundColor;
        // Deactivating the main camera makes Camera.main null until StopBulletTimeSnapshot
        // reactivates it through the cached reference.
        mainCamera.gameObject.SetActive(false);

        enabled = true;
        orbitCamera.enabled = true;

        snapshot.enabled = true;
        orbitCameraParams.enabled = true;

        if (onBulletTimeCameraStart != null)
            onBulletTimeCameraStart();
    }
    #endregion

    #region StopSnapshot
    /// <summary>
    /// Stops the bullet time system.
    /// </summary>
    public void StopBulletTimeSnapshot()
    {
        snapshotCamera.enabled = false;
        mainCamera.gameObject.SetActive(true);

        enabled = false;
        orbitCamera.enabled = false;

        snapshot.enabled = false;
        orbitCameraParams.enabled = false;

        // Resets time scale, so a slowdown set elsewhere for the replay ends when bullet time
        // stops.
        Time.timeScale = 1;

        if (onBulletTimeCameraStop != null)
            onBulletTimeCameraStop();
    }
    #endregion

    #region Take Snapshot
    /// <summary>
    /// Instructs the TakeSnapshot camera to take a snapshot.
    /// </summary>
    public void TakeSnapshot()
    {
        snapshot.Shoot();
    }
    #endregion
}
