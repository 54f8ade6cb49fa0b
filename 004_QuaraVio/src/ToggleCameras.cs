/*
 * Cycles through preset cameras by copying the selected preset's follow offset, rotation, field of
 * view, depth and race-camera settings onto one main camera. Toggling does not enable or disable
 * the preset cameras. The index wraps around the cameras array. Each switch publishes that index's
 * swipe-direction flag through the Quavarel event aggregator when a flag exists for it. The
 * component is reachable through a static Instance and as a Quavarel singleton.
 */
using UnityEngine;
using QuaraVio.Core;

public class ToggleCameras : MonoBehaviour {

    static ToggleCameras instance;
    public static ToggleCameras Instance { get { return instance; } }

    [SerializeField]
    bool[] swipeDirections;

    public Camera[] cameras;
    public Camera mainCamera;
    public QuaraVio.Core.Util.C2FollowTransform mainCameraFollowObject;
    [SerializeField]
    QuaraVio.NitroChimpWT.Cameras.RaceCamera mainRaceCameraObject;

    [SerializeField]
    int currentCameraIndex = 0;
    public int CurrentCameraIndex { get { return currentCameraIndex; } }

    public void ToggleCamera()
    {
        currentCameraIndex++;
        // The index wraps to zero: with three cameras, 2 becomes 3 and then resets to 0.
        if (currentCameraIndex >= cameras.Length)
        {
            currentCameraIndex = 0;
        }
        Debug.Log("Toggling camera index = " + currentCameraIndex);
        UpdateCameraParameters();
    }

    public void UpdateCameraParameters(Camera cameraCopy)
    {
        if (cameraCopy != null && mainCamera != null)
        {
            //copy lookats
            QuaraVio.Core.Util.C2FollowTransform cameraFollow = cameraCopy.GetComponent<QuaraVio.Core.Util.C2FollowTransform>();
            // The offset is copied only when both cameras have follow components, and
            // RotateToFollowTarget is called after the new offset is set.
            if (cameraFollow != null && mainCameraFollowObject != null)
            {
                mainCameraFollowObject.PositionOffset = cameraFollow.PositionOffset;
                mainCameraFollowObject.RotateToFollowTarget();
            }

            ////copy transform params
            mainCamera.transform.localRotation = cameraCopy.transform.localRotation;

            ////copy FoV
            mainCamera.fieldOfView = cameraCopy.fieldOfView;
            mainCamera.depth = cameraCopy.depth;

            //copy racecamera parameters
            if (mainRaceCameraObject != null)
            {
                QuaraVio.NitroChimpWT.Cameras.RaceCamera racecamera = cameraCopy.GetComponent<QuaraVio.NitroChimpWT.Cameras.RaceCamera>();
                if (racecamera != null)
                {
                    mainRaceCameraObject.CrashOffset = racecamera.CrashOffset;
                    mainRaceCameraObject.EnableOverboostEffects = racecamera.EnableOverboostEffects;
                    mainRaceCameraObject.HiSpeedOffset = racecamera.HiSpeedOffset;
                    mainRaceCameraObject.LowSpeedOffset = racecamera.LowSpeedOffset;
                    mainRaceCameraObject.OverBoostOffset = racecamera.OverBoostOffset;
                    mainRaceCameraObject.RaceLineOffset = racecamera.RaceLineOffset;
                    mainRaceCameraObject.ChangeFoV = racecamera.ChangeFoV;
                    mainRaceCameraObject.MinFoV = racecamera.MinFoV;
                    mainRaceCameraObject.MaxFoV = racecamera.MaxFoV;
                }
            }
        }
    }

    public void UpdateCameraParameters()
    {
        // The cameras array must have an element at currentCameraIndex, so an empty array fails
        // here.
        UpdateCameraParameters(cameras[currentCameraIndex]);
        //swipe direction management
        if (swipeDirections != null && currentCameraIndex < swipeDirections.Length)
        {
            QuaraVio.Core.Quavarel.EventAggregator.GetEvent<QuaraVio.NitroChimpWTCore.Events.SwitchInputSwipesEvent>().Publish(swipeDirections[currentCameraIndex]);
        }
    }

    private void Awake()
    {
        instance = this;
        // Also registered with Quavarel so other code can resolve it from the container.
        QuaraVio.Core.Quavarel.RegisterSingleton<ToggleCameras>(this);
    }

	// Use this for initialization
	void Start () {
        //enable first one, for secutiry
        for (int i = 1; i < cameras.Length; i++)
        {
            cameras[i].enabled = false;
        }
        UpdateCameraParameters();
    }

    void OnDestroy()
    {
        instance = null;
    }
}
