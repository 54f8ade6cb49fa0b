// Stand-in for EZ GUI's UIManager: the list of cameras whose views receive UI input, and the
// camera used for raycasts. No raycasting is done here.
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
    public Camera rayCamera;

    public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
    {
        index = Mathf.Clamp(index, 0, uiCameras.Length);
        var cameras = new System.Collections.Generic.List<EZCameraSettings>(uiCameras);
        cameras.Insert(index, new EZCameraSettings { camera = cam });
        uiCameras = cameras.ToArray();
    }
}
